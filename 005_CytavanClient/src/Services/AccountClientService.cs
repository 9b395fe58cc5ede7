/*
 * Wraps the user API client to read the current user and premium purchases, open invoices, cancel
 * the subscription, delete the user and edit the account. Each `Edit*Async` method sends its model
 * and matching validator through `EditUserAsync`. That method validates first, then fetches the
 * current user, copies the model's values onto a `UserEditDto` made from that user, and sends the
 * full object back. `GetAsync` passes the visitor id to Matomo every time it runs, so every edit
 * and flag update does so as well.
 */
using Mapster;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.User;
using System.Net.Http.Headers;
using FluentValidation;
using Cytavan.Client.Data.Objects;

namespace Cytavan.Client.Services;

/// <summary>
/// Consumes the public users API endpoints.
/// </summary>
public class AccountClientService : IAccountClientService
{
    private readonly CytavanApiUserClient _apiUserClient;
    private readonly HttpClient _httpClient;
    private readonly CytavanClientAuthenticationStateProvider _authenticationStateProvider;
    private readonly IValidator<AccountDetailsEditModel> _detailsEditValidator;
    private readonly IValidator<AccountUsernameEditModel> _nameEditValidator;
    private readonly IValidator<AccountPasswordEditModel> _passwordEditValidator;
    private readonly IValidator<AccountBillingInfoEditModel> _billingInfoEditValidator;
    private readonly IValidator<AchievementFrameEditModel> _frameEditValidator;
    private readonly IValidator<PublicProfileEditModel> _publicProfileEditValidator;
    private readonly IValidator<AccountPreferencesEditModel> _preferencesEditValidator;
    /// <summary>
    /// Optional. When it is null, the warnings in `DownloadInvoiceAsync` and `SetFlagOnUserAsync`
    /// are dropped without any output.
    /// </summary>
    private readonly ILogger<AccountClientService>? _logger;

