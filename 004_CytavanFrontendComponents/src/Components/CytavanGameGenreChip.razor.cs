/*
 * Renders a game genre as a chip, linked through Href, inside a span. The chip shows a 30 by 30
 * icon, whose alt text is localized from the genre name, followed by the name as plain text.
 * LazyLoad selects one of two image setups that differ only in how the icon URL is supplied and
 * whether the "lazy" class is added.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components;

public class CytavanGameGenreChip : ComponentBase
{
    [Inject] 
    private IStringLocalizer? _localizer { get; init; }
    
    [Parameter]
    public string? Text { get; init; }
    [Parameter]
    public string? Icon { get; init; }
    [Parameter] 
    public string? Href { get; init; }
    [Parameter]
    public bool LazyLoad { get; init; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "b-oj9rxp2pha");
        builder.OpenComponent<MudChip<object>>(2);
        builder.AddComponentParameter(3, "Class", "py-5 game-genre-chip");
        builder.AddComponentParameter(4, "Href", Href);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(chipBuilder =>
        {
            // With LazyLoad, the URL is passed only as data-src and Src stays unset, so this
            // component itself never gives the image a source.
            if (LazyLoad)
            {
                chipBuilder.OpenComponent<MudImage>(6);
                chipBuilder.AddComponentParameter(7, "data-src", Icon);
                chipBuilder.AddComponentParameter(8, "Class", "game-genre-chip-icon lazy");
                chipBuilder.AddComponentParameter(9, "Style", "margin-right: 6px;");
                chipBuilder.AddComponentParameter(10, "Width", (int?)30);
                chipBuilder.AddComponentParameter(11, "Height", (int?)30);
                // The localized format gets Text as its argument, with null replaced by an empty
                // string.
                chipBuilder.AddComponentParameter(12, "Alt", (string)_localizer!["game_genre_chip_alt_txt", Text ?? string.Empty]);
                chipBuilder.CloseComponent();
            }
            else
            {
                // The branches use separate sequence numbers (6 to 12 and 13 to 19). When LazyLoad
                // changes between renders, the diff therefore replaces the image instead of
                // updating it in place.
                chipBuilder.OpenComponent<MudImage>(13);
                chipBuilder.AddComponentParameter(14, "Src", Icon);
                chipBuilder.AddComponentParameter(15, "Class", "game-genre-chip-icon");
                chipBuilder.AddComponentParameter(16, "Style", "margin-right: 6px;");
                chipBuilder.AddComponentParameter(17, "Width", (int?)30);
                chipBuilder.AddComponentParameter(18, "Height", (int?)30);
                chipBuilder.AddComponentParameter(19, "Alt", (string)_localizer!["game_genre_chip_alt_txt", Text ?? string.Empty]);
                chipBuilder.CloseComponent();
            }

            chipBuilder.OpenComponent<CytavanPlainText>(20);
            chipBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(textBuilder =>
            {
                // The same Text feeds both the alt argument and this label.
                textBuilder.AddContent(22, Text);
            }));
            chipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
