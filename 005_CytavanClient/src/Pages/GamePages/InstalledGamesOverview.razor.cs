/*
 * Blazor page, behind authorization, that lists the user's installed games, filtered by search
 * text, platform and genre ids taken from the query string. On initialization it loads the
 * platform list and the full installed-games result, then pages that list in memory. Favorite
 * toggles and page changes only touch the loaded items, while syncing runs the game crawler and
 * then re-navigates to the same address so the list is loaded again.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Pages.GamePages
{
    [Authorize]
    [Route("/favorites/installed-games")]
    public partial class InstalledGamesOverview : ComponentBase
    {
        [Inject]
        private IGameClientService _gameClientService { get; init; }
        [Inject]
        private NavigationManager _navManger { get; init; }
        [Inject]
        private IStringLocalizer _localizer { get; init; }
        [Inject]
        private IJSRuntime _jsRuntime { get; init; }
        [Inject]
        private GameCrawler _gameCrawler { get; init; }

        [Parameter]
        [SupplyParameterFromQuery(Name = "s")]
        public string? SearchString { get; set; } = null;

        [Parameter]
        [SupplyParameterFromQuery(Name = "p")]
        public string? PlatformIds { get; set; } = null;

        [Parameter]
        [SupplyParameterFromQuery(Name = "g")]
        public string? GenreIds { get; set; } = null;

        [Parameter]
        [SupplyParameterFromQuery(Name = "sr")]
        public string? SearchSort { get; set; } = null;

        [Parameter]
        [SupplyParameterFromQuery(Name = "si")]
        public string? SelectedIems { get; set; } = null;

        private List<GameExploreSearchResultDto> _gameExploreSearchResultDtos { get; set; } = [];
        private List<GamePlatformDto> _gamePlatforms { get; set; } = [];
        private List<GameExploreSearchResultDto> _gameExploreSearchDisplayList { get; set; } = [];
        List<long> _pIds = [];
        List<long> _gIds = [];

        /// <summary>
        /// Never assigned here, so the installed-games query always gets the enum's default value.
        /// </summary>
        private GameSearchSort _sort;

        private int _pageCount { get; set; }
        private int _currentPage { get; set; }
        private int _resultCount;
        private bool _isSyncingGames;
        private GameCrawlResultDto? _gameCrawlResult;

        /// <summary>
        /// Filters must be parsed before the query runs, because the parsed id lists are what the
        /// service receives.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            GameExploreFilterModel gameExploreFilterModel = await _gameClientService.GameExploreFilterAsync();

            _gamePlatforms = gameExploreFilterModel.GamePlatforms;

            if (!string.IsNullOrWhiteSpace(PlatformIds))
            {
                // Expects comma-separated numbers, e.g. "3,7" becomes [3, 7]; a non-numeric entry
                // makes long.Parse throw and stops initialization.
                _pIds = [.. PlatformIds.Split(',').Select(long.Parse)];
            }

            if (!string.IsNullOrWhiteSpace(GenreIds))
            {
                _gIds = [.. GenreIds.Split(',').Select(long.Parse)];
            }

            _gameExploreSearchResultDtos = await _gameClientService.GetInstalledGamesAsync(SearchString, _pIds, _gIds, _sort);

            // The service returns every match at once, so paging is done locally on the full list.
            ChangePage(1);
        }

        private async Task FavoriteClick(GameExploreSearchResultDto gameExploreSearchResultDto)
        {
            // The new value is sent first and the local flag flips only after the call returns, so
            // a failing call leaves the displayed state unchanged.
            await _gameClientService.SetIsFavorite(_jsRuntime, gameExploreSearchResultDto.Id, !gameExploreSearchResultDto.IsFavorite);

            gameExploreSearchResultDto.IsFavorite = !gameExploreSearchResultDto.IsFavorite;
        }

        private void ChangePage(int page = 1)
        {
            // The count is taken from the full list, not the current page, and Pagination also
            // returns the page count and the page it settled on.
            _resultCount = _gameExploreSearchResultDtos.Count;
            _gameExploreSearchDisplayList = [.. GeneralService.Pagination(_gameExploreSearchResultDtos, page, GameExploreConstants.PageSize,
                          _resultCount, out int pageCount, out int currentPage)];
            _pageCount = pageCount;
            _currentPage = currentPage;
        }

        private string GetIconUri(long id)
        {
            // First throws if no loaded platform has this id.
            return _gamePlatforms.Where(gp => gp.Id == id).Select(gp => gp.IconUri).First();
        }

        private void OpenGame(long gameId)
        {
            _navManger.NavigateTo($"/game-details/{gameId}");
        }

        private async Task SyncInstalledGames()
        {
            _isSyncingGames = true;
            // Renders the busy state before the long crawl await begins.
            StateHasChanged();

            _gameCrawlResult = await _gameCrawler.ExecuteAsync();
            // The number of found game ids is sent as the event's value.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionSyncGames, null, _gameCrawlResult.FoundGameIds.Count);

            await Task.Delay(1000);
            // Re-navigates to the current address, query string included, so the synced list can
            // show; the busy flag is never reset here.
            _navManger.Refresh();
        }
    }
}