    public AccountClientService(
        CytavanClientAuthenticationStateProvider authenticationStateProvider,
        IValidator<AccountDetailsEditModel> detailsEditValidator,
        IValidator<AccountUsernameEditModel> nameEditValidator,
        IValidator<AccountPasswordEditModel> passwordEditValidator,
        IValidator<AccountBillingInfoEditModel> billingInfoEditValidator,
        IValidator<AchievementFrameEditModel> frameEditValidator,
        IValidator<PublicProfileEditModel> publicProfileEditValidator,
        IValidator<AccountPreferencesEditModel> preferencesEditValidator,
        ILogger<AccountClientService>? logger = null)
    {
        _authenticationStateProvider = authenticationStateProvider;
        _httpClient = ClientHelpers.GetPooledHttpClient();

        _detailsEditValidator = detailsEditValidator;
        _nameEditValidator = nameEditValidator;
        _passwordEditValidator = passwordEditValidator;
        _billingInfoEditValidator = billingInfoEditValidator;

        // Every API call in this class goes through this client, which is built on the
        // helper-supplied `HttpClient` and the authentication state provider.
        _apiUserClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authenticationStateProvider);
        _frameEditValidator = frameEditValidator;
        _publicProfileEditValidator = publicProfileEditValidator;
        _preferencesEditValidator = preferencesEditValidator;
        _logger = logger;
    }

    /// <summary>
    /// Gets the details for the user.
    /// </summary>
    public async Task<UserDto> GetAsync()
    {
        var userResponse = await this._apiUserClient.GetUserAsync();
        // API failures are not caught here and propagate to callers, including every edit path.
        MatomoProviderJs.SetVisitorId(userResponse.Result.VisitorId);
        return userResponse.Result;
    }

    /// <summary>
    /// Gets users premium overview, including billing info and purchase info
    /// </summary>
    public async Task<PremiumOverviewDto?> GetPremiumOverviewAsync()
    {
        var res = (await _apiUserClient.ListPremiumPurchasesAsync()).Result;
        return (res);
    }

    public async Task DownloadInvoiceAsync(string invoiceReference)
    {
        // A null or empty reference returns without calling the API.
        if (string.IsNullOrEmpty(invoiceReference))
            return;

        try
        {
            var invoiceUrlResult = await _apiUserClient.DownloadInvoiceAsync(invoiceReference);
            // The API result is treated as a URL and opened in the system browser only when it is
            // non-empty. Any failure is logged, not rethrown.
            if (!string.IsNullOrEmpty(invoiceUrlResult.Result))
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(invoiceUrlResult.Result);
        }
        catch (Exception e)
        {
            _logger?.LogWarning(e ,"Error when downloading invoice '{invoiceReference}'.", invoiceReference);
        }
    }

    public Task<IServiceResultClient<UserDto>> EditAccountDetailsAsync(AccountDetailsEditModel editModel)
        => this.EditUserAsync(editModel, _detailsEditValidator);

    public Task<IServiceResultClient<UserDto>> EditPreferencesAsync(AccountPreferencesEditModel editModel)
        => this.EditUserAsync(editModel, _preferencesEditValidator);

    public Task<IServiceResultClient<UserDto>> EditUsernameAsync(AccountUsernameEditModel editModel)
        => this.EditUserAsync(editModel, _nameEditValidator);

    public Task<IServiceResultClient<UserDto>> EditAccountPasswordAsync(AccountPasswordEditModel editModel)
        => this.EditUserAsync(editModel, _passwordEditValidator);

    public Task<IServiceResultClient<UserDto>> EditBillingInfoAsync(AccountBillingInfoEditModel editModel)
        => this.EditUserAsync(editModel, _billingInfoEditValidator);

    public Task<IServiceResultClient<UserDto>> EditAchievementFrameAsync(AchievementFrameEditModel editModel)
        => this.EditUserAsync(editModel, _frameEditValidator);

    public Task<IServiceResultClient<UserDto>> EditPublicProfileAsync(PublicProfileEditModel editModel)
        => this.EditUserAsync(editModel, _publicProfileEditValidator);

    public async Task<UserDto?> SetFlagOnUserAsync(bool dontShowTrustpilot)
    {
        try
        {
            // The whole current user is fetched and mapped so that fields left unchanged go back
            // to the server as they were. With `false` the user is sent back unchanged, so this
            // method can set the flag but never clear it. It returns null on a non-200 status or
            // on any exception.
            var user = await this.GetAsync();
            var updatedUserDetails = user.Adapt<UserEditDto>();
            if (dontShowTrustpilot)
            {
                updatedUserDetails.DontShowTrustpilot = true;
            }

            var response = await this._apiUserClient.EditUserAsync(updatedUserDetails);
            if (response.StatusCode == 200)
            {
                return response.Result;
            }

        }
        catch (Exception e)
        {
            _logger?.LogWarning(e, "Error when updating user.");
        }
        return null;
    }

    public async Task CancelSubscriptionAsync()
    {
        await _apiUserClient.CancelSubscriptionAsync();
    }

    public async Task DeleteUserAsync() => await _apiUserClient.DeleteUserAsync();

    /// <summary>
    /// General purpose method for updating and validating the user object.
    /// </summary>
    private async Task<IServiceResultClient<UserDto>> EditUserAsync<T>(T editModel, IValidator<T> validator)
        where T : class
    {
        // Validation runs before any network call. An invalid model returns a result holding one
        // `ValidationException` with all the errors, and no request is made.
        var validationResult = await validator.ValidateAsync(editModel);

        if (!validationResult.IsValid)
        {
            return new ServiceResultClient<UserDto>(
                [new ValidationException(validationResult.Errors)]);
        }

        // The order matters here. The fresh user is mapped first, then `Adapt(editModel,
        // destination)` copies the edit model's matching members onto that same instance. Members
        // the model lacks keep the server's current values.
        var userEditModel = (await this.GetAsync()).Adapt<UserEditDto>();
        userEditModel = editModel.Adapt(userEditModel);

        // API exceptions are not caught, so they reach the caller instead of being wrapped in the
        // result.
        return new ServiceResultClient<UserDto>((await _apiUserClient.EditUserAsync(userEditModel)).Result);
    }
}
