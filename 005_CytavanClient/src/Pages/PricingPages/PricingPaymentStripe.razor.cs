/*
 * Renders the payment page for one payment intent and hands the card form over to JavaScript. Each
 * time parameters are set, it captures the signed-in user's email and rebuilds a four-step
 * breadcrumb trail. After the first render only, it loads the local data store and the user
 * profile and picks colours from the profile's skin. It then calls initStripe with the intent id,
 * email, UI culture, the stored payment key and those colours. The markup supplies the element ids
 * the script works with, and the button's handler calls submitToStripe with a return URL.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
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
using Cytavan.Models.Enums;
using System.Globalization;


namespace Cytavan.Client.Pages.PricingPages
{
    /// <summary>
    /// Only authorized users reach the page. The route's last segment binds to PaymentIntentId.
    /// </summary>
    [Authorize]
    [Route("/pricing/payment/stripe/{PaymentIntentId}")]
    public class PricingPaymentStripe : ComponentBase
    {
        [Inject] private IStringLocalizer _localizer           { get; init; } = default!;
        [Inject] private IJSRuntime       _jSRuntime           { get; init; } = default!;
        [Inject] private SyncDataService  _dataService         { get; init; } = default!;
        [Inject] private NavigationManager _navManager         { get; init; } = default!;
        [Inject] private UserProfileStorageService _profileService { get; init; } = default!;

        /// <summary>
        /// Set from the route segment and passed unchanged as the first argument to initStripe.
        /// </summary>
        [Parameter] public string? PaymentIntentId             { get; set; }
        
        #region Breadcrumbs

        /// <summary>
        /// Each tuple's flag is passed to CytavanBreadcrumbs together with its item, to mark which
        /// step is shown bold.
        /// </summary>
        private List<(BreadcrumbItem breadcrumb, bool setBold)> _breadcrumbs = new();

        #endregion

        /// <summary>
        /// Null when no user is signed in; it is handed to the script as is.
        /// </summary>
        private string? _userEmail;

        /// <summary>
        /// Runs on every parameter change, so both the email and the breadcrumbs are refreshed for
        /// each new PaymentIntentId.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            _userEmail = CytavanClientAuthenticationStateProvider.CurrentUser?.Email;

            // Only the first step links back to /pricing, and the other three are disabled. The
            // third entry is the one flagged bold.
            _breadcrumbs = new()
            {
                (new BreadcrumbItem(_localizer["purchase_success_bredcrumb1"],  href: "/pricing"),            false),
                (new BreadcrumbItem(_localizer["purchase_success_bredcrumb2"],  href: null, disabled: true ), false),
                (new BreadcrumbItem(_localizer["purchase_success_bredcrumb3"],  href: null, disabled: true ), true ),
                (new BreadcrumbItem(_localizer["purchase_success_bredcrumb4"],  href: null, disabled: true ), false),
            };
        }

        /// <summary>
        /// The script needs the payment-element and payment-form elements to exist in the DOM, so
        /// initStripe is called only after the first render has produced them.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Both Data and Settings are read with null-conditional access, so the key passed
                // to the script can be null.
                var localDb           = await _dataService.LoadAsync();
                var profile           = await _profileService.LoadAsync();
                // For example, skin "bee" gives tertiary #30261D, grey #1D1711, font #FFF3D7 and
                // error #A2F4F3, while the logo stays "dark".
                var skinColourFactory = new SkinColours(profile.AppSettings.SkinInternalName);

                // These arguments are positional, so their order has to match the initStripe
                // function's parameters. The culture name looks like "en-US".
                await _jSRuntime.InvokeVoidAsync("initStripe", PaymentIntentId,
                                                               _userEmail,
                                                               CultureInfo.CurrentUICulture.Name,
                                                               localDb.Data?.Settings?.StripePaymentKey,
                                                               skinColourFactory.TertiaryColor,
                                                               skinColourFactory.GreyColor,
                                                               skinColourFactory.FontColor,
                                                               skinColourFactory.ErrorColor,
                                                               skinColourFactory.LogoColor
                                                );
            }
        }

        /// <summary>
        /// Wired to the pay button's OnClick. It sends the script the page to return to once the
        /// payment has been submitted.
        /// </summary>
        private async Task PayNowClick()
        {
            // NavigationManager.BaseUri ends with a slash, so the result is the base address
            // followed directly by pricing/payment/pending.
            string returnUrl = $"{_navManager.BaseUri}pricing/payment/pending";

            await _jSRuntime.InvokeVoidAsync("submitToStripe", returnUrl);
        }

        /// <summary>
        /// The render tree is built by hand. Each sequence number is a fixed literal at its call
        /// site, so Blazor's diff can match frames between renders. New frames need their own
        /// unique, rising numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.AddMarkupContent(2, "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "pricing-stripe-wrapper");

            builder.OpenComponent<MudImage>(5);
            builder.AddComponentParameter(6, "Width", (int?)60);
            builder.AddComponentParameter(7, "Src", "/images/logos/CYTAVAN_Logo_standard.svg");
            builder.CloseComponent();

            builder.OpenComponent<CytavanBreadcrumbs>(8);
            builder.AddComponentParameter(9,  "Typo",        Typo.subtitle1);
            builder.AddComponentParameter(10, "Breadcrumbs", _breadcrumbs);
            builder.AddComponentParameter(11, "IsClient",    true);
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "pricing-form-wrapper");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "id", "payment-form");

            // Added as one constant markup frame, so Blazor never re-renders its contents and
            // anything the script mounts inside it is left alone.
            builder.AddMarkupContent(16, "<div id=\"payment-element\" data-permanent></div>");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "id", "payment-submit");

            builder.OpenComponent<CytavanButton>(19);
            // The cast turns the LocalizedString into the plain string that the Text parameter
            // takes.
            builder.AddComponentParameter(20, "Text",      (string)_localizer["pricing_credit_card_btn"]);
            builder.AddComponentParameter(21, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(22, "Width",     "fit-content");
            builder.AddComponentParameter(23, "FullWidth", false);
            builder.AddComponentParameter(24, "Disabled",  false);
            builder.AddComponentParameter(25, "Class",     "mt-7 px-16");
            builder.AddComponentParameter(26, "Color",     Color.Primary);
            builder.AddComponentParameter(27, "Variant",   Variant.Filled);
            // Creating the callback with this as receiver makes the component re-render after
            // PayNowClick completes.
            builder.AddComponentParameter(28, "OnClick",   EventCallback.Factory.Create<MouseEventArgs>(this, PayNowClick));
            builder.CloseComponent();

            // Closes payment-submit.
            builder.CloseElement();

            // Emitted with the class hidden and no text.
            builder.AddMarkupContent(29, "<div id=\"payment-message\" class=\"hidden\"></div>");

            // These three calls close payment-form, pricing-form-wrapper and
            // pricing-stripe-wrapper, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Maps a skin name to the five colour values sent to the script. The fields hold the
        /// default palette, and each branch overrides only the colours it lists. A name with no
        /// branch keeps all defaults, and so does null or a differently cased name, because ==
        /// compares exactly. LogoColor is never changed, so it is always "dark".
        /// </summary>
        private class SkinColours
        {
            public string TertiaryColor  = "#0B1632";
            public string GreyColor      = "#5F6B87";
            public string FontColor      = "#FFF";
            public string ErrorColor     = "#E75151";
            public string LogoColor      = "dark";

            public SkinColours(string skinInternalName)
            {
                if (skinInternalName == ApplicationSettingsConstants.ReverseCytavanSkinInternalName)
                {
                    // This skin keeps the default font colour #FFF.
                    TertiaryColor  = "#31412D";
                    GreyColor      = "#1B2419";
                    ErrorColor     = "#FFFF04";
                }
                else if (skinInternalName == ApplicationSettingsConstants.BlueSteelSkinInternalName)
                {
                    TertiaryColor  = "#222435";
                    GreyColor      = "#000000";
                    ErrorColor     = "#FBC6C6";
                }
                else if (skinInternalName == ApplicationSettingsConstants.SapphireSunsetSkinInternalName)
                {
                    TertiaryColor  = "#496A8D";
                    GreyColor      = "#1B2835";
                    FontColor      = "#EFF3F7";
                    ErrorColor     = "#270000";
                }
                else if (skinInternalName == ApplicationSettingsConstants.BeeMovieSkinInternalName)
                {
                    TertiaryColor  = "#30261D";
                    GreyColor      = "#1D1711";
                    FontColor      = "#FFF3D7";
                    ErrorColor     = "#A2F4F3";
                }
                else if (skinInternalName == ApplicationSettingsConstants.IsarwasserSkinInternalName)
                {
                    TertiaryColor  = "#02574C";
                    GreyColor      = "#012C26";
                    FontColor      = "#FFF3EB";
                    ErrorColor     = "#590000";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris2025SkinInternalName)
                {
                    // This skin keeps the default error colour #E75151.
                    TertiaryColor  = "#FFD338";
                    GreyColor      = "#807A63";
                    FontColor      = "#070707";
                }
                else if (skinInternalName == ApplicationSettingsConstants.GoldenDragonSkinInternalName)
                {
                    TertiaryColor  = "#164582";
                    GreyColor      = "#C5DFFC";
                    ErrorColor     = "#050000";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris24MaggySkinInternalName)
                {
                    TertiaryColor  = "#F2C9E4";
                    GreyColor      = "#191919";
                    FontColor      = "#191919";
                    ErrorColor     = "#4E0504";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris24SirOliviaSkinInternalName)
                {
                    TertiaryColor  = "#1E4037";
                    GreyColor      = "#0D3027";
                    FontColor      = "#8BF5F5";
                    ErrorColor     = "#60F33F";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris24OmNomSkinInternalName)
                {
                    // Error and grey share #2D223A here, and the font stays #FFF.
                    TertiaryColor  = "#B372AE";
                    GreyColor      = "#2D223A";
                    ErrorColor     = "#2D223A";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris24RaySkinInternalName)
                {
                    TertiaryColor  = "#0169FC";
                    GreyColor      = "#123366";
                    FontColor      = "#71ACFE";
                    ErrorColor     = "#F6E755";
                }
                else if (skinInternalName == ApplicationSettingsConstants.Polaris24UltrabotSkinInternalName)
                {
                    TertiaryColor  = "#F2A35E";
                    GreyColor      = "#623E1E";
                    FontColor      = "#405858";
                    ErrorColor     = "#9C3636";
                }
                else if (skinInternalName == ApplicationSettingsConstants.WakeUpSamuraiSkinInternalName)
                {
                    // This is the last branch. Any name after it, such as the default or
                    // holiday_2024 skin, falls through with the initial values.
                    TertiaryColor  = "#100000";
                    GreyColor      = "#E6C1AF";
                    FontColor      = "#F6DED2";
                    ErrorColor     = "#E67F7F";
                }
            }
        }
    }
}
