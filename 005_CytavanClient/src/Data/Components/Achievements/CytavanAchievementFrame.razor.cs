/*
 * Shows a group of achievement frames as one large main frame with up to two clickable miniatures,
 * a level counter, a vertical progress bar and a hover overlay that previews the current user's
 * avatar inside the main frame. OnParametersSetAsync orders the incoming list and fills the main,
 * left and right slots. SwapFrames moves a miniature into the main slot. SelectFrame and
 * RemoveAvatarFrame send the choice through the account service and pass the returned user to the
 * auth state provider. The provider's OnUserUpdated event is subscribed after the first render and
 * unsubscribed in Dispose, and it replaces CurrentUser and triggers a re-render.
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
    /// The component builds its markup by hand in BuildRenderTree. It implements IDisposable so
    /// Blazor calls Dispose when the component is removed, which is where the handler attached in
    /// OnAfterRenderAsync is detached.
    /// </summary>
    public class CytavanAchievementFrame: ComponentBase, IDisposable
    {
        /// <summary>
        /// Scoped CSS attribute of this component
        /// </summary>
        private const string CssScope = "b-78tm6l64o5";

        /// <summary>
        /// Localizer
        /// </summary>
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        /// <summary>
        /// Account service
        /// </summary>
        [Inject]
        private IAccountClientService _accountClientService { get; init; }

        /// <summary>
        /// Auth state provider
        /// </summary>
        [Inject]
        private CytavanClientAuthenticationStateProvider _authProvider { get; init; }

        /// <summary>
        /// Frames
        /// </summary>
        [Parameter]
        public List<AchievementFrameModel> AchievementFrames { get; set; }

        /// <summary>
        /// Current user
        /// </summary>
        [CascadingParameter(Name = "CurrentUser")]
        public UserDto CurrentUser { get; set; }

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


        public void Dispose()
        {
            // Detaches the handler attached on first render. Without this, the provider would keep
            // a reference to this component and keep invoking its handler after removal.
            _authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // 1 data item, it's the main frame
            if (AchievementFrames.Count == 1)
            {
                // A single frame is used as it is, without sorting. The left and right slots are
                // assigned only in the multi-frame branch below.
                _mainAchievementFrame = AchievementFrames.First();
            }
            // Multiple frames
            else if (AchievementFrames.Count > 1)
            {
                // Order frames by: selected first, then unlock state, then avatar level
                AchievementFrames = AchievementFrames
                    .OrderByDescending(x => x.IsSelected)
                    .ThenBy(x => x.Achievement.IsUnlocked)
                    .ThenBy(x => x.Achievement.AchievementLevel)
                    .ToList();

                // False sorts before true, so the order is the selected frame first, then
                // unselected locked frames, then unselected unlocked ones, each group by ascending
                // level. For example, selected A, locked B at level 5 and unlocked C at level 2
                // give main A, left B and right C. The sorted list replaces the parameter, and the
                // slots hold the same objects as the list.
                _mainAchievementFrame = AchievementFrames.First();
                // ElementAtOrDefault returns null when the list has fewer than two or three
                // frames, and the miniature null checks rely on that. Frames after the third are
                // never shown.
                _leftAchievementFrame = AchievementFrames.ElementAtOrDefault(1);
                _rightAchievementFrame = AchievementFrames.ElementAtOrDefault(2);
            }
        }

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Subscribing only on the first render attaches the handler once. Subscribing on every
            // render would add it again each time, so it would run several times per event.
            if (firstRender)
            {
                _authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;
            }
        }

        /// <summary>
        /// Handles the <see cref="CytavanClientAuthenticationStateProvider.OnUserUpdated"/> event.
        /// </summary>
        /// <param name="source">The client calling the event.</param>
        /// <param name="user">The updated user object.</param>
        private async void AuthProvider_OnUserUpdated(object source, [AllowNull] UserDto user)
        {
            // The event may pass a null user. CurrentUser then becomes null and the overlay's
            // avatar gets a null AvatarUri through the null-conditional read.
            CurrentUser = user;
            // InvokeAsync runs the re-render on the renderer's dispatcher, because the event can
            // fire outside it. The handler is async void to match the event's delegate signature.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Remove the active avatar frame
        /// </summary>
        /// <returns>Async task</returns>
        private async Task RemoveAvatarFrame()
        {
            // Sends 0 in place of a frame id, whereas SelectFrame sends the main frame's id. The
            // result's Value is the user object passed to the provider below.
            var result = await _accountClientService.EditAchievementFrameAsync(new(0));

            // Only the main frame's flag needs clearing, because the remove button is rendered
            // only while the main frame is selected.
            if (_mainAchievementFrame.IsSelected)
            {
                _mainAchievementFrame.IsSelected = false;
            }

            // Hands the returned user to the auth provider so the change is visible outside this
            // component. The redraw then drops the checkmark and remove button.
            await _authProvider.UpdateCurrentUser(result.Value);
            StateHasChanged();
        }

        /// <summary>
        /// Rotates a miniature into the main slot on the client only, with no service call. The
        /// left miniature's id swaps left and main, and any other id swaps right and main. With
        /// main A, left B and right C, clicking B gives main B, left A and right C.
        /// </summary>
        private void SwapFrames(long achievementId)
        {
            // Swap left frame with center frame
            if (_leftAchievementFrame?.Achievement.Id == achievementId)
            {
                var mainTmp = _mainAchievementFrame;
                var leftTmp = _leftAchievementFrame;
                _leftAchievementFrame = mainTmp;
                _mainAchievementFrame = leftTmp;
            }
            // Swap right frame with center frame
            else
            {
                var mainTmp = _mainAchievementFrame;
                var rightTmp = _rightAchievementFrame;
                _rightAchievementFrame = mainTmp;
                _mainAchievementFrame = rightTmp;
            }

            StateHasChanged();
        }

        /// <summary>
        /// Makes the frame in the main slot the user's chosen frame. The service call sends its id,
        /// the local flags are updated, and the returned user goes to the auth provider.
        /// </summary>
        private async Task SelectFrame()
        {
            var result = await _accountClientService.EditAchievementFrameAsync(new(_mainAchievementFrame.Achievement.Id));

            if (!_mainAchievementFrame.IsSelected)
            {
                // Clearing every flag first leaves a single selected frame. The slots share
                // objects with the list, so the miniatures' flags are cleared as well.
                AchievementFrames.ForEach(x => x.IsSelected = false);
                _mainAchievementFrame.IsSelected = true;
            }

            await _authProvider.UpdateCurrentUser(result.Value);
            StateHasChanged();
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The first argument of each builder call is a sequence number that Blazor's diff uses
            // to match output between renders. The numbers must stay constant literals that
            // increase in source order, including inside the conditional branches, so a new call
            // needs an unused literal, not a computed value.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "avatar-frame-container d-flex");
            // Scoped CSS rules match only elements that carry the CssScope attribute name, so
            // every element here adds it. The raw markup strings below repeat the same literal, so
            // changing the constant also means changing those strings.
            builder.AddAttribute(2, CssScope);

            // Progress bar with level numbers
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "progress-bar-container d-flex");
            builder.AddAttribute(5, CssScope);
            // Shows progress as the main frame's current level over its achievement level, for
            // example 3/10.
            builder.OpenComponent<CytavanPlainText>(6);
            builder.AddComponentParameter(7, "Class", "progress-numbers");
            builder.AddComponentParameter(8, "Typo", Typo.inherit);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                content.AddContent(10, $"{_mainAchievementFrame.CurrentLevel}/{_mainAchievementFrame.Achievement.AchievementLevel}")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n        ");
            builder.OpenComponent<MudProgressLinear>(12);
            builder.AddComponentParameter(13, "Class", "achievement-frame-progress-bar");
            builder.AddComponentParameter(14, "Vertical", true);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "Size", Size.Medium);
            builder.AddComponentParameter(17, "Rounded", true);
            // A null AchievementProgress is shown as 0. With Min 0 and Max 100, the value is read
            // as a percentage.
            builder.AddComponentParameter(18, "Value", (double)_mainAchievementFrame.Achievement.AchievementProgress.GetValueOrDefault());
            builder.AddComponentParameter(19, "Min", 0d);
            builder.AddComponentParameter(20, "Max", 100d);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n\r\n    ");

            // Frame with name
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "avatar-frame-with-name");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "hexagon-container");
            builder.AddAttribute(27, CssScope);
            // The static hexagon shape is emitted as a raw markup string, so the scope attribute
            // appears as literal text inside it.
            builder.AddMarkupContent(28, "<div class=\"hexagon-border\" b-78tm6l64o5><div class=\"hexagon-body\" b-78tm6l64o5></div></div>\r\n            ");

            // Miniatures of the other frames
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "avatar-frame-miniatures-container");
            builder.AddAttribute(31, CssScope);
            // Each miniature is drawn only when its slot was filled, which needs at least two
            // frames for the left one and three for the right.
            if (_leftAchievementFrame != null)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "miniature-hexagon-container");
                builder.AddAttribute(34, CssScope);
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "miniature-hexagon-border");
                builder.AddAttribute(37, CssScope);
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "miniature-hexagon-body");
                // The lambda reads the field when the click happens, not at render time. The click
                // then moves this frame into the main slot.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwapFrames(_leftAchievementFrame.Achievement.Id)));
                builder.AddAttribute(41, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n                        ");
                builder.OpenElement(43, "img");
                // Concatenating null leaves "miniature-frame-image " for an unlocked frame, and a
                // locked frame gets "disabled" appended.
                builder.AddAttribute(44, "class", "miniature-frame-image " + (_leftAchievementFrame.Achievement.IsUnlocked ? null : "disabled"));
                // Miniatures always show a still image: frames/x.json becomes frames/x.webp, other
                // paths pass through unchanged, and a null FrameUri gives a null src.
                builder.AddAttribute(45, "src", _leftAchievementFrame.Achievement.FrameUri?.Replace(".json", ".webp"));
                builder.AddAttribute(46, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }
            if (_rightAchievementFrame != null)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "miniature-hexagon-container");
                builder.AddAttribute(49, CssScope);
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "miniature-hexagon-border");
                builder.AddAttribute(52, CssScope);
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "miniature-hexagon-body");
                // Works like the left miniature, except that SwapFrames takes its second branch
                // for this id and exchanges right and main.
                builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwapFrames(_rightAchievementFrame.Achievement.Id)));
                builder.AddAttribute(56, CssScope);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(57, "\r\n                        ");
                builder.OpenElement(58, "img");
                builder.AddAttribute(59, "class", "miniature-frame-image " + (_rightAchievementFrame.Achievement.IsUnlocked ? null : "disabled"));
                builder.AddAttribute(60, "src", _rightAchievementFrame.Achievement.FrameUri?.Replace(".json", ".webp"));
                builder.AddAttribute(61, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Main frame, animated when it is a lottie file
            if (_mainAchievementFrame.Achievement.FrameUri != null && _mainAchievementFrame.Achievement.FrameUri.Contains(".json"))
            {
                // Any FrameUri containing .json is treated as a lottie animation and played,
                // looping, by the dotlottie-player element. Every other URI is rendered as a plain
                // image.
                builder.OpenElement(62, "dotlottie-player");
                builder.AddAttribute(63, "class", "frame-image " + (_mainAchievementFrame.Achievement.IsUnlocked ? null : "disabled"));
                builder.AddAttribute(64, "src", _mainAchievementFrame.Achievement.FrameUri);
                builder.AddAttribute(65, "background", "Transparent");
                builder.AddAttribute(66, "speed", "1");
                builder.AddAttribute(67, "direction", "1");
                builder.AddAttribute(68, "mode", "normal");
                // Attributes added without a value are rendered as bare boolean attributes.
                builder.AddAttribute(69, "autoplay");
                builder.AddAttribute(70, "loop");
                builder.AddAttribute(71, CssScope);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(72, "img");
                builder.AddAttribute(73, "class", "frame-image " + (_mainAchievementFrame.Achievement.IsUnlocked ? null : "disabled"));
                builder.AddAttribute(74, "src", _mainAchievementFrame.Achievement.FrameUri);
                builder.AddAttribute(75, CssScope);
                builder.CloseElement();
            }

            // Selected marker with remove button
            if (_mainAchievementFrame.IsSelected)
            {
                // The checkmark marker and the remove button exist only while the main frame is
                // the selected one. The button calls RemoveAvatarFrame.
                builder.AddMarkupContent(76, "<div class=\"selected-btn\" b-78tm6l64o5><div class=\"checkmark-container\" b-78tm6l64o5><div class=\"round-checkmark\" b-78tm6l64o5></div></div></div>\r\n                ");
                builder.OpenElement(77, "button");
                builder.AddAttribute(78, "class", "remove-btn");
                builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveAvatarFrame));
                builder.AddAttribute(80, CssScope);
                builder.AddMarkupContent(81, "<div class=\"round-x-container\" b-78tm6l64o5><div class=\"round-x-icon\" b-78tm6l64o5></div></div>");
                builder.CloseElement();
            }

            // Hover overlay
            builder.OpenElement(82, "div");
            // The overlay previews the user's avatar inside the main frame. It then offers a
            // select button for an unlocked frame, or explains how to earn a locked one.
            builder.AddAttribute(83, "class", "select-frame-overlay");
            builder.AddAttribute(84, CssScope);
            builder.OpenComponent<UserAvatar>(85);
            // CurrentUser comes from the cascading parameter until the OnUserUpdated handler
            // replaces it.
            builder.AddComponentParameter(86, "AvatarUri", CurrentUser?.AvatarUri);
            builder.AddComponentParameter(87, "AvatarFrameUri", _mainAchievementFrame.Achievement.FrameUri);
            builder.AddComponentParameter(88, "IsAvatarAnimated", true);
            builder.AddComponentParameter(89, "SizeInPixels", 56d);
            builder.CloseComponent();
            // The select button is offered only for unlocked frames, so SelectFrame is never
            // reached for a locked one from this view.
            if (_mainAchievementFrame.Achievement.IsUnlocked)
            {
                builder.OpenComponent<CytavanButton>(90);
                builder.AddComponentParameter(91, "TextColor", "var(--tertiary-btn-color)");
                builder.AddComponentParameter(92, "Variant", Variant.Outlined);
                builder.AddComponentParameter(93, "Class", "m-5");
                builder.AddComponentParameter(94, "Width", "fit-content");
                builder.AddComponentParameter(95, "FullWidth", false);
                builder.AddComponentParameter(96, "Text", (string)_localizer["select_frame_btn"]);
                builder.AddComponentParameter(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectFrame));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudDivider>(98);
                builder.AddComponentParameter(99, "Class", "select-frame-overlay-divider");
                builder.CloseComponent();
                builder.AddMarkupContent(100, "\r\n                    ");
                builder.OpenComponent<CytavanPlainText>(101);
                builder.AddComponentParameter(102, "Class", "get-frame-name");
                builder.AddComponentParameter(103, "Typo", Typo.caption);
                builder.AddAttribute(104, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(105, (string)_localizer["achievement_frame_hover_explanation", _localizer[_mainAchievementFrame.FrameName]])));
                builder.CloseComponent();
                builder.AddMarkupContent(106, "\r\n                    ");
                builder.OpenComponent<CytavanPlainText>(107);
                builder.AddComponentParameter(108, "Class", "get-frame-description");
                builder.AddComponentParameter(109, "Typo", Typo.caption);
                builder.AddAttribute(110, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(111, _mainAchievementFrame.Achievement.Description)));
                builder.CloseComponent();
            }
            // Closes the overlay, then the hexagon container opened before the miniatures.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n        ");

            // Frame name
            builder.OpenComponent<CytavanPlainText>(113);
            builder.AddComponentParameter(114, "Class", "frame-name");
            builder.AddComponentParameter(115, "Typo", Typo.body2);
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(content =>
                content.AddContent(117, (string)_localizer[_mainAchievementFrame.FrameName])));
            builder.CloseComponent();
            builder.CloseElement();
            // Closes the name wrapper and then the outer container opened at the top.
            builder.CloseElement();
        }
    }
}
