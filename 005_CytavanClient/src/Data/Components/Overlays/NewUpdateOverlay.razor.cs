/*
 * Shows a one-time announcement overlay with a header, an image beside localized HTML text, a
 * close button and a button that leads to the pricing page. DisplayPreconditionAsync compares a
 * version number stored in the user profile against NewUpdateOverlayVersion and saves the new
 * version during that same check, so the check itself marks the overlay as seen. The inherited
 * closing logic acts on the CytavanOverlay captured during rendering, and both buttons end by
 * closing it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Interfaces;

namespace Cytavan.Client.Data.Components.Overlays
{
    public class NewUpdateOverlay : OverlayComponent, ICytavanOverlay
    {
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private NavigationManager _navigation { get; set; }

        [Inject]
        private UserProfileStorageService _profileService { get; init; }

        /// <summary>
        /// Profiles whose stored version is below this value see the overlay once, so raising it
        /// from 1 to 2 makes every profile that stored 1 qualify again.
        /// </summary>
        public static readonly int NewUpdateOverlayVersion = 1; // ------------------ on every update increase this by one to show the overlay -------------------------- 

        /// <summary>
        /// Closes the overlay before navigating so it is not left open over the pricing page. The
        /// two false arguments request client-side navigation without a full page load and push a
        /// new history entry instead of replacing the current one.
        /// </summary>
        private async Task NavigateToPricingPage()
        {
            await CloseAsync();
            _navigation.NavigateTo("/pricing", false, false);
        }

        /// <summary>
        /// Returns true at most once per version. With a stored version of 0 and
        /// NewUpdateOverlayVersion 1, the comparison 0 &lt; 1 yields true and 1 is saved, so the
        /// next call compares 1 &lt; 1 and returns false. The save happens before the overlay is
        /// opened, so if it is never opened afterwards it still counts as seen.
        /// </summary>
        public async Task<bool> DisplayPreconditionAsync()
        {
            var currentProfile = await _profileService.LoadAsync(true);

            var showOverlay = (currentProfile.LastSeenNewUpdateOverlayVersion < NewUpdateOverlayVersion);

            if (showOverlay)
            {
                currentProfile.LastSeenNewUpdateOverlayVersion = NewUpdateOverlayVersion;
                await _profileService.SaveAsync(currentProfile);
            }

            return showOverlay;
        }

        /// <summary>
        /// Blazor's diffing uses the numeric sequence values to match frames between renders, so
        /// each must stay unique and fixed when elements are added or reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<CytavanOverlay>(1);
            builder.AddComponentParameter(2, "EnableCloseButton", true);
            builder.AddComponentParameter(3, "Class", "default-overlay");
            builder.AddComponentParameter(4, "Body", (RenderFragment)(body =>
            {
                body.OpenElement(5, "div");
                body.AddAttribute(6, "class", "d-flex align-center justify-start");
                body.OpenComponent<CytavanPlainText>(7);
                body.AddComponentParameter(8, "Typo", Typo.h3);
                body.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(10, "b");
                    content.AddContent(11, _localizer["new_update_overlay_header"].Value);
                    content.CloseElement();
                }));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(12, "div");
                body.AddAttribute(13, "class", "d-flex my-10");
                body.OpenComponent<MudImage>(14);
                body.AddComponentParameter(15, "Src", "/images/overlays/new_payment_methods.webp");
                body.AddComponentParameter(16, "Height", (int?)100);
                body.AddComponentParameter(17, "Width", (int?)100);
                body.AddComponentParameter(18, "Class", "mr-6");
                body.CloseComponent();
                body.OpenComponent<CytavanPlainText>(19);
                body.AddComponentParameter(20, "Style", "text-align:left;");
                body.AddComponentParameter(21, "Typo", Typo.inherit);
                body.AddComponentParameter(22, "ChildContent", (RenderFragment)(content =>
                {
                    // MarkupString inserts the localized text as raw, unescaped HTML, so the
                    // resource entry may carry markup of its own.
                    content.AddContent(23, new MarkupString(_localizer["new_update_overlay_text"].Value));
                }));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(24, "div");
                body.AddAttribute(25, "class", "btns-box d-flex align-center justify-center mt-5");
                body.OpenComponent<CytavanButton>(26);
                body.AddComponentParameter(27, "Text", _localizer["general_close_btn_txt"].Value);
                body.AddComponentParameter(28, "TextColor", "var(--tertiary-btn-color)");
                body.AddComponentParameter(29, "Variant", Variant.Outlined);
                // Wraps the inherited CloseAsync, so clicking this button only closes the overlay
                // and has no other side effect.
                body.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CloseAsync)));
                body.CloseComponent();
                body.OpenComponent<CytavanButton>(31);
                body.AddComponentParameter(32, "Text", _localizer["premium_btn"].Value);
                body.AddComponentParameter(33, "TextColor", "var(--premium-btn-color)");
                body.AddComponentParameter(34, "Padding", "0 40px");
                body.AddComponentParameter(35, "IconClass", "crown-icon");
                body.AddComponentParameter(36, "IsClient", true);
                body.AddComponentParameter(37, "Variant", Variant.Filled);
                body.AddComponentParameter(38, "Color", Color.Secondary);
                body.AddComponentParameter(39, "Class", "ml-2");
                body.AddComponentParameter(40, "DivClass", "get-premium-btn");
                body.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(NavigateToPricingPage)));
                body.CloseComponent();
                body.CloseElement();
            }));
            // Points the inherited _overlay field at the rendered CytavanOverlay, which closing
            // relies on.
            builder.AddComponentReferenceCapture(42, value => _overlay = (CytavanOverlay)value);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
