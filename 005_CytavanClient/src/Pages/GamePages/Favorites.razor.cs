/*
 * Blazor page that lists the user's favorite games, filtered by search text, platforms, genres and
 * sort order, with all filter state carried in the query string. On initialization it loads the
 * available filter options, rebuilds the current selections from the query parameters, fetches the
 * matching favorites and pages them locally. Applying a filter goes through GetGames, which writes
 * a new URL and forces a full reload, so OnInitializedAsync runs again with the new parameters.
 * Unfavoriting a game removes it from both the full and the displayed lists. The page can also
 * clear every favorite or scan for installed games.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

#pragma warning disable CS8618

namespace Cytavan.Client.Pages.GamePages;

[Authorize]
public partial class Favorites : ComponentBase
{
    #region Injection

    [Inject] private IGameClientService _gameClientService { get; init; }
    [Inject] private NavigationManager _navManger { get; init; }
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private IJSRuntime _jsRuntime { get; init; }
    [Inject] private GameCrawler _gameCrawler { get; init; }

    #endregion

    #region Properties

    [Parameter, SupplyParameterFromQuery(Name = "s")]
    public string? SearchString { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "p")]
    public string? PlatformIds { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "g")]
    public string? GenreIds { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "sr")]
    public string? SearchSort { get; set; }

    /// <summary>
    /// Holds comma-separated chip labels: genre names, platform names and non-default sort names,
    /// used for display and for removal through Close.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "si")]
    public string? SelectedIems { get; set; }

    /// <summary>
    /// These selections stay null unless the matching query parameter is present or Clear runs, so
    /// GetGames and Close check for null.
    /// </summary>
    private ICollection<GamePlatformDto> _platformSelected;
    private ICollection<GameCategoryDto> _genreSelected;
    private ICollection<GameSearchSort> _sortsSelected;
    private List<string> _platformIds = new();
    private List<string> _genreIds = new();
    private List<string> _selectedItems = new();
    private List<GameExploreSearchResultDto> _gameExploreSearchResultDtos { get; set; }
    private List<GameCategoryDto> _gameCategories { get; set; }
    private List<GamePlatformDto> _gamePlatforms { get; set; }
    /// <summary>
    /// These stay null when the query has no p or g, and the null is passed on to
    /// GetFavoriteGamesAsync.
    /// </summary>
    private List<long> _pIds;
    private List<long> _gIds;
    private List<GameExploreSearchResultDto> _gameExploreSearchDisplayList { get; set; } = [];
    private int _pageCount { get; set; }
    private int _currentPage { get; set; }
    private GameSearchSort _sort;
    private int _resultCount;
    private bool _isSyncingGames;
    private GameCrawlResultDto? _gameCrawlResult;

    #endregion

    #region Constructor

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        GameExploreFilterModel gameExploreFilterModel = await _gameClientService.GameExploreFilterAsync();
        _gameCategories = gameExploreFilterModel.GameCategoryDtos;
        _gamePlatforms = gameExploreFilterModel.GamePlatforms;

        if (!String.IsNullOrWhiteSpace(PlatformIds))
        {
            // long.Parse throws on any non-numeric entry. For example, "3,7" gives [3, 7], but
            // "3,x" fails. Ids that are not among the loaded platforms simply select nothing.
            _pIds = PlatformIds.Split(',').Select(long.Parse).ToList();
            _platformSelected = _gamePlatforms.Where(gp => _pIds.Contains(gp.Id)).ToArray();
        }

        if (!String.IsNullOrWhiteSpace(GenreIds))
        {
            _gIds = GenreIds.Split(',').Select(long.Parse).ToList();
            _genreSelected = _gameCategories.Where(gc => _gIds.Contains(gc.Id)).ToArray();
        }

        if (!String.IsNullOrWhiteSpace(SelectedIems))
        {
            _selectedItems = SelectedIems.Split(',').ToList();
        }

        // If the value is null or unrecognized, _sort keeps its default value and _sortsSelected
        // stays null. That default is still used for the fetch below.
        if (Enum.TryParse(SearchSort, out _sort))
        {
            _sortsSelected = new List<GameSearchSort>() { _sort };
        }

        _gameExploreSearchResultDtos = await _gameClientService.GetFavoriteGamesAsync(SearchString, _pIds, _gIds, _sort);
        // Shows page 1 of the freshly loaded results.
        ChangePage();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Rebuilds the chip labels in the order genres, platforms, sort, then reloads the page with
    /// the selections encoded in the query.
    /// </summary>
    private void GetGames()
    {
        _selectedItems.Clear();

        if (_genreSelected != null)
        {
            foreach (GameCategoryDto game in _genreSelected)
            {
                if (game.Name != null)
                {
                    _selectedItems.Add(game.Name);
                }
            }

            _genreIds = _genreSelected.Select(g => g.Id.ToString()).ToList();
        }

        if (_platformSelected != null)
        {
            foreach (GamePlatformDto game in _platformSelected)
            {
                if (game.Name != null)
                {
                    _selectedItems.Add(game.Name);
                }
            }

            _platformIds = _platformSelected.Select(p => p.Id.ToString()).ToList();
        }

        // First() throws on an empty collection. Clear and Close only ever set a single
        // Alphabetical entry, which adds no chip.
        if (_sortsSelected != null && _sortsSelected.First() != GameSearchSort.Alphabetical)
        {
            _selectedItems.Add(_sortsSelected.First().ToString());
        }

        // forceLoad is true, so the component is recreated and re-reads every parameter. For
        // example, platforms 3 and 7 with no genres produce p=3,7&g=.
        _navManger.NavigateTo($"/favorites?s={SearchString}&p={String.Join(",", _platformIds)}&g={String.Join(",", _genreIds)}&sr={_sortsSelected?.First()}&si={String.Join(",", _selectedItems)}", true);
    }

    /// <summary>
    /// Clears the Filter
    /// </summary>
    private void Clear()
    {
        // Only resets the local selections. The displayed results do not change until GetGames
        // navigates.
        _platformSelected = Array.Empty<GamePlatformDto>();
        _genreSelected = Array.Empty<GameCategoryDto>();
        _sortsSelected = new GameSearchSort[] { GameSearchSort.Alphabetical };
        _selectedItems.Clear();
        _platformIds = new List<string>();
        _genreIds = new List<string>();
    }

    /// <summary>
    /// Adds or removes the favorite value and existing in the favorite list
    /// </summary>
    /// <param name="gameExploreSearchResultDto"></param>
    private async Task FavoriteClick(GameExploreSearchResultDto gameExploreSearchResultDto)
    {
        // Sends the inverted value to the service before flipping the local flag, so an exception
        // leaves the local flag unchanged.
        await _gameClientService.SetIsFavorite(_jsRuntime, gameExploreSearchResultDto.Id, !gameExploreSearchResultDto.IsFavorite);
        gameExploreSearchResultDto.IsFavorite = !gameExploreSearchResultDto.IsFavorite;
        if (!gameExploreSearchResultDto.IsFavorite)
        {
            // Removes the game from both lists. _resultCount and _pageCount are not recomputed
            // here, so they keep their old values until ChangePage runs again.
            _gameExploreSearchDisplayList.Remove(gameExploreSearchResultDto);
            _gameExploreSearchResultDtos.Remove(gameExploreSearchResultDto);
        }
    }

    /// <summary>
    /// Changes the Page, used in the LoadingTable
    /// </summary>
    /// <param name="page"></param>
    private void ChangePage(int page = 1)
    {
        // Pagination receives the full list, the page size constant and the total count, and
        // returns the slice for the page along with the total page count and the resulting current
        // page.
        _resultCount = _gameExploreSearchResultDtos.Count;

        _gameExploreSearchDisplayList = GeneralService.Pagination(_gameExploreSearchResultDtos, page,
            GameExploreConstants.PageSize, _resultCount, out int totalPages, out int currentPage).ToList();

        _pageCount = totalPages;
        _currentPage = currentPage;
    }

    /// <summary>
    /// Catches Enter key in search box
    /// </summary>
    /// <param name="e"></param>
    private void SearchKeydown(KeyboardEventArgs e)
    {
        // Compares physical key codes, so both the main Enter key and the keypad Enter key trigger
        // a search.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            GetGames();
        }
    }

    /// <summary>
    /// First() throws if no loaded platform has this id.
    /// </summary>
    private string GetIconUri(long id)
        => _gamePlatforms.Where(gp => gp.Id == id).Select(gp => gp.IconUri).First();

    /// <summary>
    /// Navigates to the GameDetails screen
    /// </summary>
    /// <param name="gameId"></param>
    private void OpenGame(long gameId) => _navManger.NavigateTo($"/game-details/{gameId}");

    /// <summary>
    /// Deletes all Favorites
    /// </summary>
    private async Task DeleteAllFavorites()
    {
        // Navigation to force reload
        await _gameClientService.ClearAllFavorites();
        // Reloading re-runs initialization, which fetches the favorites list again after the
        // clear.
        _navManger.NavigateTo("/favorites", true);
    }

    /// <summary>
    /// Used in the HTML to trigger DeleteAllFavorites()
    /// </summary>
    /// <param name="e"></param>
    private async void DeleteAllFavoritesPressed(KeyboardEventArgs e)
    {
        // Same Enter and NumpadEnter check as SearchKeydown, applied to the delete control.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            await DeleteAllFavorites();
        }
    }

    /// <summary>
    /// Removes the clicked chip's label from whichever selections contain it, so a genre and a
    /// platform with the same name are both removed. A matching sort chip resets the sort to
    /// Alphabetical. GetGames then reloads the page.
    /// </summary>
    private void Close(string item)
    {
        if (_platformSelected?.Any(p => p.Name == item) == true)
            _platformSelected = _platformSelected.Where(p => p.Name != item).ToArray();

        if (_genreSelected?.Any(p => p.Name == item) == true)
            _genreSelected = _genreSelected.Where(p => p.Name != item).ToArray();

        if (_sortsSelected != null && _sortsSelected.Any(s => s.ToString() == item))
            _sortsSelected = new GameSearchSort[] { GameSearchSort.Alphabetical };

        _selectedItems.Remove(item);

        GetGames();
    }

    /// <summary>
    /// Scans installed games, tracks the number found and opens the installed games page
    /// </summary>
    private async Task SyncInstalledGames()
    {
        // The flag is set and a render is requested before the long scan, so the syncing state is
        // displayed while the crawl runs.
        _isSyncingGames = true;
        StateHasChanged();

        _gameCrawlResult = await _gameCrawler.ExecuteAsync();
        // The event value is the number of game ids the crawl found.
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionSyncGames, eventName: null, eventValue: _gameCrawlResult.FoundGameIds.Count);

        // Waits one second after tracking, then navigates to the installed games page without
        // forcing a reload.
        await Task.Delay(TimeSpan.FromSeconds(1));
        _navManger.NavigateTo("/favorites/installed-games");
    }

    #endregion
}
