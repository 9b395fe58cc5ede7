/*
 * Renders a four-step sign-up page (email and country, password, username, then newsletter and
 * submit) as a Blazor component whose markup is built by hand with RenderTreeBuilder, and creates
 * the account from it. All steps share one UserRegisterDto and a set of flag and error fields. The
 * Check* field validators and the Validate*Step server checks write those fields, and the Render*
 * methods read them on the next render to enable buttons and show messages. NextStep and
 * PreviosStep move _activeStep and swap the side image, and HandleKeyDown lets Enter drive the
 * same path. After a successful RegisterAsync or external-token login, the page loads the user's
 * local data, broadcasts the combined game list and reloads the app at /home.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Data.Validation;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Country;
using Cytavan.Models.Enums;
using Cytavan.Models.User;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Cytavan.Client.Pages.LoginPages;

/// <summary>
/// Page routed at /register inside LoginLayout, with no template. All markup comes from
/// BuildRenderTree and the fragment helpers below. Each helper's sequence numbers only need to be
/// unique within its own builder lambda.
/// </summary>
[Layout(typeof(LoginLayout))]
[Route("/register")]
public class Register : ComponentBase
{
    /// <summary>
    /// When present, OnParametersSetAsync forwards this value to /login instead of showing the
    /// page.
    /// </summary>
    [SupplyParameterFromQuery(Name = "error")]
    public string? Error { get; set; }

    /// <summary>
    /// Also forwarded to /login by OnParametersSetAsync. It is checked before Error, so it wins
    /// when both are set.
    /// </summary>
    [SupplyParameterFromQuery(Name = "extd")]
    public string? ExternalData { get; set; }

    /// <summary>
    /// Token returned from an external sign-in. When set, OnParametersSetAsync logs in with it at
    /// once, and the social buttons render disabled.
    /// </summary>
    [SupplyParameterFromQuery(Name = "externalToken")]
    public string? ExternalToken { get; set; }

    /// <summary>
    /// Filled by dependency injection before the lifecycle methods run. The default! initializers
    /// only silence nullable warnings until then.
    /// </summary>
    [Inject] private NavigationManager _navManager { get; init; } = default!;
    [Inject] private UserProfileStorageService _userProfileStorageService { get; init; } = default!;
    [Inject] private GameCrawler _gameCrawler { get; init; } = default!;
    [Inject] private IGameClientService _gameClientService { get; set; } = default!;
    [Inject] private IGameRequestClientService _gameRequestClientService { get; set; } = default!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = default!;
    [Inject] private IStringLocalizer _localizer { get; init; } = default!;
    [Inject] private CytavanApiUserClient _apiUserClient { get; init; } = default!;
    [Inject] private CytavanApiCountryClient _apiCountryClient { get; init; } = default!;
    [Inject] private SyncDataService _dataService { get; init; } = default!;
    [Inject] private IImageClientService _imageClientService { get; init; } = default!;
    /// <summary>
    /// Used both for the password login after registering and for the external-token login. The
    /// signed-in user is then read from its static CurrentUser.
    /// </summary>
    [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; } = default!;

    /// <summary>
    /// Stays null unless the country HEAD request succeeds without an x-ip-country header.
    /// RenderEmailInputs skips the country dropdown while it is null.
    /// </summary>
    private IEnumerable<CountryDto> _countries = default!;
    /// <summary>
    /// A single registration payload, filled across all steps and sent whole by RegisterAsync. It
    /// is readonly, so the reference handed to each MudForm as Model never changes.
    /// </summary>
    private readonly UserRegisterDto _model = new();
    /// <summary>
    /// Current step, from 0 to 3: 0 is email and country, 1 is password, 2 is username, 3 is
    /// newsletter and submit.
    /// </summary>
    private int _activeStep;
    /// <summary>
    /// Set while a server call or navigation is under way. It disables the buttons, switches their
    /// text to the loading label and makes HandleKeyDown ignore Enter.
    /// </summary>
    private bool _isProcessing;
    /// <summary>
    /// Each rule flag is true while its rule is unmet. They all start true, so every rule shows as
    /// unmet before the user types, and CheckPassword recomputes them together.
    /// </summary>
    private bool _isPasswordEmpty = true;
    private bool _isPasswordToShort = true;
    private bool _isUppercaseLetterRequired = true;
    private bool _isLowercaseLetterRequired = true;
    private bool _isNumberRequired = true;
    private bool _isSpecialCharacterRequired = true;
    private List<PasswordValidationResult> _passwordValidationResults = [];
    /// <summary>
    /// Starts true, so RenderUsernameInputs shows no unavailable message before a check has run.
    /// </summary>
    private bool _isValidUsername = true;
    /// <summary>
    /// Starts false, which keeps the email step's next button and Enter key inactive until
    /// CheckEmail accepts an address.
    /// </summary>
    private bool _isValidEmail;
    private bool _isPasswordValid;
    /// <summary>
    /// Progress bar percentage. Step 0 gives (0 + 1) / 4.0 * 100 = 25 and step 3 gives 100. The 4.0
    /// keeps the division in floating point.
    /// </summary>
    private double _progressValue => (_activeStep + 1) / 4.0 * 100;
    /// <summary>
    /// Read by the final step's register button and by HandleKeyDown before submitting on Enter.
    /// </summary>
    private bool _disableSubmitButton => _isProcessing;
    /// <summary>
    /// Localized messages, one per step or field. Null means there is nothing to show, and
    /// RenderEmailInputs derives each field's Error flag from that null check.
    /// </summary>
    private string? _userError;
    private string? _emailError;
    private string? _countryError;
    private string? _finalStepError;
    /// <summary>
    /// Side image URI, replaced on every step change by UpdateStepImageAsync.
    /// </summary>
    private string? _registerImageUri;

    /// <summary>
    /// Prepares the model before the first render. It sets the contact language from the UI
    /// culture, the registration source and the hardware profile id from the local store. The
    /// country is then either preset from the server's IP lookup header or left for the user to
    /// pick from a translated list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The same mapped language id selects the image variant and becomes the account's contact
        // language.
        var langId = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        _registerImageUri = await _imageClientService.GetImageUriAsync((long)ClientImages.RegisterEmail, langId);

        _model.ContactLanguageId = langId;
        _model.RegistrationSource = RequestOrigins.Client;

        // The HardwareProfileId read here is also what both login calls pass later on.
        var localDb = await _dataService.LoadAsync();
        _model.HardwareProfileId = localDb.HardwareProfileId;

        // Only the status code and headers of this HEAD call are used. Any status other than 200
        // sets neither the country id nor the list, so no dropdown is rendered.
        var response = await _apiCountryClient.ListAllCountriesHEADAsync();
        if (response.StatusCode == 200)
        {
            // Without the header the user must choose a country, so the list is built. With the
            // header the country is preset and the dropdown is not rendered at all.
            if (!response.Headers.TryGetValue("x-ip-country", out var ipCountryValues))
            {
                // Each country's name is its translation for langId when one exists, otherwise its
                // base Name. For example, if no translation matches, FirstOrDefault yields null
                // and ?? falls back to c.Name. The spread stores a finished collection, so the
                // query is not re-run on every render.
                _countries = [.. localDb.Data.Countries.Select(c => new CountryDto
                {
                    Id = c.Id,
                    Name = c.Translations?
                        .Where(ct => ct.LanguageId == langId)
                        .Select(ct => ct.Translation)
                        .FirstOrDefault() ?? c.Name
                })];
            }
            else
            {
                // Takes the first header value as the preset country id, parsed as a long.
                _model.CountryId = long.Parse(ipCountryValues.First());
            }
        }
    }

    /// <summary>
    /// Runs on every parameter change, with the checks in a fixed order. ExternalData, and then
    /// Error, each send the user to /login with the value re-escaped. Only a bare ExternalToken
    /// stays on this page to finish the external sign-up.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if (!string.IsNullOrWhiteSpace(ExternalData))
        {
            // forceLoad reloads the app at the login page, and replace keeps /register out of the
            // history. Returning skips the remaining checks.
            _navManager.NavigateTo($"/login?extd={Uri.EscapeDataString(ExternalData)}", forceLoad: true, replace: true);
            return;
        }
        if (!string.IsNullOrWhiteSpace(Error))
        {
            _navManager.NavigateTo($"/login?error={Uri.EscapeDataString(Error)}", forceLoad: true, replace: true);
            return;
        }
        if (!string.IsNullOrWhiteSpace(ExternalToken))
        {
            // Runs after OnInitializedAsync has finished, so _model.HardwareProfileId is already
            // loaded.
            await CompleteExternalRegistrationAsync();
        }
    }

    /// <summary>
    /// Accepts a non-blank name whose length lies between the AccountConstants minimum and maximum,
    /// both inclusive. NotNullWhen(true) tells the compiler that s is non-null after a true result.
    /// </summary>
    private static bool IsValidUsername([NotNullWhen(true)] string? s)
    {
        return !string.IsNullOrWhiteSpace(s) &&
               s.Length >= AccountConstants.MinUsernameLength &&
               s.Length <= AccountConstants.MaxUsernameLength;
    }

    /// <summary>
    /// Blank input is rejected before the regex runs.
    /// </summary>
    private static bool IsValidEmail(string? s)
    {
        return !string.IsNullOrWhiteSpace(s) && AccountConstants.EmailRegex.IsMatch(s);
    }

    /// <summary>
    /// Stores the rule failures from PasswordService, checked against a fresh PasswordOptions, in
    /// _passwordValidationResults for CheckPassword to read. It returns nothing.
    /// </summary>
    private void IsValidPassword(string? s)
    {
        var passwordOptions = new Data.Validation.PasswordOptions();
        _passwordValidationResults = PasswordService.ValidatePassword(passwordOptions, s);
    }

    /// <summary>
    /// Always returns null. It only updates _isValidUsername from the format check and clears
    /// _userError once a non-blank name is passed. In this code it is called only by PreviosStep.
    /// </summary>
    private string? CheckUsername(string username)
    {
        _isValidUsername = IsValidUsername(username);
        if (!string.IsNullOrWhiteSpace(username)) _userError = null;

        return null;
    }

    /// <summary>
    /// Validator for the email field: the returned string becomes the field error, and null means
    /// valid. It also sets _isValidEmail, which gates the step's next button and Enter key.
    /// </summary>
    private string? CheckEmail(string email)
    {
        _emailError = null;
        _isValidEmail = IsValidEmail(email);
        if (!_isValidEmail) _emailError = _localizer["AccountError.InvalidEmail"];
        return _emailError;
    }

    /// <summary>
    /// Validator for the password field that always returns null. Failures therefore show only
    /// through the rule list under the input, each line coloured by one of these flags.
    /// </summary>
    private string? CheckPassword(string? password)
    {
        IsValidPassword(password);

        // A PasswordMissing result forces every later flag to true, so an empty field shows all
        // rules unmet. Example: if the results are [PasswordTooShort, PasswordRequiresDigit], only
        // _isPasswordToShort and _isNumberRequired become true.
        _isPasswordEmpty = _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordMissing);
        _isPasswordToShort = _isPasswordEmpty || _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordTooShort);
        _isUppercaseLetterRequired = _isPasswordEmpty || _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordRequiresUpper);
        _isLowercaseLetterRequired = _isPasswordEmpty || _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordRequiresLower);
        _isNumberRequired = _isPasswordEmpty || _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordRequiresDigit);
        _isSpecialCharacterRequired = _isPasswordEmpty || _passwordValidationResults.Any(x => x == PasswordValidationResult.PasswordRequiresNonAlphanumeric);

        // True only when no flag is set. An empty results list leaves every flag false and so
        // gives true.
        _isPasswordValid = !_isPasswordToShort && !_isUppercaseLetterRequired && !_isLowercaseLetterRequired && !_isNumberRequired && !_isSpecialCharacterRequired && !_isPasswordEmpty;

        // Requests a render of this page so the rule colours and the next button follow each
        // keystroke.
        StateHasChanged();
        return null;
    }

    /// <summary>
    /// Only the id is kept. RenderEmailInputs finds the selected item again by matching this id
    /// against _countries.
    /// </summary>
    private void OnCountrySelected(CountryDto country)
    {
        _model.CountryId = country.Id;
    }

    /// <summary>
    /// Advances one step when the current step's check passes; steps 3 and above advance without a
    /// check. _isProcessing is held for the whole call and reset in finally, so the buttons
    /// re-enable even if a check throws.
    /// </summary>
    private async Task NextStep()
    {
        _isProcessing = true;
        try
        {
            // Steps 0 and 1 both run ValidateEmailAndCountryStep. Leaving the password step
            // therefore re-checks the country and asks the server again whether the email is
            // taken.
            var canProceed = _activeStep switch
            {
                0 or 1 => await ValidateEmailAndCountryStep(),
                2 => await ValidateUsernameStep(),
                _ => true
            };

            if (canProceed)
            {
                // The image is fetched for the step after the increment. For example, moving from
                // step 0 to step 1 loads RegisterPassword.
                _activeStep++;
                await UpdateStepImageAsync(GetImageForStep(_activeStep));
            }
        }
        finally
        {
            _isProcessing = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Lets Enter in a step's input act like that step's primary button. It matches the Enter and
    /// NumpadEnter codes as well as an Enter key value.
    /// </summary>
    private async Task HandleKeyDown(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "NumpadEnter" || e.Key == "Enter")
        {
            if (_isProcessing) return;
            // Step 3 never advances; here Enter can only submit.
            if (_activeStep == 3)
            {
                // If submit button is enabled, submit the form
                if (!_disableSubmitButton)
                {
                    await RegisterAsync();
                }
                return;
            }

            // The username step skips the local flag check below and lets ValidateUsernameStep
            // inside NextStep decide.
            if (_activeStep == 2 && !_isProcessing)
            {
                await NextStep();
                return;
            }


            // Each step uses the flag its field validator keeps current, so Enter on an invalid
            // email or password does nothing.
            var canProceed = _activeStep switch
            {
                0 => _isValidEmail,
                1 => _isPasswordValid,
                2 => _isValidUsername,
                _ => false
            };

            // If current step is valid, move to next step
            if (canProceed && _activeStep < 3)
            {
                await NextStep();
            }
        }
    }

    /// <summary>
    /// Checks the country first. A missing or non-positive id sets the country error and returns
    /// before any network call.
    /// </summary>
    private async Task<bool> ValidateEmailAndCountryStep()
    {
        _countryError = null;
        if (_model.CountryId <= 0)
        {
            _countryError = _localizer["AccountError.InvalidCountry"];
            return false;
        }

        // A format failure returns false without setting _emailError, because CheckEmail already
        // shows that message while the user types.
        if (string.IsNullOrWhiteSpace(_model.Email) || !IsValidEmail(_model.Email))
        {
            return false;
        }

        try
        {
            // Asks the server whether the address is already registered. Only a 200 reply with a
            // true result marks it taken; any other status counts as free.
            var response = await _apiUserClient.CheckEmailExistsAsync(_model.Email);

            if (response.StatusCode == 200 && response.Result)
            {
                _emailError = _localizer["AccountError.EmailTaken"];
                _isValidEmail = false;
                return false;
            }
            _emailError = null;
            _isValidEmail = true;
            return true;
        }
        catch
        {
            // A failed request lets the user continue. RegisterAsync later maps an
            // AccountError.EmailTaken reply to the final step's message.
            return true;
        }
    }

    /// <summary>
    /// Runs the format check and then the server availability check. It sets _isValidUsername and
    /// _userError, which RenderUsernameInputs displays.
    /// </summary>
    private async Task<bool> ValidateUsernameStep()
    {
        // First validate the username format
        if (!IsValidUsername(_model.Username))
        {
            // No _userError is set here, so the page falls back to the generic
            // username_unavailable_text.
            _isValidUsername = false;
            return false;
        }

        try
        {
            // Check if username exists
            var response = await _apiUserClient.CheckUsernameExistsAsync(_model.Username);

            // Only a 200 reply with a true result blocks the step. Other statuses are treated as
            // the name being available.
            if (response.StatusCode == 200)
            {
                if (response.Result)
                {
                    _userError = _localizer["AccountError.UsernameTaken"];
                    _isValidUsername = false;
                    return false;
                }
            }
            _userError = null;
            _isValidUsername = true;
            return true;
        }
        catch
        {
            // On a failed request the step does not advance, but _isValidUsername stays true, so
            // no unavailable message appears.
            _isValidUsername = true;
            return false;
        }
    }

    /// <summary>
    /// Steps back one and clears the field of the step being left, so going forward again starts
    /// that field empty. Username and password are reset; email and country are kept.
    /// </summary>
    private async Task PreviosStep()
    {
        if (_activeStep == 2)
        {
            // CheckUsername on an empty name sets the flag to false, so it is set back to true to
            // keep the unavailable message hidden.
            _model.Username = string.Empty;
            CheckUsername(string.Empty);
            _isValidUsername = true;
        }
        else if (_activeStep == 1)
        {
            _model.Password = string.Empty;
            // Recomputes the rule flags and _isPasswordValid for the empty value, so the next
            // button locks again.
            CheckPassword(string.Empty);
        }
        // There is no lower-bound check. The back button exists only on steps 1 to 3, through
        // RenderButtonRow.
        _activeStep--;
        await UpdateStepImageAsync(GetImageForStep(_activeStep));
    }

    /// <summary>
    /// Leaves the app for the API's external login endpoint of the given scheme, as a full browser
    /// navigation. _isProcessing stays set because the page is being left.
    /// </summary>
    private void ExternalRegistration(string scheme)
    {
        _isProcessing = true;

        // The relative part begins with '/', so it replaces any path in BaseApiUri. For example, a
        // base ending in /app/ still resolves to /api/v1/user/login/external/{scheme} on the same
        // host.
        var url = new Uri(new Uri(GlobalConfigs.BaseApiUri), $"/api/v1/user/login/external/{scheme}");
        _navManager.NavigateTo(url.ToString(), forceLoad: true);
    }

    /// <summary>
    /// Signs in with ExternalToken. On success it prepares local data the same way RegisterAsync
    /// does after its login, then reloads at /home; any other result reloads at /login.
    /// </summary>
    private async Task CompleteExternalRegistrationAsync()
    {
        _isProcessing = true;

        var response = await _authenticationStateProvider.LoginExternalAsync(_model.HardwareProfileId, ExternalToken);

        if (response == Data.Enums.LoginResults.Success)
        {
            // Download user profile after successful login
            await _userProfileStorageService.DownloadUserProfileAsync(CytavanClientAuthenticationStateProvider.CurrentUser?.UserProfileDownloadLink);

            // Load user with games and background data
            var localDb = await _userProfileStorageService.LoadAsync(includeFiles: true);
            // The game crawler runs only when the stored AutoSync setting is on, and it is awaited
            // before the game list is built.
            if (localDb.AppSettings.AutoSync)
                await _gameCrawler.ExecuteAsync();
            var games = await _gameClientService.GetGamesForSearchAsync(_localizer);
            // Game requests are appended to the games list, so the message carries both kinds in
            // one list.
            games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));

            // Published on the shared default messenger to every recipient registered for
            // GamesLoadedMessage. WeakReferenceMessenger holds recipients only weakly.
            WeakReferenceMessenger.Default.Send(new GamesLoadedMessage { GameList = games });

            _navManager.NavigateTo("/home", forceLoad: true, replace: true);
            return;
        }

        // If login fails, redirect to login page
        _navManager.NavigateTo("/login", forceLoad: true, replace: true);
        _isProcessing = false;
    }

    /// <summary>
    /// Posts the whole model. On a 200 reply it tracks a sign-up event, logs in with the chosen
    /// username and password, prepares local data and reloads at /home. If the login fails after a
    /// successful registration, it goes to /login instead.
    /// </summary>
    private async Task RegisterAsync()
    {
        _finalStepError = null;
        _isProcessing = true;
        try
        {
            // A non-200 reply that does not throw falls through with no message and only
            // re-enables the buttons.
            var response = await _apiUserClient.RegisterAsync(_model);

            if (response.StatusCode == 200)
            {
                await MatomoProviderJs.TrackEvent(_jsRuntime,
                    eventCategory: MatomoEventConstants.EventCategoryMyAccount,
                    eventAction: MatomoEventConstants.EventActionSignUp,
                    eventName: MatomoEventConstants.EventNameSignUp);

                // Logs in with the credentials just registered, which is why the password must
                // still be held in _model at this point.
                var result = await _authenticationStateProvider.LoginAsync(_model.HardwareProfileId, _model.Username, _model.Password);

                if (result == Data.Enums.LoginResults.Success)
                {
                    // Load user with games and background data
                    var localDb = await _userProfileStorageService.LoadAsync(includeFiles: true);
                    if (localDb.AppSettings.AutoSync)
                        await _gameCrawler.ExecuteAsync();
                    var games = await _gameClientService.GetGamesForSearchAsync(_localizer);
                    games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));

                    WeakReferenceMessenger.Default.Send(new GamesLoadedMessage { GameList = games });

                    _navManager.NavigateTo("/home", forceLoad: true, replace: true);
                    return;
                }

                _navManager.NavigateTo("/login", forceLoad: true, replace: true);
                return;
            }
        }
        catch (ApiException<ICollection<string>> e)
        {
            // Both keys are checked in turn. If the server lists both, the email message
            // overwrites the username message.
            if (e.Result.Contains("AccountError.UsernameTaken"))
            {
                _finalStepError = _localizer["AccountError.UsernameTaken"];
            }
            if (e.Result.Contains("AccountError.EmailTaken"))
            {
                _finalStepError = _localizer["AccountError.EmailTaken"];
            }
        }

        // Reached after a caught API error or a non-200 reply; the success paths return before
        // this line.
        _isProcessing = false;
    }
    /// <summary>
    /// Opens the privacy PDF named after the current UI culture from wwwroot/privacy under the
    /// current directory, falling back to en.pdf. If neither file exists, nothing happens.
    /// </summary>
    private static async Task PrivacyClick()
    {
        var docPath = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\" + CultureInfo.CurrentUICulture.Name + ".pdf");

        if (!File.Exists(docPath))
        {
            docPath = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "wwwroot\\privacy\\en.pdf");
        }

        if (File.Exists(docPath))
        {
            // MAUI's Launcher passes the file URI to the system's default handler for it.
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync($"file://{docPath}");
        }
    }
    /// <summary>
    /// Updates the register step image via the client image endpoint.
    /// </summary>
    private async Task UpdateStepImageAsync(ClientImages imageId)
    {
        // Uses the same language mapping as OnInitializedAsync, so each step's image matches the
        // contact language.
        var langId = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        _registerImageUri = await _imageClientService.GetImageUriAsync((long)imageId, langId);
        // The new URI arrives after an await, so a render is requested explicitly to show it.
        StateHasChanged();
    }

    /// <summary>
    /// Maps the current step index to the appropriate register ClientImages value.
    /// </summary>
    private ClientImages GetImageForStep(int step) => step switch
    {
        0 => ClientImages.RegisterEmail,       // step 0: E-Mail / Country
        1 => ClientImages.RegisterPassword,       // step 1: Password
        2 => ClientImages.RegisterUsername,       // step 2: Username
        3 => ClientImages.RegisterCaptcha,       // step 3: Newsletter / Captcha
        _ => ClientImages.RegisterEmail,
    };

    /// <summary>
    /// Outer layout: the window title, the side image for the current step and a paper panel whose
    /// body comes from RenderPaperContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        // The window title joins the localized page label and the app label with a dash.
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["register_title_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "register-container d-flex flex-row justify-center");
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "src", _registerImageUri);
        builder.AddAttribute(6, "width", "384");
        builder.AddAttribute(7, "height", "778");
        builder.AddAttribute(8, "class", "register-container__image");
        builder.CloseElement();

        builder.OpenComponent<MudPaper>(9);
        builder.AddComponentParameter(10, "Elevation", 0);
        builder.AddComponentParameter(11, "Class", "register-container__form relative");
        // The method group is passed as the panel's ChildContent, so the body is rebuilt from
        // current state on every render.
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Draws the progress bar from _progressValue, then the markup of exactly one step chosen by
    /// _activeStep. Any value above 2 shows the final step.
    /// </summary>
    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudProgressLinear>(0);
        builder.AddComponentParameter(1, "Value", _progressValue);
        builder.AddComponentParameter(2, "Color", MudBlazor.Color.Success);
        builder.AddComponentParameter(3, "Rounded", true);
        builder.AddComponentParameter(4, "Style", "height:16px; min-height:16px; flex-shrink: 0; margin-bottom: 40px;");
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-column gap-10");
        var stepContent = _activeStep switch
        {
            0 => RenderEmailStep(),
            1 => RenderPasswordStep(),
            2 => RenderUsernameStep(),
            _ => RenderFinalStep()
        };
        // Every step's fragment lands at sequence 7. Switching steps therefore diffs the new
        // step's components against the old ones in place rather than recreating them.
        builder.AddContent(7, stepContent);
        builder.CloseElement();
    }

    /// <summary>
    /// Email step: a form with the email and country inputs, an "or" divider and one button per
    /// external provider, followed by the next button and the login link. It has no back button.
    /// </summary>
    private RenderFragment RenderEmailStep() => builder =>
    {
        builder.AddContent(0, RenderTitle("client_create_free_account_text"));
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex flex-column register-container__form-wrapper");

        builder.OpenComponent<MudForm>(3);
        builder.AddComponentParameter(4, "Class", "register-container__form-content mb-10");
        builder.AddComponentParameter(5, "Model", _model);
        builder.AddComponentParameter(6, "ValidationDelay", 0);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(form =>
        {
            form.AddContent(0, RenderCardContent(RenderEmailInputs));
            form.AddContent(1, RenderPlainText("mt-5", null, Localize("general_or_lbl_text")));
            form.OpenComponent<MudCardActions>(2);
            form.AddComponentParameter(3, "Class", "mt-8");
            form.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderSocialButtons);
            form.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex flex-column justify-content-end align-items-center");
        builder.AddAttribute(10, "style", "width: 100%;");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "d-flex");
        builder.AddAttribute(13, "style", "justify-content: flex-end;");
        // The next button unlocks from _isValidEmail alone. The country is only checked when
        // NextStep runs ValidateEmailAndCountryStep.
        builder.AddContent(14, RenderPrimaryButton("privacy_policy_update_overlay_btn_acknowlegde", !_isValidEmail || _isProcessing, NextStep, null, "width:50%;  padding-left: 8px;"));
        builder.CloseElement();
        builder.AddContent(15, RenderLoginLink("register-container__back-to-login-link", "text-align: right; width:auto;"));
        builder.CloseElement();

        builder.CloseElement();
    };

    /// <summary>
    /// Email input, plus a labelled country dropdown when a country list was loaded.
    /// </summary>
    private void RenderEmailInputs(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-container__inputs-email");

        builder.OpenComponent<CytavanInput<string>>(2);
        builder.AddComponentParameter(3, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        builder.AddComponentParameter(4, "AutoFocus", true);
        builder.AddComponentParameter(5, "InputLabel", Localize("client_register_enter_email_text"));
        builder.AddComponentParameter(6, "Immediate", true);
        // CheckEmail runs as the user types because Immediate is set, which keeps _emailError and
        // _isValidEmail current.
        builder.AddComponentParameter(7, "Validation", new Func<string, string?>(CheckEmail));
        builder.AddComponentParameter(8, "Required", true);
        // ErrorText and Error are passed explicitly, so errors set by the server check, which the
        // validator never sees, also show.
        builder.AddComponentParameter(9, "ErrorText", _emailError);
        builder.AddComponentParameter(10, "Error", _emailError != null);
        builder.AddComponentParameter(11, "Value", _model.Email);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Email = value));
        builder.CloseComponent();

        // Skipped when the IP header preset the country or the HEAD request failed, since
        // _countries is then null.
        if (_countries != null)
        {
            builder.AddContent(13, RenderPlainText("d-block register-container__country-label", null, Localize("register_input_country_lbl_text")));
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "country-dropdown-wrapper");
            builder.OpenComponent<CytavanDropdown<CountryDto>>(16);
            builder.AddComponentParameter(17, "Required", true);
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<CountryDto>(this, OnCountrySelected));
            // The selected item is looked up by id on each render. When nothing matches,
            // FirstOrDefault gives null.
            builder.AddComponentParameter(19, "Value", _countries.FirstOrDefault(x => x.Id == _model.CountryId));
            builder.AddComponentParameter(20, "Placeholder", Localize("register_input_country_lbl_text"));
            builder.AddComponentParameter(21, "IsClient", true);
            builder.AddComponentParameter(22, "ErrorText", _countryError);
            builder.AddComponentParameter(23, "Error", _countryError != null);
            builder.AddComponentParameter(24, "ChildContent", (RenderFragment)RenderCountryItems);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Adds one dropdown item per country, showing its resolved name and carrying the whole
    /// CountryDto as the value that OnCountrySelected receives.
    /// </summary>
    private void RenderCountryItems(RenderTreeBuilder builder)
    {
        foreach (var country in _countries)
        {
            builder.OpenComponent<CytavanDropdownItem<CountryDto>>(0);
            builder.AddComponentParameter(1, "Value", country);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, country.Name)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Adds one outlined button per provider in ValidProviders, with its icon at
    /// /images/icons/login/{scheme}.webp and localized text naming the provider.
    /// </summary>
    private void RenderSocialButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-container__form__social-register-button-wrapper");
        foreach (var provider in Cytavan.Models.Constants.OAuthConstants.Providers.ValidProviders)
        {
            builder.OpenComponent<CytavanButton>(2);
            builder.AddComponentParameter(3, "Class", "register-container__form__social-register-button-wrapper__button");
            // Disabled while an ExternalToken is present or any other work is running.
            builder.AddComponentParameter(4, "Disabled", !string.IsNullOrEmpty(ExternalToken) || _isProcessing);
            builder.AddComponentParameter(5, "DivStyle", "width: 100%;");
            builder.AddComponentParameter(6, "ImageAltText", (string)_localizer["link_account_overlay_icon_alt_text", provider.DisplayName]);
            builder.AddComponentParameter(7, "CytavanIcon", $"/images/icons/login/{provider.Scheme}.webp");
            builder.AddComponentParameter(8, "Text", (string)_localizer["login_button_socials_text", provider.DisplayName]);
            builder.AddComponentParameter(9, "Variant", Variant.Outlined);
            // Each lambda captures its own provider, because a foreach variable is fresh on each
            // iteration.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExternalRegistration(provider.Scheme)));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Password step. Its next button stays disabled until _isPasswordValid, meaning every rule
    /// passes.
    /// </summary>
    private RenderFragment RenderPasswordStep() => builder =>
    {
        builder.AddContent(0, RenderTitle("create_account_password_client_text"));
        builder.AddContent(1, RenderStepForm("height:416px", RenderPasswordInputs,
            RenderButtonRow("general_back_btn", "privacy_policy_update_overlay_btn_acknowlegde", !_isPasswordValid || _isProcessing, NextStep)));
    };

    private void RenderPasswordInputs(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-container__inputs");

        builder.OpenComponent<CytavanInput<string>>(2);
        builder.AddComponentParameter(3, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        builder.AddComponentParameter(4, "AutoFocus", true);
        builder.AddComponentParameter(5, "Immediate", true);
        builder.AddComponentParameter(6, "CytavanInputType", (MudBlazor.InputType?)MudBlazor.InputType.Password);
        builder.AddComponentParameter(7, "InputLabel", Localize("client_register_set_password_text"));
        builder.AddComponentParameter(8, "HintIcon", "client-cytavan-input-hint-icon");
        builder.AddComponentParameter(9, "Validation", new Func<string?, string?>(CheckPassword));
        builder.AddComponentParameter(10, "Required", true);
        builder.AddComponentParameter(11, "Value", _model.Password);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Password = value));
        builder.CloseComponent();

        builder.AddContent(13, RenderPlainText("d-block mt-2", null, Localize("password_required_text")));

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-flex flex-column gap-1");
        // One line per rule, each styled from the matching flag that CheckPassword sets.
        builder.AddContent(16, RenderPasswordRule(_isPasswordToShort, "password_required_characters_text"));
        builder.AddContent(17, RenderPasswordRule(_isUppercaseLetterRequired, "password_required_uppercase_letter_text"));
        builder.AddContent(18, RenderPasswordRule(_isLowercaseLetterRequired, "password_required_lowercase_letter_text"));
        builder.AddContent(19, RenderPasswordRule(_isNumberRequired, "password_required_number_text"));
        builder.AddContent(20, RenderPasswordRule(_isSpecialCharacterRequired, "password_required_special_characters_text"));
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Picks the invalid CSS class when the rule is unmet and the valid class otherwise.
    /// </summary>
    private RenderFragment RenderPasswordRule(bool isUnmet, string textKey) =>
        RenderPlainText(isUnmet ? "register-container__text-invalid" : "register-container__text-valid", null, Localize(textKey));

    /// <summary>
    /// Username step. Next is disabled only while processing; the username itself is checked inside
    /// NextStep.
    /// </summary>
    private RenderFragment RenderUsernameStep() => builder =>
    {
        builder.AddContent(0, RenderTitle("choose_account_username_client_text"));
        builder.AddContent(1, RenderStepForm("height:416px", RenderUsernameInputs,
            RenderButtonRow("general_back_btn", "privacy_policy_update_overlay_btn_acknowlegde", _isProcessing, NextStep)));
    };

    private void RenderUsernameInputs(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-container__inputs gap-2");

        builder.OpenComponent<CytavanInput<string>>(2);
        // Keyed, so this is not the password step's input (same place in the tree) reused.
        builder.SetKey(nameof(RenderUsernameInputs));
        builder.AddComponentParameter(3, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        builder.AddComponentParameter(4, "AutoFocus", true);
        builder.AddComponentParameter(5, "Immediate", true);
        // MaxLength 20 is set on the input itself, independently of the AccountConstants limits
        // that IsValidUsername applies.
        builder.AddComponentParameter(6, "MaxLength", 20);
        builder.AddComponentParameter(7, "InputLabel", Localize("client_register_choose_username_text"));
        builder.AddComponentParameter(8, "Value", _model.Username);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Username = value));
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex flex-row mt-2");
        builder.AddContent(12, RenderPlainText(null, "text-align:start; width: 266px", Localize("username_required_characters_text")));
        // The right-hand message shows the server's taken text when _userError is set, and the
        // generic unavailable text otherwise.
        if (!_isValidUsername)
        {
            builder.AddContent(13, RenderPlainText("register-container__username__text-invalid", "margin-left: auto",
                string.IsNullOrEmpty(_userError) ? Localize("username_unavailable_text") : _userError));
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Final step: the newsletter checkbox and any registration error, then the terms text that
    /// opens the privacy PDF on click, and the cancel and register buttons.
    /// </summary>
    private RenderFragment RenderFinalStep() => builder =>
    {
        builder.AddContent(0, RenderTitle("create_accoun_captcha_client_text"));
        builder.AddContent(1, RenderStepForm("height: 416px", RenderFinalInputs, actions =>
        {
            actions.OpenElement(0, "div");
            actions.AddAttribute(1, "class", "ml-auto");
            actions.AddAttribute(2, "style", "text-align: center; width: 266px");
            // A plain div click invokes PrivacyClick. Creating the callback with this also makes
            // the page re-render afterwards.
            actions.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrivacyClick));
            // The localized terms text is inserted as raw markup through MarkupString, so the
            // translation may carry links or formatting.
            actions.AddContent(4, RenderPlainText("register-container__terms_of_policy", null,
                content => content.AddContent(0, new MarkupString(Localize("client_register_terms_of_service_and_privacy_agree_text")))));
            actions.CloseElement();
            // The cancel button is RenderButtonRow's back button, so it calls PreviosStep and
            // returns to the username step.
            actions.AddContent(5, RenderButtonRow("general_cancel_btn", "register_btn", _disableSubmitButton || _isProcessing, RegisterAsync));
        }));
    };

    /// <summary>
    /// Newsletter checkbox bound to _model.NewsletterSignup, plus the registration error when one
    /// is set.
    /// </summary>
    private void RenderFinalInputs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCheckBox<bool>>(0);
        builder.AddComponentParameter(1, "Label", Localize("register_newsletter_lbl_text"));
        builder.AddComponentParameter(2, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(3, "Class", "mt-2 newsletter-checkbox");
        builder.AddComponentParameter(4, "Value", _model.NewsletterSignup);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.NewsletterSignup = value));
        builder.CloseComponent();

        // _finalStepError is filled by the catch in RegisterAsync and cleared at the start of each
        // attempt.
        if (!string.IsNullOrEmpty(_finalStepError))
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-2");
            builder.AddContent(8, RenderPlainText(null, "color: var(--error-color); font-size: 18px; font-weight: bold;", _finalStepError));
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Shared frame for steps 1 to 3: a MudForm bound to _model with the given style, the step's
    /// inputs in scrollable card content, the actions and the login link.
    /// </summary>
    private RenderFragment RenderStepForm(string style, RenderFragment content, RenderFragment actions) => builder =>
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "Style", style);
        builder.AddComponentParameter(2, "Class", "register-container__form-content");
        builder.AddComponentParameter(3, "Model", _model);
        builder.AddComponentParameter(4, "ValidationDelay", 0);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(form =>
        {
            form.AddContent(0, RenderCardContent(content));
            form.OpenComponent<MudCardActions>(1);
            form.AddComponentParameter(2, "Class", "d-flex flex-column gap-4 mt-auto");
            form.AddComponentParameter(3, "ChildContent", actions);
            form.CloseComponent();
            form.AddContent(4, RenderLoginLink("ml-auto register-container__back-to-login-link", null));
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Wraps content in MudCardContent with the scrollable register class.
    /// </summary>
    private static RenderFragment RenderCardContent(RenderFragment content) => builder =>
    {
        builder.OpenComponent<MudCardContent>(0);
        builder.AddComponentParameter(1, "Class", "d-flex flex-column register-container__scrollable");
        builder.AddComponentParameter(2, "ChildContent", content);
        builder.CloseComponent();
    };

    /// <summary>
    /// Localized title in bold, inserted as raw markup so the translation may contain HTML.
    /// </summary>
    private RenderFragment RenderTitle(string textKey) => builder =>
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h1);
        builder.AddComponentParameter(2, "Class", "register-container__title");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(0, "b");
            title.AddContent(1, new MarkupString(Localize(textKey)));
            title.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Text overload: wraps the string in a fragment and delegates to the fragment overload.
    /// </summary>
    private static RenderFragment RenderPlainText(string? cssClass, string? style, string? text) =>
        RenderPlainText(cssClass, style, content => content.AddContent(0, text));

    /// <summary>
    /// Class and Style are passed only when non-null, so the component keeps its own defaults
    /// otherwise.
    /// </summary>
    private static RenderFragment RenderPlainText(string? cssClass, string? style, RenderFragment content) => builder =>
    {
        builder.OpenComponent<CytavanPlainText>(0);
        if (cssClass != null) builder.AddComponentParameter(1, "Class", cssClass);
        if (style != null) builder.AddComponentParameter(2, "Style", style);
        builder.AddComponentParameter(3, "ChildContent", content);
        builder.CloseComponent();
    };

    /// <summary>
    /// Renders the "already have an account" text with a link to /login.
    /// </summary>
    private RenderFragment RenderLoginLink(string cssClass, string? style) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        if (style != null) builder.AddAttribute(2, "style", style);
        builder.AddContent(3, RenderPlainText(null, null, Localize("client_already_have_an_account_text")));
        builder.OpenComponent<MudLink>(4);
        builder.AddComponentParameter(5, "Typo", Typo.inherit);
        builder.AddComponentParameter(6, "Href", "/login");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(link => link.AddContent(0, Localize("client_already_have_an_account_login_link_text"))));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// A back button wired to PreviosStep and a primary button that runs onNext. Only the primary
    /// button is ever disabled.
    /// </summary>
    private RenderFragment RenderButtonRow(string backTextKey, string nextTextKey, bool nextDisabled, Func<Task> onNext) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-row mud-width-full");

        builder.OpenComponent<CytavanButton>(2);
        builder.AddComponentParameter(3, "Text", Localize(backTextKey));
        builder.AddComponentParameter(4, "TextColor", "var(--Primary-Main-White)");
        builder.AddComponentParameter(5, "Class", "register-container__form-content__previos-step-button");
        builder.AddComponentParameter(6, "Color", MudBlazor.Color.Default);
        builder.AddComponentParameter(7, "DivStyle", "width:116px");
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviosStep));
        builder.CloseComponent();

        builder.AddContent(9, RenderPrimaryButton(nextTextKey, nextDisabled, onNext, "ml-auto", "width:266px"));
        builder.CloseElement();
    };

    /// <summary>
    /// While processing, every primary button shows the loading label whatever textKey is passed.
    /// </summary>
    private RenderFragment RenderPrimaryButton(string textKey, bool disabled, Func<Task> onClick, string? divClass, string divStyle) => builder =>
    {
        builder.OpenComponent<CytavanButton>(0);
        builder.AddComponentParameter(1, "Text", _isProcessing ? Localize("loading_button_loading") : Localize(textKey));
        builder.AddComponentParameter(2, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(3, "Width", "100%");
        builder.AddComponentParameter(4, "Disabled", disabled);
        builder.AddComponentParameter(5, "Color", MudBlazor.Color.Primary);
        if (divClass != null) builder.AddComponentParameter(6, "DivClass", divClass);
        builder.AddComponentParameter(7, "DivStyle", divStyle);
        builder.AddComponentParameter(8, "Variant", Variant.Filled);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.CloseComponent();
    };

    /// <summary>
    /// The indexer returns a LocalizedString, and the implicit conversion to string yields its
    /// value.
    /// </summary>
    private string Localize(string key) => _localizer[key];
}
