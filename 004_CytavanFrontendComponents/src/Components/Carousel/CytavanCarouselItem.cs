/*
 * Adds a style string to the MudBlazor carousel item that hides it when it is not visible.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.Carousel;

public partial class CytavanCarouselItem: MudCarouselItem
{
    private string VisibilityStyle =>  Visible ? "" : "display: none;";
}
