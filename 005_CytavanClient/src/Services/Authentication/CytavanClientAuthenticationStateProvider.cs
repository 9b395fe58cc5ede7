/*
 * Keeps the app's signed-in identity for Blazor authorization and drives login, auto-login, user
 * refresh and logout against the user API. Each login path goes through LoginWithApiAsync, which
 * turns a successful API response into a claims principal. The caller then stores that principal
 * in the static CurrentClaimsPrincipal, raises the state-change notification and may write
 * credentials to device secure storage. TryAutoLoginAsync reads those stored values back, and
 * LogoutAsync clears them. CurrentUser and CurrentClaimsPrincipal are static, so every instance of
 * the provider sees the same state and the same account-type checks.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using Microsoft.Maui.Storage;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Models.Enums;
using Cytavan.Models.User;

namespace Cytavan.Client.Services.Authentication;

public class CytavanClientAuthenticationStateProvider : AuthenticationStateProvider
{
    private readonly CytavanApiUserClient _apiUserClient;
    private readonly ILogger<CytavanClientAuthenticationStateProvider>? _logger;

    public delegate void OnUserUpdatedFunc(object source, UserDto user);

    public event OnUserUpdatedFunc? OnUserUpdated;

    public delegate void OnUserStampChangedFunc(object source);

    public event OnUserStampChangedFunc? OnUserStampChanged;

    /// <summary>
    /// Secure-storage keys for saved credentials; the external-token key also serves as the claim
    /// type that carries the token inside the principal.
    /// </summary>
    private static readonly string AutoLoginUsernameKey = "CYTAVAN.autologin.username";
    private static readonly string AutoLoginPasswordKey = "CYTAVAN.autologin.password";
    private static readonly string AutoLoginExternalTokenKey = "CYTAVAN.autologin.externalToken";
    /// <summary>
    /// Shared unauthenticated principal; the code uses reference comparison against this instance
    /// to tell whether a login succeeded.
    /// </summary>
    private static readonly ClaimsPrincipal AnonymousUser = new (new ClaimsIdentity());
    private static ClaimsPrincipal CurrentClaimsPrincipal = AnonymousUser;

    private readonly Microsoft.Maui.Storage.ISecureStorage _secureStorage = Microsoft.Maui.Storage.SecureStorage.Default;

    public static UserDto? CurrentUser { get; protected set; }

    public CytavanClientAuthenticationStateProvider(ILogger<CytavanClientAuthenticationStateProvider>? logger = null)
    {
        // The API client is built on a pooled HttpClient and receives this provider instance.
        _apiUserClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient(), this);
        _logger = logger;
    }

    /// <summary>
    /// Returns whatever principal the last login or logout stored, without calling the API.
    /// </summary>
    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        return Task.FromResult(new AuthenticationState(CurrentClaimsPrincipal));
    }

    public async Task<LoginResults> LoginAsync(string hardwareProfileId,
        string username,
        string password,
        string? scheme = null,
        string? externalId = null,
        bool saveCredentials = false
    )
    {
        // Blank input returns InvalidPassword before any API call is made, and the current
        // principal is left unchanged.
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
        {
            return LoginResults.InvalidPassword;
        }

        _logger?.LogInformation("Logging in {Username}...", username);
        (LoginResults loginResults, CurrentClaimsPrincipal) = await LoginWithApiAsync(hardwareProfileId, username, password, scheme, externalId);

        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(CurrentClaimsPrincipal)));

        // External logins always save credentials: with saveCredentials false, scheme "google" and
        // externalId "123", the flag becomes true.
        if (!saveCredentials)
        {
            saveCredentials = !string.IsNullOrWhiteSpace(scheme) && !string.IsNullOrWhiteSpace(externalId);
        }

        // Credentials are saved only after a successful login; a storage failure is logged and
        // does not change the returned result.
        if (saveCredentials && CurrentClaimsPrincipal != AnonymousUser)
        {
            _logger?.LogInformation("Saving login credentials for {Username}.", username);

            try
            {
                await _secureStorage.SetAsync(AutoLoginUsernameKey, username!);
                await _secureStorage.SetAsync(AutoLoginPasswordKey, password!);
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, "Error occured when saving login credentials locally.");
            }
        }

        return loginResults;
    }

    public async Task<LoginResults> LoginExternalAsync(string hardwareProfileId, string externalToken)
    {
        if (string.IsNullOrWhiteSpace(externalToken))
        {
            return LoginResults.ExternalLoginFailure;
        }

        _logger?.LogInformation("Logging in using token...");
        (LoginResults loginResults, CurrentClaimsPrincipal) = await LoginWithApiAsync(hardwareProfileId, externalToken: externalToken);

        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(CurrentClaimsPrincipal)));

        // The token is saved only on success and comes from the claim added in LoginWithApiAsync,
        // so an absent server token is stored as an empty string.
        if (CurrentClaimsPrincipal != AnonymousUser)
        {
            _logger?.LogInformation("Saving login credentials for {Username}.", CurrentClaimsPrincipal.Identity?.Name);

            try
            {
                await _secureStorage.SetAsync(AutoLoginExternalTokenKey, CurrentClaimsPrincipal.Claims.FirstOrDefault(c => c.Type == AutoLoginExternalTokenKey)?.Value ?? "");
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, "Error occured when saving login credentials locally.");
            }
        }

        return loginResults;
    }

    public async Task<LoginResults> TryAutoLoginAsync(string hardwareProfileId)
    {
        try
        {
            _logger?.LogInformation("Checking for saved login credentials.");

            string? username = await _secureStorage.GetAsync(AutoLoginUsernameKey);
            string? password = await _secureStorage.GetAsync(AutoLoginPasswordKey);
            string? externalToken = await _secureStorage.GetAsync(AutoLoginExternalTokenKey);

            // A saved username and password take precedence over a saved token. LoginAsync is
            // called with saveCredentials false, so the values already stored are not written
            // again.
            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password))
            {
                _logger?.LogInformation("Credentials found for {Username}. Attempting login.", username);
                return await LoginAsync(hardwareProfileId, username, password);
            }

            if (!string.IsNullOrWhiteSpace(externalToken))
            {
                _logger?.LogInformation("Login token found. Attempting login.");
                return await LoginExternalAsync(hardwareProfileId, externalToken);
            }

            _logger?.LogInformation("No saved login credentials found.");
            // The result is InvalidPassword both when nothing is stored and, through the catch,
            // when reading storage throws.
            return LoginResults.InvalidPassword;
        }
        catch (Exception)
        {
            return LoginResults.InvalidPassword;
        }
    }

    /// <summary>
    /// With no argument, the user is fetched from the API and the visitor id is set. If the new
    /// security stamp differs from the cached one, which includes the case where no user is cached
    /// yet, only OnUserStampChanged fires and CurrentUser stays unchanged. Otherwise the user is
    /// stored and OnUserUpdated fires.
    /// </summary>
    public async Task UpdateCurrentUser(UserDto? newUser = null)
    {
        if (newUser == null)
        {
            var response = await _apiUserClient.GetUserAsync();
            newUser = response.Result;
            MatomoProviderJs.SetVisitorId(response.Result.VisitorId);
        }

        if (newUser.SecurityStamp != CurrentUser?.SecurityStamp)
        {
            OnUserStampChanged?.Invoke(this);
        }
        else
        {
            CurrentUser = newUser;
            OnUserUpdated?.Invoke(this, CurrentUser);
        }
    }

    public Task LogoutAsync()
    {
        // AnonymousUser still has a non-null identity whose Name is null, so logging out while
        // already anonymous does not throw here.
        _logger?.LogInformation("Logging out {Username}...", CurrentClaimsPrincipal.Identity!.Name);
        CurrentClaimsPrincipal = AnonymousUser;
        CurrentUser = null;

        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(CurrentClaimsPrincipal)));

        _logger?.LogInformation("Removing stored login credentials.");
        // The stored credentials are cleared synchronously, so the task is already complete when
        // it is returned.
        _secureStorage.Remove(AutoLoginUsernameKey);
        _secureStorage.Remove(AutoLoginPasswordKey);
        _secureStorage.Remove(AutoLoginExternalTokenKey);
        return Task.CompletedTask;
    }

    /// <summary>
    /// All three account-type checks return false when no user is cached.
    /// </summary>
    public static bool IsTeamUser()
    {
        return CurrentUser != null && CurrentUser.AccountType == AccountTypes.Team;
    }

    public static bool IsPremiumUser()
    {
        return CurrentUser != null && CurrentUser.AccountType == AccountTypes.Premium;
    }

    public static bool IsFreeUser()
    {
        return CurrentUser != null && CurrentUser.AccountType == AccountTypes.Free;
    }

    /// <summary>
    /// Builds the request from whichever arguments the caller supplied, with the unused fields left
    /// null. Any outcome other than status 200 or a recognised API error comes back as
    /// InvalidPassword together with AnonymousUser.
    /// </summary>
    private async Task<(LoginResults results, ClaimsPrincipal claimsPrincipal)> LoginWithApiAsync(
        string hardwareProfileId,
        string? username = null,
        string? password = null,
        string? scheme = null,
        string? externalId = null,
        string? externalToken = null
    )
    {
        try
        {
            _logger?.LogInformation("Calling API for login...");
            var response = await _apiUserClient.LogInAsync(new UserLoginDto { HardwareProfileId = hardwareProfileId, LoginName = username, Password = password, Scheme = scheme, ExternalId = externalId, ExternalToken = externalToken });
            _logger?.LogInformation("Received response; status code = {Statuscode}.", response.StatusCode);

            if (response.StatusCode == 200)
            {
                // CurrentUser is set before the header is read, so it holds the new user even if
                // the header parsing below throws.
                CurrentUser = response.Result;

                // Takes the second space-separated part of the first WWW-Authenticate value: for
                // "Basic abc123" the token is "abc123".
                var headerBase64Credentials = response.Headers[HeaderNames.WWWAuthenticate].First()!.Split(' ')[1];
                if (headerBase64Credentials == null) return (LoginResults.InvalidPassword, AnonymousUser);

                // The first three claim types are the standard identity claim URIs. ClaimsIdentity
                // uses the name URI by default, so Identity.Name returns the username.
                IEnumerable<Claim> claims = [
                    new ("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", response.Result.Id.ToString()),
                    new ("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", response.Result.Username),
                    new ("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress", response.Result.Email),
                    new ("SecurityStamp", response.Result.SecurityStamp),
                    new ("token", headerBase64Credentials),
                    new (AutoLoginExternalTokenKey, response.Result.ExternalToken ?? "")
                ];

                MatomoProviderJs.SetVisitorId(CurrentUser.VisitorId);
                return (LoginResults.Success, new ClaimsPrincipal(new ClaimsIdentity(claims, "CYTAVAN.authentication")));
            }
        }
        catch (ApiException ex)
        {
            // A 429 from the API maps to TooManyRequests before the response body is checked.
            if (ex.StatusCode == 429)
            {
                _logger?.LogWarning("Login blocked, too many requests.");
                return (LoginResults.TooManyRequests, AnonymousUser);
            }
            // Error kinds are found by searching the raw response body for the error's full name.
            if (ex.Response.Contains(AccountError.EmailNotConfirmed.GetFullName()))
            {
                return (LoginResults.EmailNotConfirmed, AnonymousUser);
            }
            if (ex.Response.Contains(AccountError.ExternalLoginFailure.GetFullName()))
            {
                return (LoginResults.ExternalLoginFailure, AnonymousUser);
            }
            else
            {
                _logger?.LogWarning("Login for {Username} failed general.", username);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Login for {Username} failed for unknown reasons.", username);
        }

        return (LoginResults.InvalidPassword, AnonymousUser);
    }
}
