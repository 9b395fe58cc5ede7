/*
 * Lets a user ask for a password reset by entering exactly one of a username or an email, sends
 * the request, and then moves to the success route. The disable and error flags are computed
 * properties that rerun AreInputsValid on each read, which also sets _errorMessage.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.Models.Constants;
using System.Globalization;

using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Pages.LoginPages;

[Layout(typeof(LoginLayout))]
[Route("/forgot-password")]
public partial class ForgotPassword : ComponentBase
{
    [Inject]
    private CytavanApiUserClient _apiUserClient { get; init; }

    [Inject]
    private NavigationManager _navManager { get; init; }

    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Inject]
    private ILocalStorageService _localStorage { get; init; }
    [Inject]
    private IImageClientService _imageClientService { get; init; }

    private bool _isProcessing;
    /// <summary>
    /// Recomputed on each render, so submit stays disabled while inputs are invalid or a request is
    /// in flight.
    /// </summary>
    private bool _disableSubmit => !AreInputsValid() || _isProcessing;

    // Input validation
    private string? _username = null;
    private string? _email = null;
    private string? _errorMessage = null;

    /// <summary>
    /// The error shows only after something is typed, so an untouched empty form is invalid without
    /// a message.
    /// </summary>
    private bool _showError => !AreInputsValid() && (!string.IsNullOrWhiteSpace(_username) || !string.IsNullOrWhiteSpace(_email));
    private string _forgotPasswordImageUri;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var language = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        _forgotPasswordImageUri = await _imageClientService.GetImageUriAsync((long)Cytavan.Models.Enums.ClientImages.ForgotPasswordPageImage, language);
    }

    private bool AreInputsValid()
    {
        // Each flag is true when its field holds non-whitespace text.
        var isUsernameNull = !string.IsNullOrWhiteSpace(_username);
        var isEmailNull = !string.IsNullOrWhiteSpace(_email);

        //Exactly one of username or email has to be filled in, neither none nor both
        if (!(isUsernameNull && !isEmailNull || !isUsernameNull && isEmailNull))
        {
            _errorMessage = _localizer["forgot_password_reset_lbl_text"];
            return false;
        }

        // Reached only with exactly one field filled; an email must also match the regex, while a
        // username needs no further check.
        if(isEmailNull && !IsValidEmail(_email))
        {
            return false;
        }

        _errorMessage = null;
        return true;
    }

    private static bool IsValidEmail(string? s)
    {
        return !string.IsNullOrWhiteSpace(s) && AccountConstants.EmailRegex.IsMatch(s);
    }

    private async Task RequestPasswordResetAsync()
    {
        _isProcessing = true;

        try
        {
            // Whitespace-only fields become null and others are trimmed, so the API gets one value
            // and one null.
            _username = string.IsNullOrWhiteSpace(_username) ? null : _username.Trim();
            _email = string.IsNullOrWhiteSpace(_email) ? null : _email.Trim();

            await _apiUserClient.RequestPasswordResetAsync(_username, _email);
        }
        catch (Exception)
        {
        }

        // Runs whether the call succeeded or threw, since every exception is caught above.
        _navManager.NavigateTo("/forgot-password-success", false);
    }
}
