/*
 * Holds the game tile for one search tab and a localizer; Game starts as a new GameTileDto rather
 * than null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components.SearchTabs
{
    public partial class CytavanSearchGameTab
    {
        [Parameter]
        public GameTileDto Game { get; set; } = new();

        [Inject]
        private IStringLocalizer _localizer { get; init; }
    }
}
