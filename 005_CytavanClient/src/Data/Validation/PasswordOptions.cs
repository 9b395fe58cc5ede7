namespace Cytavan.Client.Data.Validation;

/// <summary>The password rules the register page lists: length, upper and lower case, a digit and a special character.</summary>
internal class PasswordOptions
{
    public int MinimumLength { get; set; } = 8;
    public int MaximumLength { get; set; } = 128;
    public bool RequireNonAlphanumeric { get; set; } = true;
    public bool RequireDigit { get; set; } = true;
    public bool RequireLowercase { get; set; } = true;
    public bool RequireUppercase { get; set; } = true;

    /// <summary>0 switches the rule off.</summary>
    public int MinimumUniqueCharacters { get; set; }
}
