/*
 * Declares one asynchronous query returning the game platforms.
 */
using Cytavan.Models.Game;

namespace Cytavan.Client.Services.Interfaces;

public interface IGamePlatformClientService
{
    Task<IEnumerable<GamePlatformDto>> GetAsync();
}
