/*
 * Authorized Blazor page that lists games with new versions, a page of results at a time. On
 * initialization it loads the platform filter list and the latest new-version results, then calls
 * ChangePage to show the first page. ChangePage fills the display list and page fields that the
 * markup reads. GetIconUri and OpenGame serve each rendered result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Game;

namespace Cytavan.Client.Pages.LatestUpdatesPages;

[Authorize]
[Route("/latestupdates/versions")]
public partial class NewVersionUpdates
{
    [Inject]
    private IGameClientService _gameClientService { get; init; } = null!;
    [Inject]
    private NavigationManager _navManger { get; init; } = null!;

    private List<GameExploreSearchResultDto> _gameExploreSearchResultDtos { get; set; } = [];
    private List<GamePlatformDto> _gamePlatforms { get; set; } = [];
    private List<GameExploreSearchResultDto> _gameExploreSearchDisplayList { get; set; } = [];
    private int _pageCount { get; set; }
    private int _currentPage { get; set; }
    private int _resultCount = 0;

    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    public long _gameId;
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var gameExploreFilter = await _gameClientService.GameExploreFilterAsync();
        _gamePlatforms = gameExploreFilter.GamePlatforms;

        _gameExploreSearchResultDtos = await _gameClientService.GetLatestUpdatesAsync(LatestUpdatesLists.NewVersions);

        // Uses the default page of 1, so the first page shows after loading.
        ChangePage();
    }

    private void ChangePage(int page = 1)
    {
        // Recomputed from the full result list on every page change, so the count always matches
        // the loaded data.
        _resultCount = _gameExploreSearchResultDtos.Count;
        // Pagination also returns the page count and the current page through out parameters.
        _gameExploreSearchDisplayList = Services.GeneralService.Pagination(_gameExploreSearchResultDtos, page, GameExploreConstants.PageSize, _resultCount, out int pageCount, out int currentPage).ToList();
        _pageCount = pageCount;
        _currentPage = currentPage;
    }
    private string GetIconUri(long id)
    {
        // First throws if no platform matches the id, so every id passed here must exist in the
        // loaded platforms.
        return _gamePlatforms.Where(gp => gp.Id == id).Select(gp => gp.IconUri).First();
    }

    private void OpenGame(long gameId)
    {
        _navManger.NavigateTo($"/game-details/{gameId}");
    }
}
