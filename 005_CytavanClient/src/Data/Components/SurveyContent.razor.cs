/*
 * Shows a SurveyJS survey inside a Blazor component and drives a status value that the parent
 * binds to through SurveyStatusChanged. After the first render it looks up the survey by SurveyId
 * in the synced data and sets Loading. It then starts the survey script through SurveyJsInterop
 * with a .NET object reference and moves to Ready or Error. When the user finishes, the script
 * calls OnSurveyCompleted, which posts the answers to the API, records the survey as completed in
 * the user profile, hands the returned voucher to the parent and sets Finished, Submitted or
 * Error. Matomo events are tracked at display and completion, and DisposeAsync releases the
 * interop, the HTTP client and the object reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Models;
using Cytavan.Client.Data.SurveyJs;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models;
using Cytavan.Models.Constants;
using SurveyConstants = Cytavan.Models.Constants.SurveyConstants;
using Cytavan.Models.Vouchers;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cytavan.Client.Data.Components
{
    public class SurveyContent : ComponentBase, IAsyncDisposable
    {
        private const string CssScope = "b-c9389bkh0w";

        /// <summary>
        /// Strings come from the SurveyOverlay resource set, so every key used in the render code
        /// must exist there.
        /// </summary>
        [Inject] private IStringLocalizer<SurveyOverlay> _localizer { get; init; } = null!;
        [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
        [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = null!;
        [Inject] private UserProfileStorageService _profileService { get; init; } = null!;
        [Inject] private SyncDataService _dataService { get; init; } = null!;

        /// <summary>
        /// Matched against the synced surveys on first render; the loaded survey's id is what gets
        /// submitted.
        /// </summary>
        [Parameter] public long SurveyId { get; set; }

        /// <summary>
        /// Two-way bindable pair: the component writes this itself in UpdateStatus and echoes it
        /// through SurveyStatusChanged.
        /// </summary>
        [Parameter] public SurveyStatus SurveyStatus { get; set; }
        [Parameter] public EventCallback<SurveyStatus> SurveyStatusChanged { get; set; }

        /// <summary>
        /// Replaced by the API result after a successful submission and then echoed through
        /// VoucherChanged.
        /// </summary>
        [Parameter] public VoucherDto Voucher { get; set; } = new();
        [Parameter] public EventCallback<VoucherDto> VoucherChanged { get; set; }

        /// <summary>
        /// The same id names the rendered div and is passed to InitializeSurvey, which is how the
        /// script finds its mount point, so both uses must stay in sync.
        /// </summary>
        private readonly string _surveyElementId = "surveyElement";

        /// <summary>
        /// Setup runs only on the first render, because the survey div and its element reference
        /// exist only after rendering. Missing data, or a survey without content or name, ends at
        /// NotFound and no script is started.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                var storage = await _dataService.LoadAsync(true);
                var survey = storage.Data?.Surveys?.FirstOrDefault(s => s.Id == SurveyId);
                if (survey?.Content == null || survey.Name == null)
                {
                    await UpdateStatus(SurveyStatus.NotFound);
                    return;
                }

                // Only a survey with both name and content reaches this point, which the later
                // _survey!.Content access relies on.
                _survey = new SurveyDetail(SurveyId, survey.Name, survey.Content);

                await UpdateStatus(SurveyStatus.Loading);

                await InitializeSurveyJs();
            }
        }

        /// <summary>
        /// Sets the parameter first so the callback carries the new value, then queues a re-render
        /// through InvokeAsync. This keeps StateHasChanged on the renderer's context even when the
        /// call arrives from JavaScript through OnSurveyCompleted.
        /// </summary>
        private async Task UpdateStatus(SurveyStatus surveyStatus)
        {
            SurveyStatus = surveyStatus;
            await SurveyStatusChanged.InvokeAsync(SurveyStatus);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Any failure from the wait or from the interop setup moves the status to Error instead of
        /// leaving it at Loading.
        /// </summary>
        private async Task InitializeSurveyJs()
        {
            try
            {
                // Wait to let it initialize
                var totalTimeToWait = 3000; // 3 seconds
                var delayTime = 1000; // 1 second
                // The delay doubles each pass: it sleeps 1000 ms, then 2000 ms, and stops once
                // delayTime reaches 4000, so at most 3000 ms pass. The loop is skipped entirely
                // when the element reference was already captured during rendering.
                while (!_surveyElement.HasValue && delayTime < totalTimeToWait)
                {
                    await Task.Delay(delayTime);
                    delayTime += delayTime;
                }

                await InitInteropAsync();

                await UpdateStatus(SurveyStatus.Ready);
            }
            catch (Exception)
            {
                await UpdateStatus(SurveyStatus.Error);
            }
        }

        private async Task InitInteropAsync()
        {
            // The interop and the object reference are created here and released in DisposeAsync.
            _surveyJsInterop = new SurveyJsInterop(_jsRuntime);
            _dotNetObjectReference = DotNetObjectReference.Create(this); // Make sure what you pass in here correlates to JSInvokable (and vice versa)

            // Passes the UI culture's two-letter language, for example de for German, so the
            // survey follows the app language. The object reference lets the script call
            // OnSurveyCompleted.
            await _surveyJsInterop.InitializeSurvey(_surveyElementId, _survey!.Content, System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, _dotNetObjectReference);

            // Tracked only after the survey script was initialized without an exception.
            await TrackEvent(MatomoEventConstants.EventActionSurveyDisplayed);
        }

        /// <summary>
        /// Set only when a survey is submitted and null until then, which DisposeAsync handles with
        /// null checks.
        /// </summary>
        private HttpClient? _httpClient;
        private CytavanApiSurveyClient? _apiSurveyClient;
        private SurveyJsInterop? _surveyJsInterop;
        private DotNetObjectReference<SurveyContent>? _dotNetObjectReference;

        /// <summary>
        /// Captured by the builder during rendering; InitializeSurveyJs polls it before starting
        /// the script.
        /// </summary>
        private ElementReference? _surveyElement;

        private SurveyDetail? _survey;

        /// <summary>
        /// Called from JavaScript with the survey answers as a string, and returns at once when no
        /// survey was loaded. A 200 response leads to Finished for the NPS and skin surveys and to
        /// Submitted for all others. Any other status code or an exception gives Error, and the
        /// voucher is only replaced on success.
        /// </summary>
        [JSInvokable]
        public async Task OnSurveyCompleted(string surveyData)
        {
            if (_survey == null)
            {
                return;
            }

            await UpdateStatus(SurveyStatus.Submitting);

            // A new API client is built for each submission from the pooled HTTP client and the
            // authentication provider.
            _httpClient = ClientHelpers.GetPooledHttpClient();
            _apiSurveyClient = new CytavanApiSurveyClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);

            // This tracking call sits before the try block, so an exception from it is not turned
            // into the Error status.
            await TrackEvent(MatomoEventConstants.EventActionSurveyCompleted);

            try
            {
                var result = await _apiSurveyClient.SubmitAsync(_survey.Id, surveyData);

                if (result.StatusCode == 200)
                {
                    var surveyResponseResult = result.Result;

                    // The profile is updated before the status changes and before the voucher is
                    // passed on.
                    await AddCompletedSurveyToUserProfile();

                    if (_survey.Id == SurveyConstants.NPSSurveyId || _survey.Id == SurveyConstants.SkinSurveyId)
                    {
                        await UpdateStatus(SurveyStatus.Finished);
                    }
                    else
                    {
                        await UpdateStatus(SurveyStatus.Submitted);
                    }

                    // The voucher is assigned after the status update, so the parent receives the
                    // status change first and the voucher second.
                    Voucher = surveyResponseResult;
                    await VoucherChanged.InvokeAsync(Voucher);
                }
                else
                {
                    await UpdateStatus(SurveyStatus.Error);
                }
            }
            catch (Exception)
            {
                await UpdateStatus(SurveyStatus.Error);
            }
        }

        /// <summary>
        /// Loads the profile, appends the survey id to CompletedSurveys and saves it back; nothing
        /// happens without a loaded survey.
        /// </summary>
        private async Task AddCompletedSurveyToUserProfile()
        {
            if (_survey == null)
            {
                return;
            }

            var userProfile = await _profileService.LoadAsync(true);
            userProfile.CompletedSurveys.Add(_survey.Id);
            await _profileService.SaveAsync(userProfile);
        }

        /// <summary>
        /// The label joins the survey name and the profile's overlay-shown counter, so a survey
        /// named Feedback shown 3 times gives "Feedback #3". The action string is whatever the
        /// caller passes, here the displayed or completed action.
        /// </summary>
        private async Task TrackEvent(string eventActionSurveyStarted)
        {
            if (_survey == null)
            {
                return;
            }

            var userProfile = await _profileService.LoadAsync(true);
            await MatomoProviderJs.TrackEvent(_jsRuntime, Constants.MatomoEventConstants.EventCategorySurveys, eventActionSurveyStarted,
                $"{_survey.Name} #{userProfile.TimesSurveyOverlayShown}");
        }

        /// <summary>
        /// Public for the parent to call; it sets the profile's DontShowSurveyOverlay flag and
        /// saves it without changing the status.
        /// </summary>
        public async Task DoNotShowClicked()
        {
            var userProfile = await _profileService.LoadAsync(true);
            userProfile.DontShowSurveyOverlay = true;
            await _profileService.SaveAsync(userProfile);
        }

        /// <summary>
        /// Each resource is released only if it was created, so disposing before initialization or
        /// submission skips it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_surveyJsInterop != null)
            {
                await _surveyJsInterop.DisposeAsync();
            }

            _httpClient?.Dispose();
            _dotNetObjectReference?.Dispose();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The survey div is rendered in every status so the script's mount point persists, and it
        /// is hidden by the cytavan-hidden class unless the status is Ready. Only Loading,
        /// Submitting, Error and Finished add a panel; any other status shows nothing beyond that
        /// div.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", _surveyElementId);
            builder.AddAttribute(2, "data-permanent");
            builder.AddAttribute(3, "class", SurveyStatus == SurveyStatus.Ready ? string.Empty : "cytavan-hidden");
            builder.AddAttribute(4, CssScope);
            // Captures the reference that InitializeSurveyJs waits for.
            builder.AddElementReferenceCapture(5, element => _surveyElement = element);
            builder.CloseElement();

            if (SurveyStatus == SurveyStatus.Loading || SurveyStatus == SurveyStatus.Submitting)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "survey-content-loading");
                builder.AddAttribute(8, CssScope);

                // Submitting and Loading share the panel and animation and differ only in the
                // heading text.
                if (SurveyStatus == SurveyStatus.Submitting)
                {
                    builder.OpenComponent<CytavanPlainText>(9);
                    builder.AddComponentParameter(10, "Typo", Typo.h3);
                    builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(content =>
                        content.AddContent(12, (string)_localizer["survey_overlay_submitting"])));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<CytavanPlainText>(13);
                    builder.AddComponentParameter(14, "Typo", Typo.h3);
                    builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
                        content.AddContent(16, (string)_localizer["loading_button_loading"])));
                    builder.CloseComponent();
                }

                // This is raw markup, so the scope attribute is interpolated by hand into both the
                // wrapper and the player tag.
                builder.AddMarkupContent(17, $"<div class=\"survey-loading-animation\" {CssScope}><dotlottie-player src=\"/animations/general-loading-animation.json?v=1\" background=\"Transparent\" speed=\"1\" style=\"max-width: 50px;\" direction=\"1\" mode=\"normal\" loop autoplay {CssScope}></dotlottie-player></div>");
                builder.CloseElement();
            }
            else if (SurveyStatus == SurveyStatus.Error)
            {
                // Shows the shared default error header and message keys.
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "survey-content-error");
                builder.AddAttribute(20, CssScope);

                builder.OpenComponent<CytavanPlainText>(21);
                builder.AddComponentParameter(22, "Typo", Typo.h3);
                builder.AddComponentParameter(23, "Class", "title");
                builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(25, (string)_localizer[ErrorConstants.DefaultErrorHeader])));
                builder.CloseComponent();

                builder.OpenComponent<CytavanPlainText>(27);
                builder.AddComponentParameter(28, "Typo", Typo.inherit);
                builder.AddComponentParameter(29, "Class", "message");
                builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(31, (string)_localizer[ErrorConstants.DefaultError])));
                builder.CloseComponent();

                builder.CloseElement();
            }
            else if (SurveyStatus == SurveyStatus.Finished)
            {
                // Finished shows the thank-you panel here, while Submitted renders no panel.
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "survey-content-success");
                builder.AddAttribute(34, CssScope);

                builder.OpenComponent<CytavanPlainText>(35);
                builder.AddComponentParameter(36, "Typo", Typo.h3);
                builder.AddComponentParameter(37, "Class", "title");
                builder.AddComponentParameter(38, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(39, (string)_localizer["survey_overlay_submitted"])));
                builder.CloseComponent();

                builder.OpenComponent<CytavanPlainText>(41);
                builder.AddComponentParameter(42, "Typo", Typo.inherit);
                builder.AddComponentParameter(43, "Class", "message");
                builder.AddComponentParameter(44, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(45, (string)_localizer["survey_overlay_thank_you_text"])));
                builder.CloseComponent();

                builder.CloseElement();
            }
        }
    }
}
