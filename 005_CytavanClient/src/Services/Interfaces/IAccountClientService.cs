using Cytavan.Client.Data.Objects.Account;
using Cytavan.Models.User;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>
/// Edit methods wrap the updated UserDto in IServiceResultClient. GetAsync and
/// GetPremiumOverviewAsync return nullable results, so callers must handle a missing user or
/// missing premium data.
/// </summary>
public interface IAccountClientService
{
    /// <summary>Gets the <see cref="UserDto"/> information for the authenticated user.</summary>
    Task<UserDto?> GetAsync();

    /// <summary>This method downloads the invoice for the currently logged in user.</summary>
    /// <param name="invoiceReference">Value of the <see cref="Invoice.InvoiceReference"/> to display.</param>
    Task DownloadInvoiceAsync(string invoiceReference);

    /// <summary>
    /// Nullable result; callers must treat null as no overview available.
    /// </summary>
    Task<PremiumOverviewDto?> GetPremiumOverviewAsync();

    /// <summary>Updates the account information of the user.</summary>
    Task<IServiceResultClient<UserDto>> EditAccountDetailsAsync(AccountDetailsEditModel editModel);

    /// <summary>Updates the contact language and newsletter subscription of the user.</summary>
    Task<IServiceResultClient<UserDto>> EditPreferencesAsync(AccountPreferencesEditModel editModel);

    /// <summary>Updates the username of the user.</summary>
    Task<IServiceResultClient<UserDto>> EditUsernameAsync(AccountUsernameEditModel username);

    /// <summary>Updates the password of the user.</summary>
    Task<IServiceResultClient<UserDto>> EditAccountPasswordAsync(AccountPasswordEditModel editModel);

    /// <summary>Updates the account information of the user.</summary>
    Task<IServiceResultClient<UserDto>> EditBillingInfoAsync(AccountBillingInfoEditModel editModel);

    /// <summary>Updates the selected Skin and Border for the user.</summary>
    Task<IServiceResultClient<UserDto>> EditAchievementFrameAsync(AchievementFrameEditModel editModel);

    /// <summary>Updates the public profile.</summary>
    Task<IServiceResultClient<UserDto>> EditPublicProfileAsync(PublicProfileEditModel editModel);

    /// <summary>Updates the user flags.</summary>
    Task<UserDto> SetFlagOnUserAsync(bool dontShowTrustpilot);

    /// <summary>Cancels the subscription for the user.</summary>
    Task CancelSubscriptionAsync();

    /// <summary>Deletes the account for the user.</summary>
    Task DeleteUserAsync();
}
