/*
 * Shows a signed-in user the latest updates for their games as a paged table. On start it loads
 * the platform list and the full update list once, keeps the full list in memory, and takes a
 * one-page slice of it with GeneralService.Pagination. The render tree is built by hand: a title,
 * three navigation tabs, then either a data grid of the current slice or an empty state. Clicks in
 * cells open the game details page or toggle a favorite. The pager calls ChangePage, which
 * replaces the slice, and the component then renders again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytavan.Client.Services;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Pages.LatestUpdatesPages
{
    [Authorize]
    [Route("/latestupdates/your-games")]
    public class YourLatestUpdates : ComponentBase
    {
        #region Injected Services
        [Inject]
        private IGameClientService _gameClientService { get; init; }

        [Inject]
        private NavigationManager _navManger { get; init; }

        /// <summary>
        /// Supplies all visible text; each indexer result is a LocalizedString and is cast to
        /// string before it is passed to a component.
        /// </summary>
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private IJSRuntime _jsRuntime { get; init; }
        #endregion

        #region Properties
        /// <summary>
        /// The full result list from the service and the source of every page; the grid never reads
        /// it directly.
        /// </summary>
        private List<GameExploreSearchResultDto> _gameExploreSearchResultDtos { get; set; } = new();
        /// <summary>
        /// Lookup table for GetIconUri, so it must be filled before any platform cell renders.
        /// </summary>
        private List<GamePlatformDto> _gamePlatforms { get; set; } = new();
        /// <summary>
        /// Only the rows of the current page; BuildRenderTree uses its count to choose between the
        /// grid and the empty state.
        /// </summary>
        private List<GameExploreSearchResultDto> _gameExploreSearchDisplayList { get; set; } = new();
        private int _resultCount = 0;
        /// <summary>
        /// Set from the out values of Pagination in ChangePage and passed to the pager as Count and
        /// Selected.
        /// </summary>
        private int _pageCount { get; set; }
        private int _currentPage { get; set; }
        public long _gameId = 0;
        #endregion

        #region LifeCycle Methods
        /// <summary>
        /// Platforms load before the update list, and the display list is filled only at the end by
        /// ChangePage. Until then the list is empty, so any render during the awaits shows the
        /// empty state and never calls GetIconUri against an unloaded platform list.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            var filterModel = await _gameClientService.GameExploreFilterAsync();
            _gamePlatforms = filterModel.GamePlatforms;
            _gameExploreSearchResultDtos = await _gameClientService.GetLatestUpdatesAsync(LatestUpdatesLists.YourGames);
            // Starts at page 1 through the default argument.
            ChangePage();
        }
        #endregion

        #region Component Methods
        /// <summary>
        /// Sends the toggled value to the service before flipping the local flag, so if the call
        /// throws, the star stays as it was. For example, IsFavorite false sends true, then the
        /// flag becomes true and the cell renders star-filled-icon on the next render, which the
        /// event callback triggers.
        /// </summary>
        async Task FavoriteClick(GameExploreSearchResultDto gameExploreSearchResultDto)
        {
            await _gameClientService.SetIsFavorite(_jsRuntime, gameExploreSearchResultDto.Id, !gameExploreSearchResultDto.IsFavorite);
            gameExploreSearchResultDto.IsFavorite = !gameExploreSearchResultDto.IsFavorite;
        }

        /// <summary>
        /// Counts the full list again on each call and asks Pagination for the slice of the
        /// requested page at GameExploreConstants.PageSize. The page count and the current page
        /// that Pagination returns go to the pager, so the pager shows what Pagination decided and
        /// not the raw argument.
        /// </summary>
        private void ChangePage(int page = 1)
        {
            _resultCount = _gameExploreSearchResultDtos.Count;
            _gameExploreSearchDisplayList = GeneralService.Pagination(_gameExploreSearchResultDtos, page, GameExploreConstants.PageSize, _resultCount, out int pageCount, out int currentPage).ToList();
            _pageCount = pageCount;
            _currentPage = currentPage;
        }

        /// <summary>
        /// Returns the IconUri of the first platform whose Id matches, so with duplicate ids the
        /// first one wins. If no platform matches, First throws InvalidOperationException while the
        /// cell renders.
        /// </summary>
        private string GetIconUri(long id)
        {
            var platform = _gamePlatforms.Where(gp => gp.Id == id);
            return platform.Select(gp => gp.IconUri).First();
        }

        private void OpenGame(long gameId)
        {
            _navManger.NavigateTo($"/game-details/{gameId}");
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor's diff can match frames between
        /// renders. Each nested RenderFragment starts its own numbering from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", (string)_localizer["latest_games_pagetitle"]);
            builder.CloseComponent();

            builder.OpenElement(2, "div");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "latest-updates-title-wrapper");
            builder.OpenComponent<CytavanPlainText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.h2);
            builder.AddComponentParameter(7, "Style", "color: var(--primary-color)");
            builder.AddComponentParameter(8, "Class", "mb-3");
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenElement(0, "b");
                title.AddContent(1, (string)_localizer["general_last_new_games_lbl"]);
                title.CloseElement();
            }));
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(10);
            builder.AddComponentParameter(11, "Typo", Typo.inherit);
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(subtitle =>
            {
                // MarkupString makes the localized subtitle render as raw HTML rather than escaped
                // text.
                subtitle.AddContent(0, new MarkupString((string)_localizer["latest_updates_subtitle"]));
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudPaper>(13);
            builder.AddComponentParameter(14, "Elevation", 0);
            builder.AddComponentParameter(15, "Class", "pa-2 support-container__support-help-box");
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)RenderNavigation);
            builder.CloseComponent();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "game-explore-container");
            builder.OpenElement(19, "div");
            // The table wrapper gets "empty" when there are no rows and "pb-5" otherwise, on the
            // same element that holds the grid or the empty state.
            builder.AddAttribute(20, "class", "game-table " + (_gameExploreSearchDisplayList.Count == 0 ? "empty" : "pb-5"));
            if (_gameExploreSearchDisplayList.Count > 0)
            {
                // The grid gets only the current slice, with RowsPerPage equal to the page size,
                // so it shows the whole slice. Real paging happens in ChangePage through the
                // custom PagerContent.
                builder.OpenComponent<MudDataGrid<GameExploreSearchResultDto>>(21);
                builder.AddComponentParameter(22, "Elevation", 0);
                builder.AddComponentParameter(23, "Items", _gameExploreSearchDisplayList);
                builder.AddComponentParameter(24, "Filterable", false);
                builder.AddComponentParameter(25, "SortMode", SortMode.None);
                builder.AddComponentParameter(26, "RowsPerPage", GameExploreConstants.PageSize);
                builder.AddComponentParameter(27, "Columns", (RenderFragment)RenderColumns);
                builder.AddComponentParameter(28, "PagerContent", (RenderFragment)RenderPager);
                builder.CloseComponent();
            }
            else
            {
                // Passes sequence 29 so the empty-state region stays distinct from the grid frames
                // that come before it.
                RenderEmptyState(builder, 29);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds three tabs linking to the update pages. Only the first gets the active class,
        /// because this component is the your-games page.
        /// </summary>
        private void RenderNavigation(RenderTreeBuilder paper)
        {
            paper.OpenComponent<MudGrid>(0);
            paper.AddComponentParameter(1, "Spacing", 1);
            paper.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
            {
                AddNavigationItem(grid, 0, "/latestupdates/your-games", "latest_updates_your_games", "support-container__support-help-box__active-child");
                AddNavigationItem(grid, 1, "/latestupdates/versions", "latest_updates_versions", null);
                AddNavigationItem(grid, 2, "/latestupdates/games", "latest_updates_games", null);
            }));
            paper.CloseComponent();
        }

        /// <summary>
        /// The region scopes the inner sequence numbers 0 to 4, so several calls can reuse them
        /// when the caller gives each a distinct sequence. xs=4 gives each item a third of
        /// MudGrid's 12 columns, so all three fit on one row.
        /// </summary>
        private void AddNavigationItem(RenderTreeBuilder grid, int sequence, string href, string labelKey, string textClass)
        {
            grid.OpenRegion(sequence);
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "xs", 4);
            grid.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(0, "a");
                item.AddAttribute(1, "href", href);
                item.OpenComponent<CytavanPlainText>(2);
                // With a null textClass the Class parameter is not set at all, so CytavanPlainText
                // keeps its own default.
                if (textClass != null)
                {
                    item.AddComponentParameter(3, "Class", textClass);
                }
                item.AddComponentParameter(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(0, "b");
                    text.AddContent(1, (string)_localizer[labelKey]);
                    text.CloseElement();
                }));
                item.CloseComponent();
                item.CloseElement();
            }));
            grid.CloseComponent();
            grid.CloseRegion();
        }

        /// <summary>
        /// Adds six template columns in order. The name column has an empty title.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder columns)
        {
            AddColumn(columns, 0, (string)_localizer["header_games"], CoverCell);
            AddColumn(columns, 1, "", NameCell);
            AddColumn(columns, 2, (string)_localizer["latest_updates_version_column_header"], VersionCell);
            AddColumn(columns, 3, (string)_localizer["favorite_games"], FavoriteCell);
            AddColumn(columns, 4, (string)_localizer["platforms"], PlatformsCell);
            AddColumn(columns, 5, (string)_localizer["game_explore_updated"], UpdatedCell);
        }

        /// <summary>
        /// Each column is wrapped in its own region so that its sequences 0 to 2 do not clash with
        /// the other columns.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string title, RenderFragment<CellContext<GameExploreSearchResultDto>> cellTemplate)
        {
            columns.OpenRegion(sequence);
            columns.OpenComponent<TemplateColumn<GameExploreSearchResultDto>>(0);
            columns.AddComponentParameter(1, "Title", title);
            columns.AddComponentParameter(2, "CellTemplate", cellTemplate);
            columns.CloseComponent();
            columns.CloseRegion();
        }

        /// <summary>
        /// Shows the cover inside a tooltip with game-pass text. Clicking the image opens the game,
        /// and a sibling div gets a game-pass class computed from the same start and end dates.
        /// </summary>
        private RenderFragment CoverCell(CellContext<GameExploreSearchResultDto> context) => cell =>
        {
            var game = context.Item;
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "game-cover-wrapper");
            cell.OpenComponent<MudTooltip>(2);
            cell.AddComponentParameter(3, "Text", GamePassDisplayHelper.GetTooltipText(_localizer, game.GamePassStartDate, game.GamePassEndDate));
            cell.AddComponentParameter(4, "Placement", Placement.Right);
            cell.AddComponentParameter(5, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudImage>(0);
                tooltip.AddComponentParameter(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(game.Id)));
                tooltip.AddComponentParameter(2, "Src", game.CoverUri);
                tooltip.AddComponentParameter(3, "Width", (int?)100);
                tooltip.AddComponentParameter(4, "Height", (int?)50);
                tooltip.AddComponentParameter(5, "Class", "rounded");
                tooltip.CloseComponent();
                tooltip.OpenElement(6, "div");
                tooltip.AddAttribute(7, "class", GamePassDisplayHelper.GetClassName(game.GamePassStartDate, game.GamePassEndDate));
                tooltip.CloseElement();
            }));
            cell.CloseComponent();
            cell.CloseElement();
        };

        /// <summary>
        /// The name and version cells share AddGameLinkCell and differ only in their CSS classes
        /// and the field they show.
        /// </summary>
        private RenderFragment NameCell(CellContext<GameExploreSearchResultDto> context) => cell =>
            AddGameLinkCell(cell, "font-white d-flex align-center common-cls", context.Item.Id, context.Item.Name);

        private RenderFragment VersionCell(CellContext<GameExploreSearchResultDto> context) => cell =>
            AddGameLinkCell(cell, "text-hover-class d-flex align-center justify-center common-cls", context.Item.Id, context.Item.Version);

        /// <summary>
        /// Updated is nullable. A null value passes null content, so the cell is empty but still
        /// clickable.
        /// </summary>
        private RenderFragment UpdatedCell(CellContext<GameExploreSearchResultDto> context) => cell =>
        {
            var updated = context.Item.Updated;
            AddGameLinkCell(cell, "text-hover-class d-flex align-center justify-center common-cls", context.Item.Id,
                updated.HasValue ? GeneralService.ToHumanReadableString(updated.Value, _localizer) : null);
        };

        /// <summary>
        /// Renders a clickable div whose content is shown as text through AddContent; null content
        /// renders nothing. The lambda captures gameId, so each row opens its own game.
        /// </summary>
        private void AddGameLinkCell(RenderTreeBuilder cell, string cssClass, long gameId, object content)
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", cssClass);
            cell.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(gameId)));
            cell.AddContent(3, content);
            cell.CloseElement();
        }

        /// <summary>
        /// A game that is not Active returns before adding any frame, so it gets neither the star
        /// nor the installed icon. Otherwise the star class follows IsFavorite, and the installed
        /// icon is added after the star.
        /// </summary>
        private RenderFragment FavoriteCell(CellContext<GameExploreSearchResultDto> context) => cell =>
        {
            var game = context.Item;
            if (game.GameStatus != GameStatus.Active)
            {
                return;
            }

            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", game.IsFavorite ? "icon-favorite star-filled-icon" : "icon-favorite star-empty-icon");
            cell.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FavoriteClick(game)));
            cell.CloseElement();

            // The installed icon is independent of favorite state and appears next to the star for
            // any installed active game.
            if (game.IsInstalled)
            {
                cell.AddMarkupContent(3, "<div class=\"icon-favorite game-installed-icon\"></div>");
            }
        };

        /// <summary>
        /// A null PlatformIds is treated as an empty list. Each id becomes one div whose icon URI
        /// is used as a CSS mask image, so [1, 2] gives two icon divs looked up through GetIconUri.
        /// The loop reuses sequences 3 to 5, which Blazor's diff allows.
        /// </summary>
        private RenderFragment PlatformsCell(CellContext<GameExploreSearchResultDto> context) => cell =>
        {
            var game = context.Item;
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "platforms-div d-flex align-center justify-center common-cls");
            cell.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(game.Id)));
            foreach (long platformId in game.PlatformIds ?? new List<long>())
            {
                string iconUri = GetIconUri(platformId);
                cell.OpenElement(3, "div");
                cell.AddAttribute(4, "class", "icon-cls");
                cell.AddAttribute(5, "style", "mask-image: url(" + iconUri + "); -webkit-mask-image:url(" + iconUri + ");");
                cell.CloseElement();
            }
            cell.CloseElement();
        };

        /// <summary>
        /// Selected and Count come from the last ChangePage call. SelectedChanged calls ChangePage
        /// with the chosen page, and the event callback renders again so the grid shows the new
        /// slice.
        /// </summary>
        private void RenderPager(RenderTreeBuilder pager)
        {
            pager.OpenComponent<MudPagination>(0);
            pager.AddComponentParameter(1, "Rectangular", true);
            pager.AddComponentParameter(2, "BoundaryCount", 3);
            pager.AddComponentParameter(3, "Selected", _currentPage);
            pager.AddComponentParameter(4, "MiddleCount", 3);
            pager.AddComponentParameter(5, "Count", _pageCount);
            pager.AddComponentParameter(6, "SelectedChanged", EventCallback.Factory.Create<int>(this, page => ChangePage(page)));
            pager.AddComponentParameter(7, "BeforeIcon", "client-pagination-back-arrow-icon");
            pager.AddComponentParameter(8, "NextIcon", "client-pagination-forward-arrow-icon");
            pager.CloseComponent();
        }

        /// <summary>
        /// Everything is inside a region at the caller's sequence, so its own numbers 0 to 20 stay
        /// local. The heading text is rendered as raw HTML through MarkupString, and the button
        /// links to /game-explore.
        /// </summary>
        private void RenderEmptyState(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column align-center pa-12");
            builder.AddMarkupContent(2, "<div class=\"favorite-circle-icon-container\"><div class=\"favorite-circle-icon\"></div></div>");

            builder.OpenComponent<CytavanPlainText>(3);
            builder.AddComponentParameter(4, "Class", "mt-6");
            builder.AddComponentParameter(5, "Typo", Typo.h3);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(0, new MarkupString((string)_localizer["latest_update_favorite_installed_text1"]));
            }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(7);
            builder.AddComponentParameter(8, "Class", "mt-4");
            builder.AddComponentParameter(9, "Typo", Typo.button);
            builder.AddComponentParameter(10, "Style", "color: var(--grey-color);");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(0, (string)_localizer["latest_update_favorite_installed_text2"]);
            }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanButton>(12);
            builder.AddComponentParameter(13, "Text", (string)_localizer["explore_games_header1"]);
            builder.AddComponentParameter(14, "TextColor", "var(--tertiary-btn-color)");
            builder.AddComponentParameter(15, "IsClient", true);
            builder.AddComponentParameter(16, "IconClass", "game-pad-icon");
            builder.AddComponentParameter(17, "Class", "game-explore-button mt-8");
            builder.AddComponentParameter(18, "Variant", Variant.Outlined);
            builder.AddComponentParameter(19, "Color", MudBlazor.Color.Surface);
            builder.AddComponentParameter(20, "Href", "/game-explore");
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
    }
}
