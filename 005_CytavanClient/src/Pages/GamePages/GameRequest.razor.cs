/*
 * Shows a searchable, state-filtered and paged list of game requests, with voting. On start the
 * page refreshes the current user and builds the filter model from the query string. If the state
 * list needed cleaning, it re-navigates to the cleaned URL; otherwise it builds the state chips.
 * It then loads all requests from the API, hands them to the service's sync call, and filters and
 * pages them in memory. Search, chip and page changes re-filter this cached list without calling
 * the API, while voting is delegated to a helper whose OperationFinished event triggers a
 * re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Cards;
using Cytavan.FrontendComponents.Components.Chips;
using Cytavan.FrontendComponents.ComponentsModels;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.GamePages;

[Route("/game-requests")]
public partial class GameRequest : ComponentBase,
    IDisposable
{
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    [Inject] private PageEventsListener _pageEventsListener { get; init; } = null!;

    [Inject] private NavigationManager _navigationManager { get; init; } = null!;

    [Inject] private IStringLocalizer<GameRequest> _localizer { get; init; } = null!;

    [Inject] private IGameRequestClientService _gameRequestService { get; init; } = null!;

    [Inject] private CytavanClientAuthenticationStateProvider _authenticationStateProvider { get; init; } = null!;

    [Inject] private EnumDisplayHelper _displayHelper { get; init; } = null!;

    [Inject] private ILogger<GameRequestVoteHelper> _logger { get; init; } = null!;

    [Parameter]
    [SupplyParameterFromQuery(Name = "search_value")]
    public string? SearchValue { get; set; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "states")]
    public string? InitialStatus { get; set; }

    /// <summary>
    /// Shared by the query-string setup, the search box and the chip filter; ApplyFilters and URL
    /// generation both read it.
    /// </summary>
    private FilterGameRequestModel _filterModel { get; set; } = new();

    private bool _isContextInitialized { get; set; } = false;

    private readonly int _pageSize = 12;
    private int _pageCount = 1;
    private int _currentPage = 1;

    /// <summary>
    /// Filled only on the initialization path where the query states were already in clean form.
    /// </summary>
    private readonly ICollection<GameRequestStateChipModel> _statusFilters = [];
    /// <summary>
    /// Three stages: the raw API list, the filtered and ordered query over it, and the slice shown
    /// on the current page.
    /// </summary>
    private IEnumerable<GameRequestDto> _apiGameRequests = Array.Empty<GameRequestDto>();
    private IEnumerable<GameRequestDto> _filteredGameRequests = Array.Empty<GameRequestDto>();
    private IEnumerable<GameRequestDto> _filteredGameRequestsPage = Array.Empty<GameRequestDto>();

    private string _infoBoxStyles
    {
        get
        {
            // The info box is hidden once closed or for premium accounts.
            if (_isInfoClosed ||
                    CurrentUser?.AccountType == AccountTypes.Premium)
                return "display: none;";

            return string.Empty;
        }
    }

    private CytavanChipsFilter<GameRequestStateChipModel> _cytavanChipsFilter = null!;
    private bool _isInfoClosed = false;
    private bool _isDataLoading = false;
    private int _requestsCount = 0;

    private GameRequestVoteHelper _gameRequestVoteHelper = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await InitializeContext();

        // The lookup searches only _filteredGameRequests, so the helper finds just those requests
        // that pass the current filters.
        _gameRequestVoteHelper = new(_pageEventsListener, _gameRequestService,
            requestId => _filteredGameRequests.FirstOrDefault(x => x.Id == requestId), _logger);
        _gameRequestVoteHelper.OperationFinished += StateHasChanged;
    }

    private async Task InitializeContext()
    {
        await _authenticationStateProvider.UpdateCurrentUser();

        _filterModel.SearchString = SearchValue;
        // Unparsable entries, AdminAbandoned and duplicates are dropped, so "2,x,2" yields the
        // single state 2; a missing parameter yields no states, meaning no state filter.
        _filterModel.States = InitialStatus?
            .Split(",")
            .Where(s => Enum.TryParse<GameRequestStates>(s, out _))
            .Select(Enum.Parse<GameRequestStates>)
            .Where(s => s != GameRequestStates.AdminAbandoned)
            .Distinct()
            ?? Array.Empty<GameRequestStates>();

        // The parsed states are re-joined as numbers and compared with the raw parameter; "2,2"
        // becomes "2", differs, and triggers navigation to the cleaned URL, and in that branch no
        // chips are added here.
        if (string.Join(",", _filterModel.States.Select(s => (byte)s)) !=
            (InitialStatus ?? ""))
            OnSearchClick();
        else
        {
            // Distinct drops repeated values that enum aliases would produce, so each chip is
            // added once.
            foreach (GameRequestStates stateValue in Enum.GetValues<GameRequestStates>().Distinct())
            {
                if (stateValue == GameRequestStates.AdminAbandoned)
                    continue;

                _statusFilters.Add(new(stateValue, EnumColorHelper.GetColor(stateValue)));
            }
        }

        await LoadGameRequestsAsync();

        _isContextInitialized = true;
        StateHasChanged();
    }

    public void Dispose()
    {
        // Dispose can run before initialization has created the helper, hence the null checks.
        if (_gameRequestVoteHelper != null)
            _gameRequestVoteHelper.OperationFinished -= StateHasChanged;

        _gameRequestVoteHelper?.Dispose();
        GC.SuppressFinalize(this);
    }

    #region Game requests loading
    private async Task LoadGameRequestsAsync()
    {
        _isDataLoading = true;
        StateHasChanged();

        // The fetched list is handed to the service's sync call before filtering.
        _apiGameRequests = await _gameRequestService.GetFromApiAsync();
        await _gameRequestService.UpdateSyncGameRequestsAsync(_apiGameRequests);

        ApplyFilters();

        _isDataLoading = false;
        StateHasChanged();
    }

    private void ApplyFilters()
    {
        // Every filter change restarts at the first page.
        _currentPage = 1;

        string filterQuery = _filterModel.SearchString;
        // A null or blank search gives no keywords, so titles are not filtered.
        List<string> keywords = filterQuery?.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList() ?? [];

        // Every keyword must occur in the title, ignoring case, and a null title then fails the
        // match. An empty state set allows any state, and inactive requests are always excluded.
        // Completed requests sort last because false orders before true, and higher vote counts
        // come first within each group.
        _filteredGameRequests = _apiGameRequests
            .Where(gr => (keywords.Count == 0 ||
                    keywords.All(x => gr.GameTitle?.Contains(x, StringComparison.InvariantCultureIgnoreCase) ?? false)) &&
                        (!_filterModel.States.Any() ||
                        _filterModel.States.Any(st => gr.RequestState == st)) &&
                            gr.IsActive)
            .OrderBy(gr => gr.RequestState == GameRequestStates.Completed)
            .ThenByDescending(gr => gr.VotesCount);

        _filteredGameRequestsPage = _filteredGameRequests
            .Skip((_currentPage - 1) * _pageSize)
            .Take(_pageSize);

        // Count re-runs the deferred query over _apiGameRequests.
        _requestsCount = _filteredGameRequests.Count();
        // For example, 25 requests over 12 per page gives 3 pages, and 0 requests gives 0 pages.
        _pageCount = (int)Math.Ceiling((double)_requestsCount / _pageSize);
    }
    #endregion

    #region Game requests voting
    private async Task VoteAsync(GameRequestDto request, int amount)
    {
        // Re-render so the changed vote state is shown.
        await _gameRequestVoteHelper.VoteAsync(CurrentUser, request, amount);

        StateHasChanged();
    }

    private async Task RemoveVoteAsync(GameRequestDto request)
    {
        await _gameRequestVoteHelper.RemoveVoteAsync(CurrentUser, request);

        StateHasChanged();
    }
    #endregion

    #region Search input events/methods
    //Search button onclick event
    private void OnSearchClick()
    {
        // Adds a history entry without reloading, so the URL mirrors the filters while the cached
        // list is re-filtered.
        _navigationManager.NavigateTo(UrlHelper
                .GenerateGameRequestUrl(_filterModel.SearchString, _filterModel.States),
            replace: false,
            forceLoad: false);
        ApplyFilters();
    }

    //Search hide into url and clear who data (search string, filters...)
    private void ClearSearchValue()
    {
        // Forces a full reload with the search text removed from the URL, keeping only the states.
        _navigationManager.NavigateTo(UrlHelper
                .GenerateGameRequestUrl(null, _filterModel.States),
            forceLoad: true);

        ApplyFilters();
    }

    //On press enter in textbox
    private void SearchKeyUp(KeyboardEventArgs args)
    {
        // Only Enter triggers a search; other keys just edit the text.
        if (args.Key == "Enter")
            OnSearchClick();
    }
    #endregion

    #region Pagination
    private void PageChanged(int page)
    {
        _currentPage = page;
        // Slices the already filtered list, so page 2 skips 12 and takes the next 12.
        _filteredGameRequestsPage = _filteredGameRequests
            .Skip((page - 1) * _pageSize)
            .Take(_pageSize);
        StateHasChanged();
    }
    #endregion

    #region Filters
    private void ChangeChipsSelectionAsync(IEnumerable<GameRequestStateChipModel> statusFilterResults)
    {
        // The chip selection replaces the state filter, and an empty selection means any state.
        _filterModel.States = statusFilterResults.Select(s => s.State);

        OnSearchClick();
    }
    #endregion
}
