/*
 * Code-behind for a game request card that holds the game tile to show. If no tile is passed in,
 * it starts with an empty one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.FrontendComponents.ComponentsModels;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components.Cards;

public partial class GameRequestCardWebsite
{
    [Parameter]
    public GameTileDto Game { get; init; } = new();

    /// <summary>
    /// A dark colour with its alpha at 0.5, so it is half transparent.
    /// </summary>
    private const string ImgOpacityColor = "rgba(11, 22, 50, 0.5)";
}
