using Cytavan.Models.Enums;
using Cytavan.Models.Extensions;
using Cytavan.Client.Helpers;
using System;
using Cytavan.Models.Gender;
namespace Cytavan.Client.Data.Objects.ViewModel;

public class UserPersonalInfoViewModel
{
    public string? Username { get; set; }
    public string? Email { get; set; }
    public string? Password { get; set; }
    public GenderDto? Gender { get; set; }
    public DateTime? Birthdate { get; set; }
    /// <summary>
    /// Non-nullable, so an unset contact language reads as 0 rather than null.
    /// </summary>
    public long ContactLanguageId { get; set; }
    public bool Newsletter { get; set; }
    /// <summary>Base64 of a new avatar, empty to remove it, null to leave it.</summary>
    public string? AvatarFileData { get; set; }
}
