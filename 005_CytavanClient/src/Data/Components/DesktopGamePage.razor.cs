/*
 * Renders one game tile as a link to the game's details page, wrapped in a MudBlazor tooltip that
 * shows game pass text from GamePassDisplayHelper. The card body is built separately and handed to
 * the tooltip as child content. It shows the cover image, an optional recently-updated notice, the
 * cheat count, an installed marker, a favourite toggle, a game pass badge class and, when
 * ShowGameName is set, the game name. The favourite toggle saves through IGameClientService, flips
 * the tile's own Game object and then reports that same instance through FavoriteChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Models;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Localization;
using Cytavan.Models;
using Cytavan.Models.Cheats;
using Cytavan.Models.Constants;
using System.Threading.Tasks;

namespace Cytavan.Client.Data.Components
{
    public class CytavanGameCardClient : ComponentBase
    {
        /// <summary>
        /// Window in days, inclusive, for the notification badge; it is compared against the
        /// fractional TotalDays in IsRecentlyUpdated.
        /// </summary>
        private const int RecentlyUpdatedDays = 7;
        /// <summary>
        /// Scoped-CSS attribute added with no value to every rendered element so the component's
        /// isolated stylesheet selectors match them; raw markup strings must carry it by hand.
        /// </summary>
        private const string CssScope = "b-ykduthj0yd";

        [Inject] private IStringLocalizer _localizer { get; init; } = null!;
        [Inject] private IGameClientService _gameClientService { get; init; } = null!;
        [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
        [Parameter] public bool ShowGameName { get; set; } = true;
        [Parameter] public GameTileClientDto Game { get; set; } = null!;
        [Parameter] public EventCallback<GameTileClientDto> FavoriteChanged { get; set; }

        /// <summary>
        /// Sends the negated flag to the service before touching local state, so if that call
        /// throws, the tile keeps its old value and FavoriteChanged is not raised. Only after it
        /// returns is Game.IsFavorite flipped in place and the same object passed to the parent.
        /// </summary>
        private async Task FavoriteClick()
        {
            await _gameClientService.SetIsFavorite(_jsRuntime, Game.Id, !Game.IsFavorite);

            Game.IsFavorite = !Game.IsFavorite;
            await FavoriteChanged.InvokeAsync(Game);
        }

        /// <summary>
        /// True only when a last-updated time exists, the game is not retired, and at most seven
        /// days have passed. Example: an update 3.2 days ago gives 3.2 &lt;= 7, so true; 7.5 days
        /// gives false. The subtraction uses DateTime.UtcNow, so the stored value is read as UTC.
        /// </summary>
        private bool IsRecentlyUpdated()
        {
            if (!Game.LastUpdated.HasValue || Game.IsRetired)
            {
                return false;
            }

            var timeSince = DateTime.UtcNow - Game.LastUpdated.Value;
            return timeSince.TotalDays <= RecentlyUpdatedDays;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A version id switches to the versioned route and appends the override flag. For Id
            // 12, VersionId 5 and override true this yields
            // /game-details/12/version/5?override=True, since a bool interpolates as True or
            // False.
            var detailsUri = Game.VersionId.HasValue
                ? $"/game-details/{Game.Id}/version/{Game.VersionId.Value}?override={Game.OverrideActiveGame}"
                : $"/game-details/{Game.Id}";

            // Sequence numbers are constant per call site so Blazor's diff can match frames
            // between renders.
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "href", detailsUri);
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<MudTooltip>(3);
            builder.AddComponentParameter(4, "Text", GamePassDisplayHelper.GetTooltipText(_localizer, Game.GamePassStartDate, Game.GamePassEndDate));
            builder.AddComponentParameter(5, "Placement", Placement.Right);
            // The method group converts to a RenderFragment, so the tooltip renders the whole card
            // body as its child and hovering anywhere on the card shows it.
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)BuildCardContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildCardContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "game-card-container");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "game-card-content-wrapper");
            builder.AddAttribute(12, CssScope);

            builder.OpenElement(13, "img");
            builder.AddAttribute(14, "src", Game.CoverUri);
            builder.AddAttribute(15, "class", "game-card-image");
            builder.AddAttribute(16, CssScope);
            builder.CloseElement();

            // Evaluated at render time, so the notice only disappears after seven days once the
            // tile renders again.
            if (IsRecentlyUpdated())
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "game-card-notification-wrapper");
                builder.AddAttribute(19, CssScope);
                builder.OpenComponent<CytavanPlainText>(20);
                builder.AddComponentParameter(21, "Typo", Typo.inherit);
                builder.AddComponentParameter(22, "Class", "game-card-notification-text");
                builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(24, (string)_localizer["game_card_notification_text"])));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "game-card-symbols-wrapper");
            builder.AddAttribute(27, CssScope);

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "game-card-text");
            builder.AddAttribute(30, CssScope);
            // Shows the count, a space and the localized codes word as three separate text frames.
            builder.AddContent(31, Game.CheatCount);
            builder.AddContent(32, " ");
            builder.AddContent(33, (string)_localizer["game_tile_codes_word"]);
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "game-card-icons");
            builder.AddAttribute(37, CssScope);

            // The installed marker is emitted as raw markup, so the scope attribute is
            // interpolated into the string instead of being added through the builder.
            if (Game.IsInstalled)
            {
                builder.AddMarkupContent(38, $"<div class=\"client-cytavan-game-card-icon client-cytavan-game-card-installed-icon\" {CssScope}></div>");
            }

            if (Game.IsFavorite)
            {
                // Both favourite branches wrap the icon in a div that stops propagation and
                // prevents the default click, so clicking the icon toggles the favourite without
                // following the surrounding link.
                builder.OpenElement(39, "div");
                builder.AddEventStopPropagationAttribute(40, "onclick", true);
                builder.AddEventPreventDefaultAttribute(41, "onclick", true);
                builder.AddAttribute(42, CssScope);
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "client-cytavan-game-card-icon client-cytavan-game-card-favourite-icon");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FavoriteClick));
                builder.AddAttribute(46, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Same structure as the favourite branch with its own sequence numbers and the
                // unfavourite icon class; both call FavoriteClick, which negates the current
                // value.
                builder.OpenElement(47, "div");
                builder.AddEventStopPropagationAttribute(48, "onclick", true);
                builder.AddEventPreventDefaultAttribute(49, "onclick", true);
                builder.AddAttribute(50, CssScope);
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "client-cytavan-game-card-icon client-cytavan-game-card-unfavourite-icon");
                builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FavoriteClick));
                builder.AddAttribute(54, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(56, "div");
            // Only the class name, chosen from the game pass start and end dates, carries the
            // badge; the div has no content.
            builder.AddAttribute(57, "class", GamePassDisplayHelper.GetClassName(Game.GamePassStartDate, Game.GamePassEndDate));
            builder.AddAttribute(58, CssScope);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The title row is optional so callers can show the card without the name below it.
            if (ShowGameName)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "title-text-wrapper");
                builder.AddAttribute(61, CssScope);
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "title-text");
                builder.AddAttribute(64, CssScope);
                builder.AddContent(65, Game.Name);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
