namespace Cytavan.Client.Data.Objects.Account;

// The edits AccountClientService applies to the user; members named like UserEditDto's are mapped onto it.

public record AccountDetailsEditModel(string Email, long? GenderId, DateTime? Birthdate, long? ContactLanguageId, bool? SignUp)
{
    /// <summary>The personal-info tab of /settings edits the avatar with the details; contact language and newsletter stay as they are (null is not mapped).</summary>
    public AccountDetailsEditModel(string Email, long? GenderId, string? AvatarFileData, DateTime? Birthdate)
        : this(Email, GenderId, Birthdate, null, null) => this.AvatarFileData = AvatarFileData;

    public string? AvatarFileData { get; init; }
}

public record AccountPreferencesEditModel(long ContactLanguageId, bool SignUp);

public record AccountUsernameEditModel(string OldUsername, string Username);

public record AccountPasswordEditModel(string NewPassword, string OldPassword);

public record AccountBillingInfoEditModel(string Firstname, string Lastname, long CountryId, long? CountryStateId, string Street, string City, string Zipcode);

/// <summary>0 takes the frame off.</summary>
public record AchievementFrameEditModel(long AchievementId);
