/*
 * Code-behind for a featured game card that gets a game tile, a detail URL and a size. A click, or
 * an Enter key press, sends the user to GameDetailUrl. The text style is picked once from the size
 * when the card is initialized.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.FrontendComponents.ComponentsModels;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components.Cards;

public partial class CytavanFeaturedGameCard
{
    [Inject]
    private IStringLocalizer<CytavanGameCardWebsite> _localizer { get; init; }

    [Inject]
    private NavigationManager _navigation { get; init; }

    [Parameter]
    [EditorRequired]
    public string GameDetailUrl { get; init; }

    [Parameter]
    public CytavanGameCardSize CardSize { get; init; }

    [Parameter]
    public GameTileDto Game { get; init; } = new();

    [Parameter]
    public Typo LabelTypo { get; init; } = Typo.subtitle2;

    private Typo _typo { get; set; } = Typo.subtitle1;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // This runs only at initialization, so a later CardSize change leaves _typo as it is. The
        // default size gets subtitle2 and every other size gets subtitle1.
        _typo = CardSize == default ? Typo.subtitle2 : Typo.subtitle1;
    }

    private void NavigateToDetailPage()
    {
        _navigation.NavigateTo(GameDetailUrl);
    }

    private void NavigateToDetailPagePress(KeyboardEventArgs e)
    {
        // Code names the physical key, so both the main Enter key and the keypad Enter key
        // navigate. Any other key does nothing.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            _navigation.NavigateTo(GameDetailUrl);
        }
    }
}
