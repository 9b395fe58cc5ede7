/*
 * A Blazor search bar that merges released games from the game service with non-inactive game
 * requests from the local store into one tile list. Picking a released tile reloads the page on
 * its details route. Any other tile is fetched by id from the API, kept in _selectedGameRequest
 * and shown in an overlay, whose vote and remove-vote clicks go through a vote helper. That helper
 * is built in OnInitializedAsync, reads the selection through a lookup delegate, re-renders this
 * component when an operation finishes, and is unsubscribed and disposed in Dispose.
 */
using Mapster;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components;

public class ClientSearchBar : ComponentBase, IDisposable
{
    #region Services

    [Inject] private NavigationManager _navigationManager { get; init; } = null!;
    [Inject] private PageEventsListener _pageEventsListener { get; init; } = null!;
    [Inject] private IGameClientService _gameService { get; init; } = null!;
    [Inject] private IGameRequestClientService _gameRequestService { get; init; } = null!;
    [Inject] private ILogger<GameRequestVoteHelper> _logger { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;

    #endregion

    #region CascadingParameters

    [CascadingParameter(Name = nameof(CurrentUser))]
    public UserDto? CurrentUser { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public string Class { get; init; } = string.Empty;

    [Parameter]
    public string SearchIcon { get; init; } = string.Empty;

    #endregion

    #region Fields

    /// <summary>
    /// Holds the last local-store result and is replaced on every search.
    /// </summary>
    private IEnumerable<GameRequestDto>? _gameRequests;

    private GameRequestVoteHelper? _gameRequestVoteHelper;
    private GameRequestInfoOverlay? _gameRequestInfoOverlay;

    /// <summary>
    /// Request shown in the overlay; stays null until a non-released tile is found via the API, and
    /// the vote methods return early while it is null.
    /// </summary>
    private GameRequestDto? _selectedGameRequest;
    
    #endregion

    #region Methods

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The lookup yields the selection only when its Id matches, so with Id 7 selected,
        // lookup(7) returns it and lookup(8) returns null.
        _gameRequestVoteHelper = new GameRequestVoteHelper(
            _pageEventsListener,
            _gameRequestService,
            requestId => _selectedGameRequest?.Id == requestId ? _selectedGameRequest : null,
            _logger);
        // Re-renders the component, including the overlay, whenever a vote operation reports it
        // has finished.
        _gameRequestVoteHelper.OperationFinished += StateHasChanged;
    }

    public void Dispose()
    {
        // Unsubscribes before disposing so the helper keeps no reference back to this component.
        _gameRequestVoteHelper!.OperationFinished -= StateHasChanged;
        _gameRequestVoteHelper.Dispose();
        GC.SuppressFinalize(this);
    }

    private async Task<IEnumerable<GameTileDto>> SearchGame(string title)
    {
        var filter = new FilterGameRequestModel
        {
            SearchString = title,
            States = Enum.GetValues<GameRequestStates>().Where(s => s != GameRequestStates.Inactive)
        };

        var gamesFromApi = await _gameService.GameSearchAsync(_jsRuntime, title, null, null, GameSearchSort.TopGames);
        var games = gamesFromApi.Adapt<IEnumerable<GameTileDto>>();

        _gameRequests = await _gameRequestService.GetFromLocalDbAsync(filter);

        var gameRequests = _gameRequests.Adapt<IEnumerable<GameTileDto>>();
        // API games come first and local requests follow, without removing duplicates.
        return games.Concat(gameRequests);
    }

    private async Task GameSelectedAsync(GameTileDto game)
    {
        if (game.GameStatus is GameStatus.Released)
        {
            // Passing true forces a full page load rather than client-side routing.
            _navigationManager.NavigateTo($"{"/game-details"}/{game.Id}", true);
            return;
        }

        // Overwrites the previous selection, even when the lookup returns null.
        _selectedGameRequest = await _gameRequestService.GetFromApiByIdAsync(game.Id);

        if (_selectedGameRequest is null)
        {
            return;
        }

        // Renders first so the overlay's GameRequest parameter holds the new request before it
        // opens.
        StateHasChanged();

        // The reference is assigned by the capture in BuildRenderTree, so it exists once the
        // component has rendered.
        await _gameRequestInfoOverlay!.OpenAsync();
    }

    private async Task VoteAsync(int amount)
    {
        if (_selectedGameRequest is null)
        {
            return;
        }

        await _gameRequestVoteHelper!.VoteAsync(CurrentUser, _selectedGameRequest, amount);
    }

    private async Task RemoveVoteAsync()
    {
        if (_selectedGameRequest is null)
        {
            return;
        }

        await _gameRequestVoteHelper!.RemoveVoteAsync(CurrentUser, _selectedGameRequest);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "client-search-bar");
        builder.AddAttribute(2, "b-gs8ez2u75k");

        builder.OpenComponent<CytavanSearchBar>(3);
        builder.AddComponentParameter(4, "Class", Class);
        builder.AddComponentParameter(5, "Search", new Func<string, Task<IEnumerable<GameTileDto>>>(SearchGame));
        builder.AddComponentParameter(6, "OnGameSelected", EventCallback.Factory.Create<GameTileDto>(this, GameSelectedAsync));
        builder.AddComponentParameter(7, "RequestGameHref", "/game-requests/new-game-request");
        builder.AddComponentParameter(8, "SearchIcon", "client");
        builder.AddComponentParameter(9, "SearchIconSize", Size.Large);
        // Caps the number of items the search bar displays.
        builder.AddComponentParameter(10, "MaxItems", (int?)GameExploreConstants.SearchResultOverflowClipSize);
        // Enter opens the explore search page with the text escaped, so "a b" becomes s=a%20b and
        // a null value becomes an empty query.
        builder.AddComponentParameter(11, "OnEnterPress", EventCallback.Factory.Create<string>(this,
            (string searchValue) => _navigationManager.NavigateTo(
                "/game-explore/search?s=" + Uri.EscapeDataString(searchValue ?? string.Empty), true)));
        builder.CloseComponent();

        builder.AddMarkupContent(12, "\r\n    <div class=\"client-main-menu-icon search-menu-icon\" b-gs8ez2u75k></div>");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n");

        builder.OpenComponent<GameRequestInfoOverlay>(14);
        builder.AddComponentParameter(15, "GameRequest", _selectedGameRequest);
        builder.AddComponentParameter(16, "User", CurrentUser);
        builder.AddComponentParameter(17, "OnVoteClick", EventCallback.Factory.Create<int>(this, VoteAsync));
        builder.AddComponentParameter(18, "OnRemoveVoteClick", EventCallback.Factory.Create(this, RemoveVoteAsync));
        // Stores the rendered overlay instance so GameSelectedAsync can call OpenAsync on it.
        builder.AddComponentReferenceCapture(19, overlay => _gameRequestInfoOverlay = (GameRequestInfoOverlay)overlay);
        builder.CloseComponent();
    }

    #endregion
}
