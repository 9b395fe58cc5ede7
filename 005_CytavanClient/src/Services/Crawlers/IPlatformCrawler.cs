/*
 * Crawlers implement ExecuteAsync, returning pairs of app id and game platform.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Client.Services.Crawlers;

internal interface IPlatformCrawler
{
    Task<List<(string appId, GamePlatforms GamePlatform)>> ExecuteAsync();
}
