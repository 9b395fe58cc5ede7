/*
 * Lets a signed-in user redeem a voucher code from a settings tab, and renders the tab along with
 * its overlays. A code can come from the Voucher parameter, which is redeemed automatically after
 * render, or from the input field and Redeem button. Both paths run RedeemVoucherAsync. It
 * validates the model, shows a loading overlay and calls the account service. It then opens either
 * the success overlay or the error overlay. The overlays are found through component references
 * captured during rendering, so redemption has to wait until the component has rendered at least
 * once.
 */
using System.Linq.Expressions;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Enums;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Skins;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Data.Components.Settings.Profile;

public class VoucherRedemptionTab : SettingsTabComponent
{
    #region Variables

    /// <summary>
    /// Written by the MudForm's IsValidChanged callback whenever the form reports a change in
    /// validity, then passed back to the form as IsValid.
    /// </summary>
    private bool _isModelValid;
    
    /// <summary>
    /// Starts as an empty result so the success overlay has parameter values to render before any
    /// redemption. Each redemption call replaces it.
    /// </summary>
    private VoucherRedemptionResultDto _result = new VoucherRedemptionResultDto();
    /// <summary>
    /// Null or empty means the last call succeeded. Otherwise it holds the localized text shown in
    /// the invalid-voucher overlay.
    /// </summary>
    private string _errorMessage;
    
    /// <summary>
    /// These three overlay fields are set only by the reference captures at the end of
    /// BuildRenderTree. They stay null until the first render has completed.
    /// </summary>
    private VoucherItemRedeemedOverlay _redeemedSuccessfullyOverlay;
    private Overlays.InvalidVoucherOverlay _invalidVoucherOverlay;
    private CytavanOverlay _redeemingOverlay;

    #endregion

    #region Inject Attributes

    [Inject] public IValidator<VoucherRedemptionViewModel> Validator { get; init; }
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private NavigationManager _navigation { get; init; }
    [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; }
    [Inject] private IJSRuntime _jsRuntime { get; init; }
    [Inject] private IActiveGameService _activeGameService { get; init; }
    /// <summary>
    /// Supplied by an ancestor cascading value named "CurrentUser". While it is null, the automatic
    /// redemption in OnAfterRenderAsync waits.
    /// </summary>
    [CascadingParameter(Name = nameof(CurrentUser))] public UserDto CurrentUser { get; set; }
    /// <summary>
    /// A code passed in from outside, redeemed once after render. It is set to null before
    /// redeeming so later renders do not submit it again.
    /// </summary>
    [Parameter] public string Voucher { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// Holds the code being entered. It is bound to the input field, validated by Validator, and
    /// cleared after every redemption attempt that passes validation.
    /// </summary>
    public VoucherRedemptionViewModel Model { get; set; } = new VoucherRedemptionViewModel();
    /// <summary>
    /// Resolved from ScopedServices during initialization rather than injected, so it is null until
    /// OnInitializedAsync has run.
    /// </summary>
    private IAccountBasicInfoClientService _infoClientService { get; set; }
    
    #endregion

    #region Lifecycle
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Uses GetRequiredService, so this throws if no IAccountBasicInfoClientService is
        // registered, instead of leaving the field null.
        _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Redemption runs here, not in OnInitializedAsync, because the overlays it opens exist
        // only after a render. This handler runs after every render, so it also catches a
        // CurrentUser that arrives after the first one.
        if (!string.IsNullOrEmpty(Voucher) && CurrentUser != null)
        {
            Model.Code = Voucher;
            // Cleared before the await so the render triggered below, and any render during the
            // call, finds Voucher empty and does not start a second redemption.
            Voucher = null;
            await RedeemVoucherAsync();
            // Re-renders so the overlays receive the new _result and _errorMessage values.
            // OnAfterRenderAsync then runs again but skips this block because Voucher is now null.
            StateHasChanged();
        }
    }
    #endregion

    #region Async methods

