/*
 * Loads the platform list and the new-games latest-updates list once at initialization, then pages
 * that list in memory and renders it through a hand-built render tree. OnInitializedAsync fills
 * the full result list and the platform list, then calls ChangePage to cut the first page into the
 * display list. BuildRenderTree renders a title, three section links and, only when the display
 * list has items, a MudDataGrid whose columns and pager come from BuildColumns and BuildPager.
 * When the pager's selection changes, ChangePage runs again and replaces the display list and page
 * fields that the grid and pager read on the next render. Platform icons in the grid are resolved
 * through GetIconUri against the loaded platform list.
 */
namespace Cytavan.Client.Pages.LatestUpdatesPages;

using Data.Components;
using Data.Constants;
using Data.Enums;
using Data.Objects;
using FrontendComponents.Components;
using Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Game;
using Services;
using Services.Interfaces;

[Authorize]
[Route("/latestupdates/games")]
public class NewGameUpdates : ComponentBase
{
    /// <summary>
    /// Full, unpaged result list from the service; ChangePage slices it into the display list and
    /// never changes it.
    /// </summary>
    private List<GameExploreSearchResultDto> _gameExploreSearchResultDtos { get; set; } =
        [];

    /// <summary>
    /// Platforms from the explore filter; GetIconUri looks up icons here by id.
    /// </summary>
    private List<GamePlatformDto> _gamePlatforms { get; set; } = [];

    /// <summary>
    /// The current page's slice that the grid shows; while it is empty the grid is not rendered and
    /// the table container gets the "empty" class.
    /// </summary>
    private List<GameExploreSearchResultDto> _gameExploreSearchDisplayList { get; set; } =
        [];

    /// <summary>
    /// Size of the full list, reset on every ChangePage and passed to Pagination.
    /// </summary>
    private int _resultCount;

    public long _gameId;

    [Inject] private IGameClientService _gameClientService { get; init; } = null!;

    [Inject] private NavigationManager _navManger { get; init; } = null!;

    [Inject] private IStringLocalizer _localizer { get; init; } = null!;

    /// <summary>
    /// Filled from Pagination's out values and handed to MudPagination as Count, so the pager
    /// follows the last ChangePage call.
    /// </summary>
    private int _pageCount { get; set; }

    private int _currentPage { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Platforms are loaded before the results so GetIconUri has data by the time any grid cell
        // renders.
        var gameFilter = await _gameClientService.GameExploreFilterAsync();
        _gamePlatforms = gameFilter.GamePlatforms;
        _gameExploreSearchResultDtos =
            await _gameClientService.GetLatestUpdatesAsync(LatestUpdatesLists.NewGames);
        // Until this runs the display list is empty, so any render during the awaits above shows
        // no grid.
        ChangePage();
    }

    /// <summary>
    /// Defaults to page 1 for the first load; afterwards the pager passes the page the user picked.
    /// </summary>
    private void ChangePage(int page = 1)
    {
        _resultCount = _gameExploreSearchResultDtos.Count;
        _gameExploreSearchDisplayList = GeneralService.Pagination(
            _gameExploreSearchResultDtos,
            page,
            GameExploreConstants.PageSize,
            _resultCount,
            out var pageCount,
            out var currentPage).ToList();
        _pageCount = pageCount;
        _currentPage = currentPage;
    }

    /// <summary>
    /// First throws when no platform has the id, so every id in a game's PlatformIds has to be in
    /// the platform list.
    /// </summary>
    private string GetIconUri(long id) =>
        _gamePlatforms
            .Where(gp => gp.Id == id)
            .Select(gp => gp.IconUri)
            .First();

