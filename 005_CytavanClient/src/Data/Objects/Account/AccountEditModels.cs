namespace Cytavan.Client.Data.Objects.Account;

// The edits AccountClientService applies to the user; members named like UserEditDto's are mapped onto it.

public record AccountDetailsEditModel(string Email, long? GenderId, DateTime? Birthdate, long ContactLanguageId, bool SignUp);

public record AccountUsernameEditModel(string OldUsername, string Username);

public record AccountPasswordEditModel(string NewPassword, string OldPassword);

public record AccountBillingInfoEditModel(string Firstname, string Lastname, long CountryId, long? CountryStateId, string Street, string City, string Zipcode);

/// <summary>0 takes the frame off.</summary>
public record AchievementFrameEditModel(long AchievementId);