    private async Task RedeemVoucherAsync()
    {
        // If validation fails the method returns without opening any overlay and without clearing
        // Model.Code, so the user can correct the entry.
        ValidationResult result = await Validator.ValidateAsync(Model);
        if (!result.IsValid)
            return;
        
        // The loading overlay opens first, and StateHasChanged renders it, so it is visible while
        // the service call below is awaited.
        await _redeemingOverlay.OpenAsync();
        StateHasChanged();
        
        (_result, _errorMessage) = await _infoClientService.RedeemVoucherAsync(Model.Code);

        // A non-empty error string from the service selects the failure branch. _result has still
        // been overwritten by the call.
        if (!string.IsNullOrEmpty(_errorMessage))
        {
            // "KeyNotFound" is matched exactly and becomes a localized message with the entered
            // code filled in as the format argument.
            if (_errorMessage == "KeyNotFound")
            {
                _errorMessage = _localizer["my_account_voucher_redemption_error_msg", Model.Code];
            }
            else
            {
                // Every other error is expected to have the form "Prefix.Name". The part after the
                // first dot is parsed as a VoucherErrors member: "Prefix.Name" yields "Name". A
                // string without a dot throws IndexOutOfRangeException, and an unknown name makes
                // Enum.Parse throw.
                VoucherErrors error = Enum.Parse<VoucherErrors>(_errorMessage.Split('.')[1]);
                _errorMessage = ErrorHelper.MapError(_localizer, error);
            }
            
            // In both branches the loading overlay is closed before the result overlay opens, so
            // the two are never shown together.
            await _redeemingOverlay.CloseAsync();
            await _invalidVoucherOverlay.OpenAsync();
        }
        else
        {
            // Refreshes the authenticated user's data after a successful redemption, before the
            // success overlay is shown.
            await _authenticationStateProvider.UpdateCurrentUser();
            // Rewrites each unlocked skin's ImageUri in place with the CDN domain prepended. This
            // happens before the success overlay, which receives this same list as UnlockedSkins,
            // is opened.
            _result.UnlockedSkins.ForEach(s => s.ImageUri = AzureConstants.PrependCdnDomain(s.ImageUri));
            // Sends an analytics event through JS interop whose text includes the redeemed code.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount, MatomoEventConstants.EventActionRedeemVoucher, $"Redeemed the following voucher: {Model.Code}");
            await _activeGameService.RefreshCheatsAsync();
                
            await _redeemingOverlay.CloseAsync();
            await _redeemedSuccessfullyOverlay.OpenAsync();
        }
        
        // Runs after either branch, so the input is empty again once a result overlay is shown.
        Model.Code = null;
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The numeric arguments are fixed sequence numbers that Blazor's diffing uses to match
        // each call site across renders. Each must stay a constant, unique literal for its
        // position, and gaps between them are allowed.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "voucher-container");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "voucher-container-wrapper-scrollable");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "id", "voucher-container-wrapper-id");
        builder.AddAttribute(8, "class", "voucher-container-wrapper");

        // Voucher section
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "voucher-container__section");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "voucher-container__section-header");
        builder.OpenComponent<CytavanPlainText>(16);
        builder.AddComponentParameter(17, "Class", "voucher-container__section-title");
        builder.AddComponentParameter(18, "Typo", Typo.body2);
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(20, (string)_localizer["voucher_redemption_title"]);
        }));
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(22);
        builder.AddComponentParameter(23, "Class", "voucher-container__section-description");
        builder.AddComponentParameter(24, "Typo", Typo.inherit);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(descriptionBuilder =>
        {
            descriptionBuilder.AddContent(26, (string)_localizer["voucher_redemption_subtitle"]);
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The form wraps only the voucher input row. Its Model and Validation come from the same
        // Model and Validator that RedeemVoucherAsync checks.
        builder.OpenComponent<MudForm>(28);
        builder.AddComponentParameter(29, "Model", Model);
        builder.AddComponentParameter(30, "ValidationDelay", 0);
        builder.AddComponentParameter(31, "Validation", Validator.ValidateValue());
        builder.AddComponentParameter(32, "IsValid", _isModelValid);
        builder.AddComponentParameter(33, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            _isModelValid = value;
        }));
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<MudCardContent>(35);
            formBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenElement(37, "div");
                cardBuilder.AddAttribute(38, "class", "voucher-container__redeem-row");
                cardBuilder.OpenElement(40, "div");
                cardBuilder.AddAttribute(41, "class", "voucher-container__redeem-input");
                cardBuilder.OpenComponent<CytavanInput<string>>(43);
                // With Immediate set, the value is pushed on each input change rather than on
                // blur, so Model.Code is current when the button is clicked.
                cardBuilder.AddComponentParameter(44, "Immediate", true);
                // The For expression tells the input which model property it represents, which the
                // form's validation uses to attach messages to this field.
                cardBuilder.AddComponentParameter(45, "For", (Expression<Func<string>>)(() => Model.Code));
                cardBuilder.AddComponentParameter(46, "Label", (string)_localizer["voucherRedemption_enter_code_lbl"]);
                cardBuilder.AddComponentParameter(47, "FullWidth", true);
                cardBuilder.AddComponentParameter(48, "Adornment", Adornment.End);
                cardBuilder.AddComponentParameter(49, "AdornmentIcon", "close-icon");
                // Clicking the end adornment empties the code without touching the overlays or the
                // last result.
                cardBuilder.AddComponentParameter(50, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    Model.Code = null;
                }));
                // Value and ValueChanged together make a manual two-way binding: the input shows
                // Model.Code and writes each edit back to it.
                cardBuilder.AddComponentParameter(51, "Value", Model.Code);
                cardBuilder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
                {
                    Model.Code = value;
                }));
                cardBuilder.CloseComponent();
                cardBuilder.CloseElement();

                cardBuilder.OpenComponent<CytavanButton>(54);
                cardBuilder.AddComponentParameter(55, "Text", (string)_localizer["general_btn_redeem"]);
                cardBuilder.AddComponentParameter(56, "TextColor", "var(--primary-btn-color)");
                cardBuilder.AddComponentParameter(57, "Color", MudBlazor.Color.Primary);
                cardBuilder.AddComponentParameter(58, "Variant", Variant.Filled);
                cardBuilder.AddComponentParameter(59, "Class", "voucher-container__redeem-button");
                // The button runs the same RedeemVoucherAsync path as the Voucher parameter,
                // including validation.
                cardBuilder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RedeemVoucherAsync));
                cardBuilder.CloseComponent();
                cardBuilder.CloseElement();
            }));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Premium section
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "voucher-container__section");
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "voucher-container__section-header");
        builder.OpenComponent<CytavanPlainText>(68);
        builder.AddComponentParameter(69, "Class", "voucher-container__section-title");
        builder.AddComponentParameter(70, "Typo", Typo.body2);
        builder.AddAttribute(71, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(72, (string)_localizer["voucherRedemption_discount_text"]);
        }));
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(74);
        builder.AddComponentParameter(75, "Class", "voucher-container__section-description");
        builder.AddComponentParameter(76, "Typo", Typo.inherit);
        builder.AddAttribute(77, "ChildContent", (RenderFragment)(descriptionBuilder =>
        {
            descriptionBuilder.AddContent(78, (string)_localizer["profile_page_settings_voucher_redemption_premium_description"]);
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The premium button navigates by Href to the /pricing route, the same route that the
        // invalid-voucher overlay's premium callback opens.
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "d-flex justify-end");
        builder.OpenComponent<CytavanButton>(83);
        builder.AddComponentParameter(84, "Text", (string)_localizer["premium_btn"]);
        builder.AddComponentParameter(85, "TextColor", "var(--premium-btn-color)");
        builder.AddComponentParameter(86, "IconClass", "crown-icon");
        builder.AddComponentParameter(87, "IsClient", true);
        builder.AddComponentParameter(88, "Variant", Variant.Filled);
        builder.AddComponentParameter(89, "Color", MudBlazor.Color.Secondary);
        builder.AddComponentParameter(90, "Class", "get-premium-btn");
        builder.AddComponentParameter(91, "Href", "/pricing");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Social section
        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "voucher-container__section");
        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "voucher-container__section-header");
        builder.OpenComponent<CytavanPlainText>(99);
        builder.AddComponentParameter(100, "Class", "voucher-container__section-title");
        builder.AddComponentParameter(101, "Typo", Typo.body2);
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(103, (string)_localizer["profile_page_settings_voucher_redemption_social_title"]);
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "voucher-container__social-icons");

        builder.OpenElement(108, "a");
        builder.AddAttribute(109, "class", "voucher-container__social-icon instagram");
        builder.AddAttribute(110, "aria-label", "Instagram");
        // Each social link's target URL comes from a localizer key, so it can differ per culture.
        // target _blank with rel noreferrer opens it in a new tab without sending a referrer.
        builder.AddAttribute(111, "href", (string)_localizer["instagram_channel_link"]);
        builder.AddAttribute(112, "target", "_blank");
        builder.AddAttribute(113, "rel", "noreferrer");
        builder.CloseElement();

        builder.OpenElement(116, "a");
        builder.AddAttribute(117, "class", "voucher-container__social-icon tiktok");
        builder.AddAttribute(118, "aria-label", "TikTok");
        builder.AddAttribute(119, "href", (string)_localizer["footer_tiktok_link"]);
        builder.AddAttribute(120, "target", "_blank");
        builder.AddAttribute(121, "rel", "noreferrer");
        builder.CloseElement();

        builder.OpenElement(124, "a");
        builder.AddAttribute(125, "class", "voucher-container__social-icon youtube");
        builder.AddAttribute(126, "aria-label", "Youtube");
        builder.AddAttribute(127, "href", (string)_localizer["youtube_channel_link"]);
        builder.AddAttribute(128, "target", "_blank");
        builder.AddAttribute(129, "rel", "noreferrer");
        builder.CloseElement();

        builder.OpenElement(132, "a");
        builder.AddAttribute(133, "class", "voucher-container__social-icon discord");
        builder.AddAttribute(134, "aria-label", "Discord");
        builder.AddAttribute(135, "href", (string)_localizer["discord_invite_link"]);
        builder.AddAttribute(136, "target", "_blank");
        builder.AddAttribute(137, "rel", "noreferrer");
        builder.CloseElement();

        // These five closes end, in order, the social-icons row, the social section, the wrapper,
        // the scrollable container and the outer voucher container. The overlays below are
        // therefore siblings of the container, not children.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Overlays
        builder.OpenComponent<VoucherItemRedeemedOverlay>(140);
        // Both parameters read _result, so the success overlay always shows the most recent
        // service result. Before any call it shows the empty default.
        builder.AddComponentParameter(141, "RuntimeInHours", _result.RuntimeHours);
        builder.AddComponentParameter(142, "UnlockedSkins", _result.UnlockedSkins);
        builder.AddComponentParameter(143, "IsClient", true);
        // Stores the rendered instance in the field that RedeemVoucherAsync opens. Blazor assigns
        // it after the component is rendered.
        builder.AddComponentReferenceCapture(144, value =>
        {
            _redeemedSuccessfullyOverlay = (VoucherItemRedeemedOverlay)value;
        });
        builder.CloseComponent();

        builder.OpenComponent<Overlays.InvalidVoucherOverlay>(146);
        builder.AddComponentParameter(147, "Description", string.IsNullOrEmpty(_errorMessage) ? _errorMessage : (string)_localizer[_errorMessage]);
        // The premium action in the error overlay navigates in code to the same /pricing route as
        // the premium button above.
        builder.AddComponentParameter(148, "OnGetPremiumClicked", EventCallback.Factory.Create(this, () =>
        {
            _navigation.NavigateTo("/pricing");
        }));
        builder.AddComponentReferenceCapture(149, value =>
        {
            _invalidVoucherOverlay = (Overlays.InvalidVoucherOverlay)value;
        });
        builder.CloseComponent();

        // The loading overlay shown during the service call. With EnableCloseButton set, the user
        // can also dismiss it manually.
        builder.OpenComponent<CytavanOverlay>(151);
        builder.AddComponentParameter(152, "EnableCloseButton", true);
        builder.AddComponentParameter(153, "Class", "default-overlay");
        builder.AddAttribute(154, "Body", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.OpenComponent<CytavanPlainText>(155);
            bodyBuilder.AddComponentParameter(156, "Typo", Typo.h3);
            bodyBuilder.AddAttribute(157, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(158, (string)_localizer["loading_overlay_redeeming"]);
            }));
            bodyBuilder.CloseComponent();
            // Inserted as one block of raw markup, so the loading animation's HTML is emitted
            // exactly as written and is not built element by element.
            bodyBuilder.AddMarkupContent(160, "<div class=\"loading-overlay-loading-animation\"><dotlottie-player src=\"/animations/general-loading-animation.json\" background=\"Transparent\" speed=\"1\" style=\"max-width: 50px;\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>");
        }));
        builder.AddComponentReferenceCapture(161, value =>
        {
            // The reference used by RedeemVoucherAsync to open and close this loading overlay
            // around the service call.
            _redeemingOverlay = (CytavanOverlay)value;
        });
        builder.CloseComponent();
    }

    #endregion
}
