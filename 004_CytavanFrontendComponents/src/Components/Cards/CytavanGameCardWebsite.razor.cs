/*
 * Renders a game tile as a card: a cover area holding the title, the code count and one masked
 * icon per platform. The LazyLoad flag decides, through three computed properties, whether the
 * cover is set at once as an inline background or only stored in data-src next to the lazy
 * classes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components.Cards;

public class CytavanGameCardWebsite : ComponentBase
{
    [Parameter]
    public bool LazyLoad { get; init; } = true;

    [Parameter]
    public GameCardModel Game { get; init; } 
    
    [Inject]
    private IStringLocalizer<CytavanGameCardWebsite> _localizer { get; init; }

    /// <summary>
    /// When LazyLoad is true, the class gains "lazy asyncImage", data-src holds the cover URI and
    /// style is null. When it is false, data-src is null and style sets background-image directly.
    /// A null string attribute is omitted from the element, so each mode emits only one of the two.
    /// </summary>
    private string ImageClass => LazyLoad ? "game-card__image lazy asyncImage" : "game-card__image";
    private string? ImageDataSrc => LazyLoad ? Game.GameTile.CoverUri : null;
    private string? ImageStyle => LazyLoad ? null : $"background-image: url({Game.GameTile.CoverUri});";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "game-card");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", ImageClass);
        builder.AddAttribute(4, "data-src", ImageDataSrc);
        builder.AddAttribute(5, "style", ImageStyle);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "game-card__title");
        builder.OpenElement(8, "span");
        builder.AddContent(9, Game.GameTile.Name);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "game-card__stats");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "game-codes");
        // A count of 12 renders as "12", a space and the localized word, as three adjacent text
        // nodes.
        builder.AddContent(14, Game.GameTile.CheatCount);
        builder.AddContent(15, " ");
        builder.AddContent(16, (string)_localizer["game_tile_codes_word"]);
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "game-platforms");
        // With no platform list, the container div is still rendered but stays empty.
        if (Game?.GamePlatforms != null)
        {
            foreach (GamePlatformDto platform in Game.GamePlatforms)
            {
                // Sequence numbers repeat on each iteration because they identify the code
                // position, not the item.
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "game-platform__image");
                // The icon acts as a CSS mask, with a -webkit- prefixed copy, so the element's own
                // background shows through the icon's shape.
                builder.AddAttribute(21, "style", $"mask-image: url({platform.IconUri}); -webkit-mask-image: url({platform.IconUri});");
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
