/*
 * Runs the sign-in page: it loads game and cheat counts for the promotional left pane, then on
 * first render reads the local hardware profile id and decides from the query string whether to
 * open the account-link overlay, show the error overlay or sign in at once with an external token.
 * Every login path goes through OnLoginBtnClick, which uses _model as its single source of
 * credentials; the main form, the Enter key handler and the link overlay all fill that same model.
 * On success it downloads and loads the user profile, optionally crawls games, broadcasts the
 * searchable game list, sets analytics dimensions and leaves for the home page. On failure it
 * clears the password and picks a localized message, which the form and the overlay show. The
 * markup is built by hand in BuildRenderTree and its helpers.
 */
using System.Globalization;
using System.Text.Json;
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
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.LoginPages
{
    [Route("/login")]
    [Layout(typeof(LoginLayout))]
    public partial class Login : ComponentBase
    {
        //#############
        //# INJECTS   #
        //#############
        #region INJECT

        [Inject] private NavigationManager _navManager { get; init; }
        /// <summary>
        /// Does the actual password and token logins; after a success its static CurrentUser
        /// supplies the profile download link and account type used below.
        /// </summary>
        [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }
        [Inject] private IStringLocalizer _localizer { get; init; }
        [Inject] private UserProfileStorageService _userProfileStorageService { get; init; }
        [Inject] private GameCrawler _gameCrawler { get; init; }
        [Inject] private IGameClientService _gameClientService { get; set; }
        [Inject] private IGameRequestClientService _gameRequestClientService { get; set; }
        /// <summary>
        /// Loaded on first render only, to read the hardware profile id that is sent with every
        /// login request.
        /// </summary>
        [Inject] private SyncDataService _dataService { get; init; }
        [Inject] private SimpleStorageService<LocalAppSettings> _localAppSettingsService { get; init; }
        [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; init; }
        [Inject] private IJSRuntime _jsRuntime { get; init; }
        [Inject] private IImageClientService _imageClientService { get; init; }

        #endregion

        //##################
        //# QUERY PARAMS   #
        //##################
        #region QUERY_PARAMS

        [SupplyParameterFromQuery(Name = "error")]
        public string Error { get; set; }

        /// <summary>
        /// JSON matching ExternalLoginData (email, scheme, external id); when present it takes
        /// priority over the error and token parameters on first render.
        /// </summary>
        [SupplyParameterFromQuery(Name = "extd")]
        public string ExternalData { get; set; }

        /// <summary>
        /// When set, the first render signs in with this token instead of a password, and the
        /// social login buttons are disabled.
        /// </summary>
        [SupplyParameterFromQuery(Name = "externalToken")]
        public string ExternalToken { get; set; }

        /// <summary>
        /// Nullable so that only an explicit true triggers the sign-up tracking event; false and
        /// missing both skip it.
        /// </summary>
        [SupplyParameterFromQuery(Name = "isNewRegistration")]
        public bool? IsNewRegistration { get; set; }

        #endregion

        //#################
        //# LOCAL VALUES  #
        //#################
        #region VALUES

        private const string CssScope = "b-g78s9rus8a";

        /// <summary>
        /// Bound to the checkbox and passed as the last argument of the password login; the token
        /// login ignores it.
        /// </summary>
        private bool _rememberMe { get; set; }

        /// <summary>
        /// Kept as text rather than a number because a zero count is replaced by a localized
        /// fallback phrase.
        /// </summary>
        private string _freeCheatCount = string.Empty;

        private double _gameCount;
        private bool _isProcessing;
        private string _errorMessage;
        /// <summary>
        /// Blocks submitting while a request runs or while either field is empty, e.g. name "a"
        /// with an empty password stays disabled; the Enter key handler checks the same rule.
        /// </summary>
        private bool _disableSubmitBtn => _isProcessing || string.IsNullOrEmpty(_model.LoginName) ||
                                          string.IsNullOrEmpty(_model.Password);
        /// <summary>
        /// An error is shown only while a field is empty. Trace: a failed login sets _errorMessage
        /// and nulls the password, so the message appears; once the user types a new password both
        /// fields are filled and it hides again, although _errorMessage keeps its text.
        /// </summary>
        private bool _showErrors =>
            !string.IsNullOrEmpty(_errorMessage) && (string.IsNullOrEmpty(_model.LoginName) ||
                                                     string.IsNullOrEmpty(_model.Password));

        /// <summary>
        /// Null means no extra class is added to the inputs.
        /// </summary>
        private string _loginInvalidClass => _showErrors ? "login-invalid" : null;

        #endregion

        //###############
        //# COMPONENTS  #
        //###############
        #region COMPONENTS

        private CytavanOverlay _errorOverlay;
        /// <summary>
        /// Set by the render tree's reference capture, so it is null until the first render has
        /// finished; it is opened only from OnAfterRenderAsync for that reason.
        /// </summary>
        private CytavanOverlay _linkAccountOverlay;

        #endregion

        /// <summary>
        /// Shared by the main form and the link overlay; external data fills LoginName, Scheme and
        /// ExternalId, and the password field in either place writes the same Password.
        /// </summary>
        private UserLoginDto _model { get; set; } = new();
        private int _freeGamesCount;

        // This is called with OnInitializedAsync.
        // More information about lifecycle and life hooks can be found here:
        // https://blazor-university.com/component-lifecycle/
        protected override async Task OnInitializedAsync()
        {
            // The three count requests run one after another; the page renders once before they
            // finish, so the feature list first shows zeros and an empty cheat count, then renders
            // again with the loaded values.
            await base.OnInitializedAsync();

            // Only GamesCount is used from the combined result.
            _gameCount = (await _gameClientService.GetGamesAndCheatsCountAsync()).GamesCount;
            _freeGamesCount = await _gameClientService.GetFreeGamesCountAsnyc();

            double freeCheatCount = await _gameClientService.GetFreeCheatsCountAsync();
            // A count of zero uses the fallback text; otherwise the number is formatted with the
            // UI culture, e.g. 12 gives "12".
            _freeCheatCount = freeCheatCount != 0
                ? freeCheatCount.ToString(CultureInfo.CurrentUICulture)
                : _localizer["client_register_free_cheat_count_fallback"];
        }

        // This is called with OnAfterRenderAsync and when the first render has happened.
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Everything below needs the overlay references captured during rendering, which exist
            // only after the first render.
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                var localDb = await _dataService.LoadAsync();
                // Stored on the model before any login call, because both the token and password
                // logins send it.
                _model.HardwareProfileId = localDb.HardwareProfileId;

                // case false means ExternalData holds text; default therefore covers the empty
                // case, where Error is checked before ExternalToken so an error wins over a token.
                switch (string.IsNullOrWhiteSpace(ExternalData))
                {
                    case false:
                        var externalLoginData = JsonSerializer.Deserialize<ExternalLoginData>(ExternalData);
                        // A JSON literal null deserializes to null, which leaves the overlay
                        // closed and the model untouched.
                        if (externalLoginData != null)
                        {
                            _model.LoginName = externalLoginData.Email;
                            _model.Scheme = externalLoginData.Scheme;
                            _model.ExternalId = externalLoginData.ExternalId;

                            await _linkAccountOverlay.OpenAsync();
                            // Needed because lifecycle methods do not trigger a render by
                            // themselves after these awaits.
                            StateHasChanged();
                        }

                        break;
                    default:
                        if (!string.IsNullOrWhiteSpace(Error))
                        {
                            await _errorOverlay.OpenAsync();
                            StateHasChanged();
                        }
                        else if (!string.IsNullOrWhiteSpace(ExternalToken))
                        {
                            if (IsNewRegistration == true)
                            {
                                // Track Matomo signup (new registration confirmation)
                                await MatomoProviderJs.TrackEvent(
                                    _jsRuntime,
                                    MatomoEventConstants.EventCategoryMyAccount,
                                    MatomoEventConstants.EventActionSignUp,
                                    MatomoEventConstants.EventNameSignUp);
                                // Cleared so the sign-up event is not tracked a second time if
                                // this branch runs again in the same component instance.
                                IsNewRegistration = null;
                            }

                            await OnLoginBtnClick();
                            // This call comes from a lifecycle method, not an event callback, so
                            // the result of the login (error text, reset button) is only shown
                            // after an explicit render request.
                            StateHasChanged();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Serves the main button, the Enter key, the link overlay's sign-in button and the
        /// automatic token login; the presence of ExternalToken alone decides which login call is
        /// made.
        /// </summary>
        private async Task OnLoginBtnClick()
        {
            _isProcessing = true;
            // Renders the loading label and disabled buttons before the awaited login starts.
            StateHasChanged();
            LoginResults result;
            // A password login also sends Scheme and ExternalId, which are set only when the page
            // was opened with external data for account linking.
            if (!string.IsNullOrWhiteSpace(ExternalToken))
                result = await _authenticationStateProvider.LoginExternalAsync(_model.HardwareProfileId, ExternalToken);
            else
                result = await _authenticationStateProvider.LoginAsync(_model.HardwareProfileId, _model.LoginName, _model.Password,
                    _model.Scheme, _model.ExternalId, _rememberMe);

            switch (result)
            {
                case LoginResults.Success:
                    // CurrentUser is read through the null-conditional operator, so a null user
                    // passes a null link to the download.
                    await _userProfileStorageService.DownloadUserProfileAsync(CytavanClientAuthenticationStateProvider.CurrentUser
                        ?.UserProfileDownloadLink);

                    var currentUserProfile = await _userProfileStorageService.LoadAsync();
                    // The crawler runs before navigation, so with AutoSync on the user waits for
                    // it on this page.
                    if (currentUserProfile.AppSettings.AutoSync) await _gameCrawler.ExecuteAsync();

                    //Get games and send message
                    var games = await _gameClientService.GetGamesForSearchAsync(_localizer);
                    // Game requests are appended to the same list, so receivers get games and
                    // requests as one search list.
                    games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));
                    // Delivered to every recipient registered for GamesLoadedMessage on the
                    // default weak messenger.
                    WeakReferenceMessenger.Default.Send(new GamesLoadedMessage { GameList = games });
                    var localAppSettings = await _localAppSettingsService.LoadAsync();
                    await MatomoCustomizationDimensions.SetAsync(_jsRuntime, currentUserProfile, localAppSettings,
                        CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType);

                    // Forces a full load and replaces this entry in history, so going back does
                    // not return to the login page.
                    _navManager.NavigateTo("/home", true, true);
                    break;

                default:
                    // Cleared on every failure, which also makes _showErrors true and disables the
                    // submit button until a new password is typed.
                    _model.Password = null;
                    switch (result)
                    {
                        case LoginResults.TooManyRequests:
                            _errorMessage = _localizer["login_error_too_many_requests_lbl_text"];
                            break;
                        case LoginResults.EmailNotConfirmed:
                            _errorMessage = _localizer["login_error_email_not_confirmed_lbl_text"];
                            break;
                        case LoginResults.ExternalLoginFailure:
                            // Title-cases the stored scheme, e.g. "google" becomes "Google"; the
                            // shown message is the generic default error.
                            var textInfo = CultureInfo.CurrentCulture.TextInfo;
                            if (_model.Scheme != null)
                                _model.Scheme = textInfo.ToTitleCase(_model.Scheme);
                            _errorMessage = _localizer[ErrorConstants.DefaultError];
                            break;
                        default:
                            _errorMessage = _localizer["login_error_username_or_password_lbl_text"];
                            break;
                    }

                    // Reset only on failure; on success the forced navigation replaces the page.
                    _isProcessing = false;
                    break;
            }
        }

        private async Task OnLoginInputKeyPress(KeyboardEventArgs keyboardEventArgs)
        {
            // Code names the physical key, so both the main and the keypad Enter key submit; the
            // same disabled rule as the button applies.
            if (keyboardEventArgs.Code == "Enter" || keyboardEventArgs.Code == "NumpadEnter")
                if (!_disableSubmitBtn)
                    await OnLoginBtnClick();
        }

        /// <summary>
        /// Not awaited or asynchronous: it builds the server's external login route for the scheme
        /// and leaves the app with a forced load.
        /// </summary>
        private void ExternalLoginAsync(string scheme)
        {
            _isProcessing = true;
            // The leading slash makes the route replace any path of the base URI, keeping only its
            // scheme, host and port.
            var query = new Uri(new Uri(GlobalConfigs.BaseApiUri), $"/api/v1/user/login/external/{scheme}");
            _navManager.NavigateTo(query.ToString(), true);
        }

        private async Task CloseErrorOverlay()
        {
            await _errorOverlay.CloseAsync();
            // Removes only the error parameter and replaces the history entry; the component
            // instance stays, so firstRender is false and the overlay does not reopen.
            _navManager.NavigateTo(_navManager.GetUriWithQueryParameter("error", (string)null), false, true);
        }

        private void CloseExternalLinkConfirmationOverlay()
        {
            // Only the extd parameter is removed; the model fields copied from the external data
            // are left as they are.
            _navManager.NavigateTo(_navManager.GetUriWithQueryParameter("extd", (string)null), false, true);
        }

        /// <summary>
        /// Title-cases every word, not only the first letter, e.g. "google" gives "Google" and "my
        /// provider" gives "My Provider"; null or empty input gives an empty string.
        /// </summary>
        private static string CapitalizeFirstLetter(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text);
        }

        //###############
        //# RENDERING   #
        //###############
        #region RENDERING

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so Blazor can diff renders; a new element
            // needs its own unused number.
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["login_btn"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "login-container");
            // Added to each element so the scoped style rules that are keyed on this attribute
            // match.
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "login-container__row");
            builder.AddAttribute(8, CssScope);
            // The attribute inside this literal markup is written out by hand and has to match
            // CssScope.
            builder.AddMarkupContent(9, "<img src=\"images/logos/CYTAVAN_Logo_standard.svg\" class=\"login-container__logo\" b-g78s9rus8a>");

            // Left pane: feature overview and registration link
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "login-container__left-pane");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "login-container__content-wrapper");
            builder.AddAttribute(15, CssScope);

            builder.OpenComponent<CytavanPlainText>(16);
            builder.AddComponentParameter(17, "Typo", Typo.h1);
            builder.AddComponentParameter(18, "Class", "content-title");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(20, new MarkupString(_localizer["client_create_new_free_account_text"]))));
            builder.CloseComponent();

            builder.OpenComponent<MudList<string>>(22);
            builder.AddComponentParameter(23, "Class", "info-panel");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(listBuilder =>
            {
                // The localized text is formatted with the three counts and then split on '|', one
                // list item per segment, e.g. "A|B|C" gives three items.
                var features = _localizer["client_register_feature_list", _gameCount, _freeCheatCount, _freeGamesCount]
                    .ToString().Split('|');
                foreach (var feature in features)
                {
                    // Reusing the same sequence numbers inside the loop is allowed because they
                    // belong to one call site.
                    listBuilder.OpenElement(25, "div");
                    listBuilder.AddAttribute(26, "class", "info-panel__feature-item");
                    listBuilder.AddAttribute(27, CssScope);
                    listBuilder.AddMarkupContent(28, "<div class=\"info-panel__icon\" b-g78s9rus8a></div>");
                    listBuilder.OpenComponent<CytavanPlainText>(29);
                    listBuilder.AddComponentParameter(30, "Typo", Typo.subtitle1);
                    listBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(featureBuilder =>
                        featureBuilder.AddContent(32, feature)));
                    listBuilder.CloseComponent();
                    listBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanButton>(34);
            builder.AddComponentParameter(35, "Text", (string)_localizer["login_register_link_text"]);
            builder.AddComponentParameter(36, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(37, "Color", Color.Primary);
            builder.AddComponentParameter(38, "Variant", Variant.Filled);
            builder.AddComponentParameter(39, "Href", "/register");
            builder.AddComponentParameter(40, "Width", "100%");
            builder.AddComponentParameter(41, "DivClass", "login-container__register-btn-wrapper");
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            // Right pane: login form
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "login-container__right-pane");
            builder.AddAttribute(45, CssScope);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "login-container__content-wrapper");
            builder.AddAttribute(48, CssScope);

            builder.OpenComponent<CytavanPlainText>(49);
            builder.AddComponentParameter(50, "Typo", Typo.h1);
            builder.AddComponentParameter(51, "Class", "content-title");
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenElement(53, "b");
                titleBuilder.AddAttribute(54, CssScope);
                titleBuilder.AddContent(55, new MarkupString(_localizer["login_to_your_account_client_text"]));
                titleBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudForm>(57);
            builder.AddComponentParameter(58, "Class", "mt-9");
            // Attached to the whole form, so Enter in any field, including the checkbox, reaches
            // OnLoginInputKeyPress.
            builder.AddComponentParameter(59, "onkeydown",
                EventCallback.Factory.Create<KeyboardEventArgs>(this, OnLoginInputKeyPress));
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudCardContent>(61);
                // The form body is split into method groups so each part can be read on its own;
                // their numbers continue the range used here.
                formBuilder.AddAttribute(62, "ChildContent", (RenderFragment)RenderLoginFormContent);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudCardActions>(104);
                formBuilder.AddComponentParameter(105, "Class", "d-flex flex-column");
                formBuilder.AddAttribute(106, "ChildContent", (RenderFragment)RenderLoginFormActions);
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Link account overlay
            builder.OpenComponent<CytavanOverlay>(131);
            builder.AddComponentParameter(132, "EnableCloseButton", true);
            builder.AddComponentParameter(133, "Class", "default-overlay link-account-overlay");
            builder.AddComponentParameter(134, "OnOverlayClose",
                EventCallback.Factory.Create(this, CloseExternalLinkConfirmationOverlay));
            builder.AddAttribute(135, "Body", (RenderFragment)RenderLinkAccountOverlayBody);
            // Populates the field used by OnAfterRenderAsync to open this overlay after the first
            // render.
            builder.AddComponentReferenceCapture(206, value => _linkAccountOverlay = (CytavanOverlay)value);
            builder.CloseComponent();

            // Error overlay
            builder.OpenComponent<CytavanOverlay>(208);
            // Without a close button the OK button is the only way out, and it also clears the
            // error query parameter.
            builder.AddComponentParameter(209, "EnableCloseButton", false);
            builder.AddComponentParameter(210, "Class", "default-overlay");
            builder.AddAttribute(211, "Body", (RenderFragment)RenderErrorOverlayBody);
            builder.AddComponentReferenceCapture(235, value => _errorOverlay = (CytavanOverlay)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderLoginFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanInput<string>>(63);
            builder.AddComponentParameter(64, "InputLabel", (string)_localizer["login_input_username_lbl_text"]);
            builder.AddComponentParameter(65, "Placeholder", (string)_localizer["login_input_username_lbl_text"]);
            builder.AddComponentParameter(66, "Immediate", true);
            builder.AddComponentParameter(67, "Class", _loginInvalidClass);
            builder.AddComponentParameter(68, "Value", _model.LoginName);
            builder.AddComponentParameter(69, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _model.LoginName = value));
            builder.CloseComponent();

            builder.OpenComponent<CytavanInput<string>>(71);
            builder.AddComponentParameter(72, "CytavanInputType", (InputType?)InputType.Password);
            builder.AddComponentParameter(73, "InputLabel", (string)_localizer["login_input_password_lbl_text"]);
            builder.AddComponentParameter(74, "Placeholder", (string)_localizer["login_input_password_lbl_text"]);
            builder.AddComponentParameter(75, "Class", _loginInvalidClass);
            builder.AddComponentParameter(76, "Value", _model.Password);
            builder.AddComponentParameter(77, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _model.Password = value));
            builder.CloseComponent();

            // Shown only under the _showErrors rule, unlike the link overlay, which shows any
            // non-empty message.
            if (_showErrors)
            {
                builder.OpenComponent<CytavanPlainText>(78);
                builder.AddComponentParameter(79, "Class", "login-container__error-summary");
                builder.AddAttribute(80, "ChildContent", (RenderFragment)(errorBuilder =>
                {
                    errorBuilder.OpenElement(81, "b");
                    errorBuilder.AddAttribute(82, CssScope);
                    errorBuilder.AddContent(83, _errorMessage);
                    errorBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "d-flex flex-row justify-space-between mt-1");
            builder.AddAttribute(86, CssScope);

            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "d-flex flex-row align-center mt-6 cytavan-checkbox");
            builder.AddAttribute(89, CssScope);
            builder.OpenComponent<MudCheckBox<bool>>(90);
            builder.AddComponentParameter(91, "Class", "remember-checkbox");
            builder.AddComponentParameter(92, "Label", (string)_localizer["login_save_password_lbl_text"]);
            builder.AddComponentParameter(93, "Size", Size.Small);
            builder.AddComponentParameter(94, "Value", _rememberMe);
            builder.AddComponentParameter(95, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => _rememberMe = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudLink>(97);
            builder.AddComponentParameter(98, "Href", "/forgot-password");
            builder.AddComponentParameter(99, "Class", "d-flex flex-row align-end login-container__forgot-password-link");
            builder.AddComponentParameter(100, "Typo", Typo.subtitle2);
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(linkBuilder =>
                linkBuilder.AddContent(102, (string)_localizer["login_forgot_password_link_text"])));
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderLoginFormActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanButton>(107);
            builder.AddComponentParameter(108, "Text",
                (string)(_isProcessing ? _localizer["loading_button_loading"] : _localizer["login_btn"]));
            builder.AddComponentParameter(109, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(110, "Width", "100%");
            builder.AddComponentParameter(111, "Class", "mt-7");
            // _disableSubmitBtn already includes _isProcessing, so the button is disabled whenever
            // either rule holds.
            builder.AddComponentParameter(112, "Disabled", _disableSubmitBtn || _isProcessing);
            builder.AddComponentParameter(113, "Color", Color.Primary);
            builder.AddComponentParameter(114, "Variant", Variant.Filled);
            builder.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLoginBtnClick));
            builder.AddComponentParameter(116, "DivStyle", "width:100%;");
            builder.CloseComponent();

            builder.OpenComponent<MudDivider>(118);
            builder.AddComponentParameter(119, "Class", "mt-4");
            builder.CloseComponent();

            // One outlined button per valid provider; the icon file name is the provider scheme.
            foreach (var provider in OAuthConstants.Providers.ValidProviders)
            {
                builder.OpenComponent<CytavanButton>(120);
                builder.AddComponentParameter(121, "Class", "mt-4 login-container__form__social-login-button");
                // Disabled during an automatic token login and while any login is running.
                builder.AddComponentParameter(122, "Disabled", !string.IsNullOrEmpty(ExternalToken) || _isProcessing);
                builder.AddComponentParameter(123, "DivStyle", "width: 100%;");
                builder.AddComponentParameter(124, "ImageAltText",
                    (string)_localizer["link_account_overlay_icon_alt_text", provider.DisplayName]);
                builder.AddComponentParameter(125, "CytavanIcon", "/images/icons/login/" + provider.Scheme + ".webp");
                builder.AddComponentParameter(126, "Text",
                    (string)_localizer["login_button_socials_text", provider.DisplayName]);
                builder.AddComponentParameter(127, "Variant", Variant.Outlined);
                builder.AddComponentParameter(128, "Width", "100%");
                builder.AddComponentParameter(129, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ExternalLoginAsync(provider.Scheme)));
                builder.CloseComponent();
            }
        }

        private void RenderErrorOverlayBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(212, "div");
            builder.AddAttribute(213, "class", "d-flex align-center justify-center");
            builder.AddAttribute(214, CssScope);
            builder.OpenComponent<CytavanPlainText>(215);
            builder.AddComponentParameter(216, "Typo", Typo.h4);
            builder.AddAttribute(217, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(218, "b");
                headerBuilder.AddAttribute(219, CssScope);
                headerBuilder.AddContent(220, (string)_localizer[ErrorConstants.DefaultErrorHeader]);
                headerBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(222, "div");
            builder.AddAttribute(223, "class", "d-flex justify-center mt-10");
            builder.AddAttribute(224, CssScope);
            builder.AddContent(225, new MarkupString(_localizer[ErrorConstants.DefaultError]));
            builder.CloseElement();

            builder.OpenComponent<CytavanButton>(227);
            builder.AddComponentParameter(228, "Text", (string)_localizer["general_ok_button_text"]);
            builder.AddComponentParameter(229, "TextColor", "#0B1632");
            builder.AddComponentParameter(230, "Variant", Variant.Filled);
            builder.AddComponentParameter(231, "Color", Color.Primary);
            builder.AddComponentParameter(232, "Class", "mt-6 mobile-full-width-btn");
            builder.AddComponentParameter(233, "DivClass", "mobile-full-width-btn");
            builder.AddComponentParameter(234, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseErrorOverlay));
            builder.CloseComponent();
        }

        private void RenderLinkAccountOverlayBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "d-flex flex-column gap-4");
            builder.AddAttribute(138, CssScope);

            builder.OpenComponent<CytavanPlainText>(139);
            builder.AddComponentParameter(140, "Typo", Typo.h3);
            builder.AddAttribute(141, "ChildContent", (RenderFragment)RenderLinkAccountOverlayTitle);
            builder.CloseComponent();

            // The provider's name, e.g. "Google", is put into the explanation.
            builder.OpenComponent<CytavanPlainText>(145);
            builder.AddAttribute(146, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(147, new MarkupString(_localizer["link_account_overlay_text", CapitalizeFirstLetter(_model.Scheme)]))));
            builder.CloseComponent();

            builder.OpenComponent<CytavanInput<string>>(149);
            builder.AddComponentParameter(150, "InputLabel", (string)_localizer["login_input_username_lbl_text"]);
            builder.AddComponentParameter(151, "Value", _model.LoginName);
            // Read-only display of the email taken from the external data; it is still sent as
            // LoginName.
            builder.AddComponentParameter(152, "Disabled", true);
            builder.CloseComponent();

            builder.OpenComponent<CytavanInput<string>>(156);
            builder.AddComponentParameter(157, "CytavanInputType", (InputType?)InputType.Password);
            builder.AddComponentParameter(158, "InputLabel", (string)_localizer["login_input_password_lbl_text"]);
            builder.AddComponentParameter(159, "Immediate", true);
            builder.AddComponentParameter(160, "Value", _model.Password);
            builder.AddComponentParameter(161, "ValueChanged", EventCallback.Factory.Create<string>(this, OnLinkAccountPasswordChanged));
            builder.CloseComponent();

            // Any failure message is shown here, even though the login name is filled and the
            // password may have been retyped.
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                builder.OpenComponent<CytavanPlainText>(164);
                builder.AddComponentParameter(165, "Class", "login-container__error-summary");
                builder.AddAttribute(166, "ChildContent", (RenderFragment)RenderLinkAccountOverlayError);
                builder.CloseComponent();
            }

            builder.OpenComponent<MudLink>(170);
            builder.AddComponentParameter(171, "Href", "/forgot-password");
            builder.AddComponentParameter(172, "Typo", Typo.subtitle2);
            builder.AddAttribute(173, "ChildContent", (RenderFragment)RenderLinkAccountOverlayForgotPasswordText);
            builder.CloseComponent();

            RenderLinkAccountOverlaySignInButton(builder);

            builder.OpenComponent<CytavanPlainText>(202);
            builder.AddComponentParameter(203, "Typo", Typo.caption);
            builder.AddAttribute(204, "ChildContent", (RenderFragment)RenderLinkAccountOverlayLegalText);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderLinkAccountOverlayTitle(RenderTreeBuilder builder)
        {
            builder.OpenElement(142, "b");
            builder.AddAttribute(143, CssScope);
            builder.AddContent(144, (string)_localizer["link_account_overlay_title"]);
            builder.CloseElement();
        }

        private void OnLinkAccountPasswordChanged(string value)
        {
            _model.Password = value;
        }

        private void RenderLinkAccountOverlayError(RenderTreeBuilder builder)
        {
            builder.OpenElement(167, "b");
            builder.AddAttribute(168, CssScope);
            builder.AddContent(169, _errorMessage);
            builder.CloseElement();
        }

        private void RenderLinkAccountOverlayForgotPasswordText(RenderTreeBuilder builder)
        {
            builder.AddContent(175, (string)_localizer["login_forgot_password_txt"]);
        }

        private void RenderLinkAccountOverlaySignInButton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanButton>(193);
            builder.AddComponentParameter(194, "Text", (string)_localizer["general_sign_in_btn"]);
            builder.AddComponentParameter(195, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(196, "Width", "100%");
            // Only the password is checked, because the login name was already filled from the
            // external data.
            builder.AddComponentParameter(197, "Disabled", string.IsNullOrEmpty(_model.Password));
            builder.AddComponentParameter(198, "Color", Color.Primary);
            builder.AddComponentParameter(199, "Variant", Variant.Filled);
            // Uses the same handler as the main form, so Scheme and ExternalId on the model go
            // with the password login.
            builder.AddComponentParameter(200, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLoginBtnClick));
            builder.AddComponentParameter(201, "DivClass", "overlay-action-btn");
            builder.CloseComponent();
        }

        private void RenderLinkAccountOverlayLegalText(RenderTreeBuilder builder)
        {
            // The two-letter code, e.g. "de" for a German culture, is put into the paths of the
            // privacy and terms links passed as format arguments to the localized markup.
            var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            builder.AddContent(205, new MarkupString(_localizer["link_account_overlay_legal_text",
                "https://www.vendor.example/" + language + "/privacy",
                "https://www.vendor.example/" + language + "/gtc"]));
        }

        #endregion
    }
}
