/*
 * Builds the authorized game-explore page by hand in a render tree, without markup. On first
 * initialization it loads the filter choices (categories and platforms) and one overview object
 * whose game lists fill the tile grids. The game and cheat totals for the header are reloaded each
 * time parameters are set. A sort, platform and category filter collects choices into the
 * selection fields, and applying it turns them into a full page load of the search route. The sync
 * button runs the crawler, records an analytics event with the number of found games, and then
 * moves to the installed-games page.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Chips;
using Cytavan.FrontendComponents.Components.Filter;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.Client.Pages.GamePages;

[Authorize]
[Route("/game-explore")]
public class GameExplore : ComponentBase
{
    /// <summary>
    /// Added as an attribute with no value to nearly every element and to the view-all link, so
    /// that the page's scoped style rules match them.
    /// </summary>
    private const string CssScope = "b-l5y1qh53es";

    /// <summary>
    /// Bound two-way to the platform filter tab. The filter can set it to null, so every reader
    /// checks for null first.
    /// </summary>
    private ICollection<GamePlatformDto>? _platformSelected = Array.Empty<GamePlatformDto>();
    private ICollection<GameCategoryDto>? _genreSelected = Array.Empty<GameCategoryDto>();
    /// <summary>
    /// Holds the single chosen sort; TopGames is the default and is restored by Clear. Only the
    /// first element is ever read.
    /// </summary>
    private ICollection<GameSearchSort>? _sortsSelected = [GameSearchSort.TopGames];
    /// <summary>
    /// Set by the component reference capture while rendering, so it is unusable until the first
    /// render has finished.
    /// </summary>
    private CytavanFilter _filter = null!;
    /// <summary>
    /// Filled only by GetGames and kept between calls. If the genre selection becomes null, the ids
    /// from the last apply are still sent.
    /// </summary>
    private List<string>? _genreIds;
    private List<string>? _platformIds;
    /// <summary>
    /// Collects display names on each apply and is never cleared, so names add up across applies.
    /// </summary>
    private readonly List<string> _selectedItems = [];
    private double _gameCount;
    private double _cheatCount;
    private bool _isSyncingGames;
    private int _installedGamesCount;
    private GameCrawlResultDto? _gameCrawlResult;

    [Inject] private IGameClientService _gameClientService { get; init; } = null!;
    [Inject] private NavigationManager _navManger { get; init; } = null!;
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private GameCrawler _gameCrawler { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    /// <summary>
    /// Read from the "sf" query value; when true, the filter opens right after the first render.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "sf")]
    public bool ShowFilter { get; set; }
    private List<GameCategoryDto>? _gameCategories { get; set; } = [];
    private List<GamePlatformDto>? _gamePlatforms { get; set; } = [];
    private string? _searchStr { get; set; }
    private int _platformCount
    {
        // A null selection counts as zero, so clearing the filter never throws here.
        get => _platformSelected?.Count ?? 0;
    }
    private int _genreCount
    {
        get => _genreSelected?.Count ?? 0;
    }
    private int _selectionCount
    {
        // Drives the badge count on the filter; the sort choice is not included. For example, two
        // platforms and one category give 3.
        get => _platformCount + _genreCount;
    }
    private List<GameTileClientDto>? _topGames { get; set; } = [];
    private List<GameTileClientDto>? _favouriteGames { get; set; } = [];
    private List<GameTileClientDto>? _latestGames { get; set; } = [];
    private List<GameTileClientDto>? _installedGames { get; set; } = [];
    private List<GameTileClientDto>? _freeGames { get; set; } = [];
    private GameExploreDefaultOverviewDto? _gameExploreDefaultOverviewDto { get; set; }
    /// <summary>
    /// Runs once per component instance; the two service calls are awaited one after the other.
    /// Every null list from the overview is replaced by an empty one, because the render code calls
    /// Count, Take and foreach on them without null checks.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var gameExploreFilterTask = await _gameClientService.GameExploreFilterAsync();
        _gameCategories = gameExploreFilterTask.GameCategoryDtos;
        _gamePlatforms = gameExploreFilterTask.GamePlatforms;
        _gameExploreDefaultOverviewDto = await _gameClientService.GameExploreOverviewAsync();
        _topGames = _gameExploreDefaultOverviewDto.TopGames ?? [];
        _favouriteGames = _gameExploreDefaultOverviewDto.FavouriteGames ?? [];
        _latestGames = _gameExploreDefaultOverviewDto.LatestGames ?? [];
        _installedGames = _gameExploreDefaultOverviewDto.InstalledGames ?? [];
        _freeGames = _gameExploreDefaultOverviewDto.FreeGames ?? [];
        // Starts from the list the overview sent; a later sync replaces it with the crawler's
        // count.
        _installedGamesCount = _installedGames.Count;
    }

    /// <summary>
    /// Runs before OnInitializedAsync on the first pass and again whenever parameters (such as the
    /// "sf" query value) change. Each run refetches the totals shown in the localized header.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);
        (_gameCount, _cheatCount) = await _gameClientService.GetGamesAndCheatsCountAsync();
        // Needed because the totals come back after base.SetParametersAsync has already scheduled
        // its render.
        StateHasChanged();
    }
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Only on the first render, because _filter is null until the reference capture has run
        // during that render.
        if (firstRender && ShowFilter)
        {
            OpenFilter();
            StateHasChanged();
        }
        return base.OnAfterRenderAsync(firstRender);
    }

    private void OpenFilter()
    {
        // The null-conditional call covers the case where no filter component has been captured
        // yet.
        _filter?.Open();
    }
    /// <summary>
    /// Wired to the filter's clear button; it resets all three selections to the same values the
    /// fields start with.
    /// </summary>
    private void Clear()
    {
        _platformSelected = Array.Empty<GamePlatformDto>();
        _genreSelected = Array.Empty<GameCategoryDto>();
        _sortsSelected = [GameSearchSort.TopGames];
    }
    /// <summary>
    /// Wired to the filter's apply button and to the Enter handler. It turns the selections into
    /// ids and hands off to the search page.
    /// </summary>
    private void GetGames()
    {
        if(_genreSelected is not null)
        {
            foreach(var genre in _genreSelected)
            {
                _selectedItems.Add(genre.Name ?? string.Empty);
            }
            _genreIds = _genreSelected.Select(g => g.Id.ToString()).ToList();
        }
        if (_platformSelected is not null)
        {
            foreach (var platform in _platformSelected)
            {
                _selectedItems.Add(platform.Name ?? string.Empty);
            }
            _platformIds = _platformSelected.Select(p => p.Id.ToString()).ToList();
        }
        // A TopGames sort is the default, so only a different sort adds its name to the selected
        // items.
        if (_sortsSelected is not null && _sortsSelected.First()!=GameSearchSort.TopGames)
        {
            _selectedItems.Add(_sortsSelected.First().ToString());
        }

        // Forces a full browser load of the search route. For example, platforms with ids 3 and 7,
        // category 12, no search text and the TopGames sort give
        // "/game-explore/search?s=&p=3,7&g=12&sr=TopGames". A null list adds an empty value.
        _navManger.NavigateTo($"/game-explore/search?s={_searchStr}&p={string.Join(",", _platformIds ?? [])}&g={string.Join(",", _genreIds ?? [])}&sr={_sortsSelected?.First()}", true);
    }

    private void SearchKeydown(KeyboardEventArgs e)
    {
        // Both the main and the numeric keypad Enter key trigger the search.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            GetGames();
        }
    }

    private void GoToInstalledGames()
    {
        // Navigates inside the app without a full reload and adds a new history entry.
        _navManger.NavigateTo("/favorites/installed-games", false, false);
    }

    /// <summary>
    /// The flag disables the sync button. StateHasChanged renders that disabled state before the
    /// crawl is awaited.
    /// </summary>
    private async Task SyncInstalledGames()
    {
        _isSyncingGames = true;
        StateHasChanged();
        _gameCrawlResult = await _gameCrawler.ExecuteAsync();
        // Sends the number of found game ids as the event value. The same number then becomes the
        // installed count.
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionSyncGames, null, _gameCrawlResult.FoundGameIds.Count);
        _installedGamesCount = _gameCrawlResult.FoundGameIds.Count;
        // Waits one second so the updated count can be seen before leaving the page.
        await Task.Delay(1000);
        GoToInstalledGames();
    }

    /// <summary>
    /// Sequence numbers are fixed for each source position and reused in every loop pass, which
    /// lets the renderer match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        // The localizer result is cast to string because the parameter receives it as an object
        // and would otherwise not be a plain string.
        builder.AddComponentParameter(1, "WindowTitle", (string)_localizer["explore_games_header1"]);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, CssScope);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, CssScope);

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Color", Color.Primary);
        builder.AddComponentParameter(8, "Typo", Typo.h2);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
            text.AddContent(10, (string)_localizer["game_explore_search_header"])));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(11);
        builder.AddComponentParameter(12, "Class", "d-flex mt-2");
        builder.AddComponentParameter(13, "Typo", Typo.h3);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(text =>
            text.AddContent(15, new MarkupString(_localizer["game_explore_search_header2", _cheatCount, _gameCount]))));
        builder.CloseComponent();

        // The featured grid and the "recommended" grid further down both show the full top-games
        // list.
        builder.AddContent(16, SectionHeader("general_featured_games_lbl", "mb-4", "/game-explore/search?sr=TopGames"));
        builder.AddContent(17, GameGrid(_topGames!));

        builder.OpenComponent<CytavanFilter>(18);
        builder.AddComponentParameter(19, "OnClearButtonClicked", EventCallback.Factory.Create(this, Clear));
        builder.AddComponentParameter(20, "OnApplyButtonClicked", EventCallback.Factory.Create(this, GetGames));
        // The same parameter set also carries the two callbacks, so apply and clear run on this
        // page instance and trigger its re-render.
        builder.AddComponentParameter(21, "SelectedCount", _selectionCount);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(filter =>
        {
            filter.OpenComponent<CytavanFilterTab<GameSearchSort>>(23);
            // The sort tab is mandatory, while the other two tabs allow multiple selection.
            filter.AddComponentParameter(24, "Mandatory", true);
            filter.AddComponentParameter(25, "Title", (string)_localizer["sort_by"]);
            filter.AddComponentParameter(26, "ToStringFunc", new Func<GameSearchSort, string>(x => _localizer[x.GetFullName()]));
            filter.AddComponentParameter(27, "SelectedValues", _sortsSelected);
            // Each tab writes its new selection back to the matching field; EventCallback then
            // re-renders this page.
            filter.AddComponentParameter(28, "SelectedValuesChanged", EventCallback.Factory.Create<ICollection<GameSearchSort>>(this, value => _sortsSelected = value));
            filter.AddAttribute(29, "ChildContent", (RenderFragment)(tab =>
            {
                // One item is listed for every value of the sort enum. An item starts selected
                // when it is equal to a value in the current sort selection.
                foreach (var sortType in Enum.GetValues<GameSearchSort>())
                {
                    tab.OpenComponent<CytavanFilterItem>(30);
                    tab.AddComponentParameter(31, "Value", sortType);
                    // The null-forgiving operator assumes the sort tab never sets its selection to
                    // null.
                    tab.AddComponentParameter(32, "Default", _sortsSelected!.Any(s => s == sortType));
                    tab.AddComponentParameter(33, "Title", (string)_localizer[sortType.GetFullName() ?? ""]);
                    tab.CloseComponent();
                }
            }));
            filter.CloseComponent();

            filter.OpenComponent<CytavanFilterTab<GamePlatformDto>>(34);
            filter.AddComponentParameter(35, "MultiSelection", true);
            filter.AddComponentParameter(36, "Title", (string)_localizer["platforms"]);
            filter.AddComponentParameter(37, "ToStringFunc", new Func<GamePlatformDto, string>(x => x.Name));
            filter.AddComponentParameter(38, "SelectedValues", _platformSelected);
            filter.AddComponentParameter(39, "SelectedValuesChanged", EventCallback.Factory.Create<ICollection<GamePlatformDto>>(this, value => _platformSelected = value));
            filter.AddAttribute(40, "ChildContent", (RenderFragment)(tab =>
            {
                foreach (var platform in _gamePlatforms!)
                {
                    tab.OpenComponent<CytavanFilterItem>(41);
                    tab.AddComponentParameter(42, "Value", platform);
                    // Platforms are matched by Id rather than by reference, so DTOs loaded again
                    // still show as selected.
                    tab.AddComponentParameter(43, "Default", _platformSelected!.Any(p => p.Id == platform.Id));
                    tab.AddComponentParameter(44, "DisplayRemoveIcon", true);
                    tab.AddComponentParameter(45, "IconUri", platform.IconUri);
                    tab.AddComponentParameter(46, "Title", platform.Name);
                    tab.CloseComponent();
                }
            }));
            filter.CloseComponent();

            filter.OpenComponent<CytavanFilterTab<GameCategoryDto>>(47);
            filter.AddComponentParameter(48, "MultiSelection", true);
            filter.AddComponentParameter(49, "Title", (string)_localizer["categories"]);
            filter.AddComponentParameter(50, "ToStringFunc", new Func<GameCategoryDto, string>(x => x.Name));
            filter.AddComponentParameter(51, "SelectedValues", _genreSelected);
            filter.AddComponentParameter(52, "SelectedValuesChanged", EventCallback.Factory.Create<ICollection<GameCategoryDto>>(this, value => _genreSelected = value));
            filter.AddAttribute(53, "ChildContent", (RenderFragment)(tab =>
            {
                foreach (var category in _gameCategories!)
                {
                    tab.OpenComponent<CytavanFilterItem>(54);
                    tab.AddComponentParameter(55, "Value", category);
                    // Categories are matched by Id, in the same way as the platform items above.
                    tab.AddComponentParameter(56, "Default", _genreSelected!.Any(g => g.Id == category.Id));
                    tab.AddComponentParameter(57, "DisplayRemoveIcon", true);
                    tab.AddComponentParameter(58, "IconUri", category.IconUri);
                    tab.AddComponentParameter(59, "Title", category.Name);
                    tab.CloseComponent();
                }
            }));
            filter.CloseComponent();
        }));
        // Placed inside the open CytavanFilter so that the captured instance is that filter.
        // OpenFilter depends on this.
        builder.AddComponentReferenceCapture(60, value => _filter = (CytavanFilter)value);
        builder.CloseComponent();

        // Closes the two wrapper divs opened at the top; the header, the featured grid and the
        // filter sit inside them.
        builder.CloseElement();
        builder.CloseElement();

        builder.AddContent(61, SectionHeader("header_game_genre_lbl", null, null));

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "d-flex justify-space-between align-center mt-4");
        builder.AddAttribute(64, CssScope);
        builder.OpenComponent<MudPaper>(65);
        builder.AddComponentParameter(66, "Elevation", 0);
        builder.AddComponentParameter(67, "Class", "gap-y-4 d-flex flex-wrap game-category-box");
        builder.AddAttribute(68, "ChildContent", (RenderFragment)(paper =>
        {
            // One chip per category; each chip links to the search page filtered by that
            // category's id alone.
            foreach (var category in _gameCategories!)
            {
                paper.OpenComponent<GameCategoryChip>(69);
                paper.AddComponentParameter(70, "Icon", category.IconUri);
                paper.AddComponentParameter(71, "Text", category.Name);
                paper.AddComponentParameter(72, "IsTabbable", true);
                paper.AddComponentParameter(73, "Href", $"/game-explore/search?g={category.Id}");
                paper.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The favourites section is rendered only when at least one favourite exists, and shows at
        // most four.
        if (_favouriteGames!.Count > 0)
        {
            builder.AddContent(74, SectionHeader("your_favorite_games", "mb-4", "/favorites"));
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, CssScope);
            builder.AddContent(77, GameGrid(_favouriteGames.Take(4)));
            builder.CloseElement();
        }

        builder.AddContent(78, SectionHeader("recommended_games", "mb-4", null));
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, CssScope);
        builder.AddContent(81, GameGrid(_topGames!));
        builder.CloseElement();

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "installed-section");
        builder.AddAttribute(84, CssScope);
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "d-flex gap-5");
        builder.AddAttribute(87, CssScope);
        // The icon markup is inserted raw, so the scope attribute has to be written into the
        // string by hand.
        builder.AddMarkupContent(88, $"<div class=\"installed-game-icon\" {CssScope}><div class=\"icon-favorite\" {CssScope}></div></div>");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "d-flex flex-column justify-center");
        builder.AddAttribute(91, CssScope);
        builder.OpenElement(92, "span");
        builder.AddAttribute(93, "class", "text1");
        builder.AddAttribute(94, CssScope);
        builder.AddContent(95, (string)_localizer["installed_games_text"]);
        builder.CloseElement();
        builder.OpenElement(96, "span");
        builder.AddAttribute(97, "class", "text2");
        builder.AddAttribute(98, CssScope);
        // Shows the count from the overview until a sync replaces it with the crawler's result.
        builder.AddContent(99, _installedGamesCount);
        builder.AddContent(100, " ");
        builder.AddContent(101, (string)_localizer["first_start_installed_games_hearder_text"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "d-flex align-center gap-3");
        builder.AddAttribute(104, CssScope);
        builder.OpenComponent<CytavanButton>(105);
        builder.AddComponentParameter(106, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(107, "Variant", Variant.Filled);
        builder.AddComponentParameter(108, "Class", "mt-0 px-7");
        builder.AddComponentParameter(109, "Color", Color.Primary);
        builder.AddComponentParameter(110, "Width", "fit-content");
        builder.AddComponentParameter(111, "FullWidth", false);
        builder.AddComponentParameter(112, "Text", (string)_localizer["installed_games_sync_btn_title_text"]);
        // Stays disabled from the moment a sync starts.
        builder.AddComponentParameter(113, "Disabled", _isSyncingGames);
        builder.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncInstalledGames));
        builder.CloseComponent();
        builder.OpenComponent<CytavanButton>(115);
        builder.AddComponentParameter(116, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(117, "Variant", Variant.Outlined);
        builder.AddComponentParameter(118, "Class", "mt-0");
        builder.AddComponentParameter(119, "Width", "fit-content");
        builder.AddComponentParameter(120, "FullWidth", false);
        builder.AddComponentParameter(121, "Text", (string)_localizer["your_games"]);
        builder.AddComponentParameter(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToInstalledGames));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddContent(123, SectionHeader("general_last_new_games_lbl", "mb-4", "/latestupdates/games"));
        builder.OpenElement(124, "div");
        builder.AddAttribute(125, CssScope);
        // Shows at most four of the latest games, which fills one row at medium width and above.
        builder.AddContent(126, GameGrid(_latestGames!.Take(4)));
        builder.CloseElement();

        // The free-games link passes GameExploreConstants.FreeCheats as the category value of the
        // search.
        builder.AddContent(127, SectionHeader("free_games", "mb-4", $"/game-explore/search?g={GameExploreConstants.FreeCheats}"));
        builder.OpenElement(128, "div");
        builder.AddAttribute(129, CssScope);
        builder.AddContent(130, GameGrid(_freeGames!));
        builder.CloseElement();
    }

    /// <summary>
    /// Returns a fragment that is rendered later, so the localizer lookup happens each time the
    /// header is rendered. The Class parameter is left out when cssClass is null, and the view-all
    /// link only appears when an href is given.
    /// </summary>
    private RenderFragment SectionHeader(string titleKey, string? cssClass, string? viewAllHref) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex justify-space-between align-center mt-6");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<CytavanPlainText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h3);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(5, "Class", cssClass);
        }
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenElement(7, "b");
            text.AddAttribute(8, CssScope);
            text.AddContent(9, (string)_localizer[titleKey]);
            text.CloseElement();
        }));
        builder.CloseComponent();
        if (viewAllHref is not null)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "page-link");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "a");
            builder.AddAttribute(14, "href", viewAllHref);
            builder.AddAttribute(15, CssScope);
            builder.AddContent(16, (string)_localizer["view_all"]);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    };

    /// <summary>
    /// Static because it uses only the tiles passed in. It lists the games lazily, so a Take(4)
    /// sequence is read at render time.
    /// </summary>
    private static RenderFragment GameGrid(IEnumerable<GameTileClientDto> games) => builder =>
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
        {
            foreach (var game in games)
            {
                grid.AddContent(2, GameItem(game));
            }
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// On MudBlazor's 12-column grid, the sizes give two tiles per row on extra-small and small
    /// screens and four per row from medium up.
    /// </summary>
    private static RenderFragment GameItem(GameTileClientDto game) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddComponentParameter(2, "sm", 6);
        builder.AddComponentParameter(3, "md", 3);
        builder.AddComponentParameter(4, "lg", 3);
        builder.AddComponentParameter(5, "xl", 3);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<CytavanGameCardClient>(7);
            item.AddComponentParameter(8, "Game", game);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };
}
