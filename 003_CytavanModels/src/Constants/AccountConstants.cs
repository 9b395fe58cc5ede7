using System.Text.RegularExpressions;

namespace Cytavan.Models.Constants;

/// <summary>Account rules shared by client and server.</summary>
public static class AccountConstants
{
    public static readonly int MinUsernameLength = 3;
    public static readonly int MaxUsernameLength = 20;
    public static readonly int BillingInfoMaxLength = 50;
    public static readonly int ZipcodeMaxLength = 10;
    public static readonly int MaxEmailAddressLength = 254;
    public static readonly int MaxAvatarFileSizeKiB = 2048;
    public static readonly int MinimumRequiredNameChanges = 1;
    public static readonly string AvatarDefaultPath = "avatars/default.webp";
    public static readonly string JpgFormat = "jpg";
    public static readonly string PngFormat = "png";

    /// <summary>One @, no blanks, and a dot in the domain part.</summary>
    public static readonly Regex EmailRegex = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

    /// <summary>A user whose LastSeenClientPrivacyVersion is lower sees the privacy update notice.</summary>
    public static readonly int LatestPrivacyVersionClient = 1;
}
