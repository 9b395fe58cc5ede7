/*
 * Shows a group of achievement frames that are all drawn as locked. The lowest-level frame is the
 * large main image and up to two more appear as miniatures, every one with the disabled class.
 * OnParametersSetAsync sorts the list by achievement level and fills the three display slots, and
 * BuildRenderTree draws them with the main frame's localized name. It injects only the localizer
 * and has no event handlers, swapping, selection, overlay or progress bar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.User;
using System.Diagnostics.CodeAnalysis;

namespace Cytavan.Client.Data.Components.Achievements
{
    /// <summary>
    /// Holds no subscriptions or services besides the localizer, so it has nothing to dispose.
    /// </summary>
    public class CytavanAchievementLockedFrame: ComponentBase
    {
        /// <summary>
        /// Scoped CSS attribute of this component
        /// </summary>
        private const string CssScope = "b-o84q8bxgtg";

        /// <summary>
        /// Localizer
        /// </summary>
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        /// <summary>
        /// Frames
        /// </summary>
        [Parameter]
        public List<AchievementFrameModel> AchievementFrames { get; set; }

        /// <summary>
        /// The main achievement frame for display
        /// </summary>
        private AchievementFrameModel _mainAchievementFrame { get; set; }

        /// <summary>
        /// Left achievement frame for display
        /// </summary>
        private AchievementFrameModel _leftAchievementFrame { get; set; }

        /// <summary>
        /// Right achievement frame for display
        /// </summary>
        private AchievementFrameModel _rightAchievementFrame { get; set; }

        /// <inheritdoc/>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // 1 data item, it's the main frame
            if (AchievementFrames.Count == 1)
            {
                // A single frame is used as it is. The left and right slots are assigned only in
                // the branch below.
                _mainAchievementFrame = AchievementFrames.First();
            }
            // Multiple frames
            else if (AchievementFrames.Count > 1)
            {
                // Order frames by avatar level
                AchievementFrames = AchievementFrames
                    .OrderBy(x => x.Achievement.AchievementLevel)
                    .ToList();

                // Ascending level puts the lowest level in the main slot. For example, levels 10,
                // 5 and 20 give main 5, left 10 and right 20, and any fourth or later frame is not
                // shown.
                _mainAchievementFrame = AchievementFrames.First();
                // ElementAtOrDefault gives null for a missing slot, and the null checks in
                // BuildRenderTree then skip that miniature.
                _leftAchievementFrame = AchievementFrames.ElementAtOrDefault(1);
                _rightAchievementFrame = AchievementFrames.ElementAtOrDefault(2);
            }
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed, increasing literals that Blazor's diff relies on, so new
            // calls need unused literals.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "avatar-frame-container d-flex");
            // Every element carries the CssScope attribute so the scoped styles apply. The raw
            // markup strings repeat the same literal, so changing the constant also means changing
            // those strings.
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "avatar-frame-with-name");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "hexagon-container");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, "<div class=\"hexagon-border\" b-o84q8bxgtg><div class=\"hexagon-body\" b-o84q8bxgtg></div></div>\r\n            ");

            // Miniatures of the other frames
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "avatar-frame-miniatures-container");
            builder.AddAttribute(12, CssScope);
            // Miniatures here have no click handler and always carry the disabled class, whatever
            // the frame's unlock state.
            if (_leftAchievementFrame != null)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "miniature-hexagon-container");
                builder.AddAttribute(15, CssScope);
                builder.AddMarkupContent(16, "<div class=\"miniature-hexagon-border\" b-o84q8bxgtg><div class=\"miniature-hexagon-body\" b-o84q8bxgtg></div></div>\r\n                        ");
                builder.OpenElement(17, "img");
                builder.AddAttribute(18, "class", "miniature-frame-image disabled");
                // A lottie path such as frames/x.json is shown as frames/x.webp, other paths are
                // unchanged, and a null FrameUri gives a null src.
                builder.AddAttribute(19, "src", _leftAchievementFrame.Achievement.FrameUri?.Replace(".json", ".webp"));
                builder.AddAttribute(20, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }
            if (_rightAchievementFrame != null)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "miniature-hexagon-container");
                builder.AddAttribute(23, CssScope);
                builder.AddMarkupContent(24, "<div class=\"miniature-hexagon-border\" b-o84q8bxgtg><div class=\"miniature-hexagon-body\" b-o84q8bxgtg></div></div>\r\n                        ");
                builder.OpenElement(25, "img");
                builder.AddAttribute(26, "class", "miniature-frame-image disabled");
                builder.AddAttribute(27, "src", _rightAchievementFrame.Achievement.FrameUri?.Replace(".json", ".webp"));
                builder.AddAttribute(28, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Main frame, animated when it is a lottie file
            if (_mainAchievementFrame.Achievement.FrameUri != null && _mainAchievementFrame.Achievement.FrameUri.Contains(".json"))
            {
                // A FrameUri containing .json is played as a looping lottie animation, and any
                // other URI is rendered as a plain image.
                builder.OpenElement(29, "dotlottie-player");
                // The disabled class is fixed here and does not depend on IsUnlocked.
                builder.AddAttribute(30, "class", "frame-image disabled");
                builder.AddAttribute(31, "src", _mainAchievementFrame.Achievement.FrameUri);
                builder.AddAttribute(32, "background", "Transparent");
                builder.AddAttribute(33, "speed", "1");
                builder.AddAttribute(34, "direction", "1");
                builder.AddAttribute(35, "mode", "normal");
                builder.AddAttribute(36, "autoplay");
                builder.AddAttribute(37, "loop");
                builder.AddAttribute(38, CssScope);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(39, "img");
                builder.AddAttribute(40, "class", "frame-image disabled");
                builder.AddAttribute(41, "src", _mainAchievementFrame.Achievement.FrameUri);
                builder.AddAttribute(42, CssScope);
                builder.CloseElement();
            }
            // Closes the hexagon container that holds the shape, the miniatures and the main
            // frame.
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n        ");

            // Frame name
            builder.OpenComponent<CytavanPlainText>(44);
            // FrameName is used as a localizer key for the caption below the frame.
            builder.AddComponentParameter(45, "Class", "frame-name");
            builder.AddComponentParameter(46, "Typo", Typo.body2);
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(content =>
                content.AddContent(48, (string)_localizer[_mainAchievementFrame.FrameName])));
            builder.CloseComponent();
            builder.CloseElement();
            // Closes the name wrapper and then the outer container.
            builder.CloseElement();
        }
    }
}