    private void OpenGame(long gameId) => _navManger.NavigateTo($"/game-details/{gameId}");

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders; each
    /// nested RenderFragment gets its own builder and starts again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", _localizer["latest_games_pagetitle"].Value);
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
            title.AddContent(1, _localizer["general_last_new_games_lbl"].Value);
            title.CloseElement();
        }));
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.inherit);
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(subtitle =>
            subtitle.AddContent(0, new MarkupString(_localizer["latest_updates_subtitle"].Value))));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudPaper>(13);
        builder.AddComponentParameter(14, "Elevation", 0);
        builder.AddComponentParameter(15, "Class", "pa-2 support-container__support-help-box");
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(0);
            paper.AddComponentParameter(1, "Spacing", 1);
            paper.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
            {
                AddSectionLink(grid, 0, "/latestupdates/your-games", "latest_updates_your_games");
                AddSectionLink(grid, 1, "/latestupdates/versions", "latest_updates_versions");
                // Only the link to this page's own route gets the active class.
                AddSectionLink(grid, 2, "/latestupdates/games", "latest_updates_games",
                    "support-container__support-help-box__active-child");
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "game-explore-container");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class",
            "game-table " + (_gameExploreSearchDisplayList.Count == 0 ? "empty" : "pb-5"));
        // The grid is skipped when there is nothing to show, so it never renders with an empty
        // Items list.
        if (_gameExploreSearchDisplayList.Count > 0)
        {
            builder.OpenComponent<MudDataGrid<GameExploreSearchResultDto>>(21);
            builder.AddComponentParameter(22, "Elevation", 0);
            builder.AddComponentParameter(23, "Items", _gameExploreSearchDisplayList);
            builder.AddComponentParameter(24, "Filterable", false);
            builder.AddComponentParameter(25, "SortMode", SortMode.None);
            // Items is already a single page, and RowsPerPage matches the slice size, so the
            // grid's own paging shows exactly that slice.
            builder.AddComponentParameter(26, "RowsPerPage", GameExploreConstants.PageSize);
            builder.AddComponentParameter(27, "Columns", new RenderFragment(BuildColumns));
            builder.AddComponentParameter(28, "PagerContent", new RenderFragment(BuildPager));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The region gives each call its own sequence space, so the literal numbers inside do not
    /// collide across the three calls made on one builder.
    /// </summary>
    private void AddSectionLink(RenderTreeBuilder builder, int sequence, string href, string textKey,
        string? cssClass = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 4);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenElement(0, "a");
            item.AddAttribute(1, "href", href);
            item.OpenComponent<CytavanPlainText>(2);
            // Class is set only when one is given; otherwise CytavanPlainText keeps its own
            // default.
            if (cssClass != null)
            {
                item.AddComponentParameter(3, "Class", cssClass);
            }
            item.AddComponentParameter(4, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(0, "b");
                text.AddContent(1, _localizer[textKey].Value);
                text.CloseElement();
            }));
            item.CloseComponent();
            item.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps one TemplateColumn in a region, for the same reason as AddSectionLink, so each
    /// column's inner numbers stay separate.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string title,
        RenderFragment<CellContext<GameExploreSearchResultDto>> cellTemplate)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TemplateColumn<GameExploreSearchResultDto>>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "CellTemplate", cellTemplate);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        // Each template takes the row's CellContext and returns the fragment for that cell;
        // context.Item is the game of that row.
        AddColumn(builder, 0, _localizer["header_games"].Value, context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "game-cover-wrapper");
            cell.OpenComponent<MudTooltip>(2);
            cell.AddComponentParameter(3, "Text",
                GamePassDisplayHelper.GetTooltipText(_localizer, context.Item.GamePassStartDate,
                    context.Item.GamePassEndDate));
            cell.AddComponentParameter(4, "Placement", Placement.Top);
            cell.AddComponentParameter(5, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenElement(0, "span");
                // The click target is the span around the cover and its status div, not the
                // tooltip itself.
                tooltip.AddAttribute(1, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(context.Item.Id)));
                tooltip.OpenComponent<MudImage>(2);
                tooltip.AddComponentParameter(3, "Src", context.Item.CoverUri);
                tooltip.AddComponentParameter(4, "Width", (int?)100);
                tooltip.AddComponentParameter(5, "Height", (int?)50);
                tooltip.AddComponentParameter(6, "Class", "rounded");
                tooltip.CloseComponent();
                tooltip.CloseElement();
                tooltip.OpenElement(7, "div");
                // The status div gets a class from the game-pass start and end dates; it has no
                // content of its own.
                tooltip.AddAttribute(8, "class",
                    GamePassDisplayHelper.GetClassName(context.Item.GamePassStartDate,
                        context.Item.GamePassEndDate));
                tooltip.CloseElement();
            }));
            cell.CloseComponent();
            cell.CloseElement();
        });

        // Empty title, so the name column has no header text.
        AddColumn(builder, 1, "", context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "font-white d-flex align-center common-cls");
            // Every cell in a row navigates to the same details page, so the whole row acts as one
            // link.
            cell.AddAttribute(2, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(context.Item.Id)));
            cell.AddContent(3, context.Item.Name);
            cell.CloseElement();
        });

        AddColumn(builder, 2, _localizer["number_of_codes"].Value, context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class",
                "font-green text-hover-class d-flex align-center justify-center common-cls");
            cell.AddAttribute(2, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(context.Item.Id)));
            // The count, two spaces and the localized word are written as three separate text
            // frames.
            cell.AddContent(3, context.Item.CheatCount);
            cell.AddContent(4, "  ");
            cell.AddContent(5, _localizer["game_tile_codes_word"].Value);
            cell.CloseElement();
        });

        AddColumn(builder, 3, _localizer["platforms"].Value, context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "platforms-div d-flex align-center justify-center common-cls");
            cell.AddAttribute(2, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(context.Item.Id)));
            // A null PlatformIds is treated as empty, so the cell still renders with no icons.
            foreach (var platformId in context.Item.PlatformIds ?? new List<long>())
            {
                cell.OpenElement(3, "div");
                cell.AddAttribute(4, "class", "icon-cls");
                // The same icon URI is used for the standard and the -webkit- mask-image
                // properties, so GetIconUri runs twice per icon.
                cell.AddAttribute(5, "style",
                    "mask-image: url(" + GetIconUri(platformId) + "); -webkit-mask-image:url(" +
                    GetIconUri(platformId) + ");");
                cell.CloseElement();
            }
            cell.CloseElement();
        });

        AddColumn(builder, 4, _localizer["game_explore_updated"].Value, context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGame(context.Item.Id)));
            cell.AddAttribute(2, "class", "text-hover-class d-flex align-center justify-center common-cls");
            var updated = context.Item.Updated;
            cell.AddContent(3,
                updated.HasValue ? GeneralService.ToHumanReadableString(updated.Value, _localizer) : null);
            cell.CloseElement();
        });
    }

    private void BuildPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPagination>(0);
        builder.AddComponentParameter(1, "Rectangular", true);
        builder.AddComponentParameter(2, "BoundaryCount", 3);
        // Selected and Count come from the fields ChangePage sets, so the pager shows the page it
        // last produced.
        builder.AddComponentParameter(3, "Selected", _currentPage);
        builder.AddComponentParameter(4, "MiddleCount", 3);
        builder.AddComponentParameter(5, "Count", _pageCount);
        builder.AddComponentParameter(6, "SelectedChanged",
            EventCallback.Factory.Create<int>(this, new Action<int>(ChangePage)));
        builder.AddComponentParameter(7, "BeforeIcon", "client-pagination-back-arrow-icon");
        builder.AddComponentParameter(8, "NextIcon", "client-pagination-forward-arrow-icon");
        builder.CloseComponent();
    }
}
