/*
 * Holds a game request form: a name that starts empty, a platform that starts null, and an
 * optional link.
 */
using Cytavan.Models.Country;
using Cytavan.Models.Enums;
using Cytavan.Models.Extensions;
using Cytavan.Models.Game;

namespace Cytavan.Client.Data.Objects.ViewModel;

public class CreateGameRequestViewModel
{
    public string GameName { get; set; } = string.Empty;
    public GamePlatformDto GamePlatform { get; set; } = null;

    public string? GameLink { get; set; }
}
