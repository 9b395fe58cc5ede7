using MobileAppConnectivity;
using MobileAppConnectivity.Models;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.CompanionApps;

namespace Cytavan.Client.Services;

/// <summary>
/// What the client sends the verified companion app (AppServer): the user's games (installed and favourites) when
/// the app connects or asks for them, and the started game with its cheats' states. The app's own changes come back
/// through MainLayout's handlers of the server's events. Built once, when MainLayout first injects it.
/// </summary>
internal sealed class CompanionAppService
{
    private readonly AppServer _appServer;
    private readonly IActiveGameService _activeGameService;
    private readonly IGameClientService _gameClientService;

    public CompanionAppService(AppServer appServer, IActiveGameService activeGameService, IGameClientService gameClientService)
    {
        (_appServer, _activeGameService, _gameClientService) = (appServer, activeGameService, gameClientService);
        _appServer.AppConnected += async (_, _) => await SendGamesAsync();
        _appServer.GameListReceived += async (_, _) => await SendGamesAsync();
        _activeGameService.OnGameStartStop += SendActiveGame;
    }

    private async Task SendGamesAsync()
    {
        var favorites = await _gameClientService.GetFavoriteGamesAsync();
        var games = (await _gameClientService.GetInstalledGamesAsync(null)).Concat(favorites).DistinctBy(g => g.Id);
        _appServer.SendDataToMobileApp(new ClientGamesListDto
        {
            ClientGames = games.Select(g => new ClientGameDto { GameId = g.Id, IsFavourite = favorites.Any(f => f.Id == g.Id) }).ToList()
        });
        SendActiveGame(_activeGameService.ActiveGameTile);
    }

    /// <summary>A started game goes with its cheats; a stopped one (null) as deactivated.</summary>
    private void SendActiveGame(ActiveGameTileDto? game)
    {
        var selected = _activeGameService.SelectedGame;
        if (game == null || selected == null)
        {
            if (selected != null)
                _appServer.SendDataToMobileApp(new GameStatusDto { GameId = selected.Id, Activate = false });
            return;
        }

        _appServer.SendDataToMobileApp(new GameActivatedDto
        {
            GameId = game.GameId, GameTitle = game.Name ?? "", GameCoverUri = game.CoverUri ?? "", GameHint = selected.Hint ?? "",
            IsFavourite = selected.IsFavorite, AccountType = CytavanClientAuthenticationStateProvider.CurrentUser?.AccountType ?? default,
            CheatGroups = _activeGameService.SelectedCheatGroups.Select(g => new ClientCheatGroupDto { Id = g.Id, Name = g.Name, IconUri = g.IconUri }).ToList(),
            Cheats = _activeGameService.SelectedCheats.Select(c => new ClientCheatDto
            {
                CheatId = c.CheatData.Id, CheatGroupId = c.CheatData.CheatGroupId ?? 0, FirstVisibleDependency = c.CheatData.DependsOnId ?? 0,
                Description = c.CheatData.Description, Status = c.CheatData.Status, IsHardcore = c.CheatData.IsHardcore, SortIndex = c.CheatData.SortIndex,
                IsActivated = c.RuntimeState == CheatRuntimeState.Active, IsFavourite = c.IsFavorite,
                Value = double.TryParse(c.CustomValue, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : null
            }).ToList()
        });
    }
}
