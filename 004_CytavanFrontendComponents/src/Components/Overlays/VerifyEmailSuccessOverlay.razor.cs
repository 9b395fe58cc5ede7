/*
 * Exposes open and close calls that show or hide a wrapped overlay and then re-render this
 * component; the overlay reference must be set first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Cytavan.FrontendComponents.Components.Overlays;

public partial class VerifyEmailSuccessOverlay
{
    protected CytavanOverlay? _overlay;

    [Inject] private IStringLocalizer _localizer { get; init; } = default!;

    public async Task OpenAsync()
    {
        await _overlay!.OpenAsync();
        // Re-renders this component once the wrapped overlay has finished opening or closing.
        StateHasChanged();
    }

    public async Task CloseAsync()
    {
        await _overlay!.CloseAsync();
        StateHasChanged();
    }
}
