/*
 * Blazor component code-behind that takes a set of game search results and paging values from its
 * parent, and passes game and favorite clicks back to the parent through event callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.FrontendComponents.Components.Statuses;

namespace Cytavan.Client.Data.Components.Games;

public partial class GamesTable
{
    /// <summary>
    /// Set by dependency injection before the component renders, so the null! initializer only
    /// silences the nullable warning.
    /// </summary>
    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    [Parameter]
    public int PageSize { get; set; }

    [Parameter]
    public int PageCount { get; set; }

    [Parameter]
    public int CurrentPage { get; set; }

    [Parameter]
    public EventCallback<int> OnPageChanged { get; set; }

    [Parameter]
    public EventCallback<GameExploreSearchResultDto> OnFavoriteClick { get; set; }

    [Parameter]
    public EventCallback<GameExploreSearchResultDto> OnGameClick { get; set; }

    [Parameter]
    public required IEnumerable<GameExploreSearchResultDto> Data { get; set; }

    [Parameter]
    public required Func<long, string> GetIconUri { get; set; }

    private async Task GameClickAsync(GameExploreSearchResultDto game)
    {
        // If the parent bound no handler, InvokeAsync completes without doing anything, so the
        // click is ignored.
        await OnGameClick.InvokeAsync(game);
    }

    private async Task FavoriteClickAsync(GameExploreSearchResultDto game)
    {
        // Passes the clicked game as it is; the parent handles any favorite change.
        await OnFavoriteClick.InvokeAsync(game);
    }
}
