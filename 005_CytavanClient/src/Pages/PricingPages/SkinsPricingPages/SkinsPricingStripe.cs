/*
 * Hosts a Stripe card payment for a skin purchase, identified by the payment intent id in the
 * route. When parameters are set, the page reads the signed-in user's email and builds the
 * breadcrumb trail. After the first render, it loads local data and the user profile, derives the
 * current skin colours, and calls the JavaScript function `initStripe` with the intent id, the
 * email, the UI culture, the key from the synced settings and those colours. The pay button then
 * calls `submitToStripe` with a return URL pointing to the pending page, so `initStripe` must have
 * run before a click does anything meaningful.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using System.Globalization;

namespace Cytavan.Client.Pages.PricingPages.SkinsPricingPages;

[Authorize]
[Route("/pricing/skins/stripe/{PaymentIntentId}")]
public class SkinsPricingStripe : ComponentBase
{
    [Inject] IStringLocalizer _localizer { get; init; } = null!;
    [Inject] IJSRuntime _jSRuntime { get; init; } = null!;
    [Inject] SyncDataService _dataService { get; init; } = null!;
    [Inject] NavigationManager _navManager { get; init; } = null!;
    [Inject] UserProfileStorageService _profileService { get; init; } = null!;

    private List<(BreadcrumbItem item, bool blink)> _breadcrumbs { get; set; } = new();
    [Parameter] public string PaymentIntentId { get; set; } = null!;
    private string _userEmail { get; set; } = null!;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The email comes from the provider's static `CurrentUser`; if there is no user, null is
        // passed on to the script despite the null-forgiving operator.
        _userEmail = CytavanClientAuthenticationStateProvider.CurrentUser?.Email!;

        _breadcrumbs =
        [
            (new BreadcrumbItem(_localizer["purchase_skin_success_bredcrumb1"], ClientConstants.GetApplicationSettingsUrl("skin-tab", null), false), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"], null, disabled: true), false),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"], null, disabled: true), true),
            (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"], null, disabled: true), false)
        ];
    }

    /// <summary>
    /// Initialization happens only once, after the first render, when the `payment-element` div
    /// already exists in the DOM; later renders do not call `initStripe` again.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The key is read with null-conditional access, so missing data or settings pass null
            // to `initStripe`.
            var localDb = await _dataService.LoadAsync(true);
            var skinNames = await _profileService.LoadAsync(true);
            // The colour arguments follow the positional order that `initStripe` takes, so
            // reordering them changes which colour the script receives.
            var currentSkinColors = new SkinColours(skinNames.AppSettings.SkinInternalName);

            await _jSRuntime.InvokeVoidAsync("initStripe",
                PaymentIntentId,
                _userEmail,
                CultureInfo.CurrentUICulture.Name,
                localDb.Data?.Settings?.StripePaymentKey,
                currentSkinColors.TertiaryColor,
                currentSkinColors.GreyColor,
                currentSkinColors.FontColor,
                currentSkinColors.ErrorColor,
                currentSkinColors.LogoColor
            );
        }
    }

    /// <summary>
    /// `BaseUri` ends with a slash, so appending the relative path yields an absolute URL under the
    /// application root.
    /// </summary>
    private async Task PayNowClick()
    {
        var returnUrl = _navManager.BaseUri + "pricing/skins/pending";

        await _jSRuntime.InvokeVoidAsync("submitToStripe", returnUrl);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        // Added as raw markup on the page, so the viewport settings render together with the
        // payment form.
        builder.AddMarkupContent(2, "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "pricing-stripe-wrapper");

        builder.OpenComponent<MudImage>(5);
        builder.AddComponentParameter(6, "Width", (int?)60);
        builder.AddComponentParameter(7, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
        builder.CloseComponent();

        builder.OpenComponent<CytavanBreadcrumbs>(8);
        builder.AddComponentParameter(9, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(10, "Breadcrumbs", _breadcrumbs);
        builder.AddComponentParameter(11, "IsClient", true);
        builder.CloseComponent();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "pricing-form-wrapper");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "id", "payment-form");
        // The mount point is emitted as static markup, so Blazor does not diff into its children
        // and leaves whatever the script inserts there in place.
        builder.AddMarkupContent(16, "<div id=\"payment-element\" data-permanent></div>");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "id", "payment-submit");

        builder.OpenComponent<CytavanButton>(19);
        builder.AddComponentParameter(20, "Text", (string)_localizer["pricing_credit_card_btn"]);
        builder.AddComponentParameter(21, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(22, "Width", "fit-content");
        builder.AddComponentParameter(23, "FullWidth", false);
        builder.AddComponentParameter(24, "Disabled", false);
        builder.AddComponentParameter(25, "Class", "mt-7 px-16");
        builder.AddComponentParameter(26, "Color", Color.Primary);
        builder.AddComponentParameter(27, "Variant", Variant.Filled);
        // The callback is bound to this component so that Blazor re-renders it after `PayNowClick`
        // completes.
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PayNowClick));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(29, "<div id=\"payment-message\" class=\"hidden\"></div>");

        // Closes the payment form, the form wrapper and the outer wrapper, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
