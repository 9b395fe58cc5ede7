/*
 * Wraps a MudBlazor chip so that pressing Enter toggles its selection and reports the new state to
 * the parent through OnSelected.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;


namespace Cytavan.FrontendComponents.Components.Chips
{
    public partial class CytavanChip : ComponentBase
    {
        private MudChip<object> _mudChip;
        [Parameter] public string ChipStyles { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public object Value { get; set; }
        [Parameter] public bool IsTabbable { get; set; } = false;
        [Parameter] public bool IsDisabled { get; set; } = false;
        [Parameter] public string IconClass { get; set; }
        [Parameter] public Typo Typo { get; set; }

        [Parameter]
        public EventCallback<bool> OnSelected { get; set; }
        private async Task KeyPressed(KeyboardEventArgs e)
        {
            // Only the main and numpad Enter key codes toggle; every other key is ignored.
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                // The chip is flipped before the callback runs, so the parent receives the new
                // selection state.
                _mudChip.Selected = !_mudChip.Selected;
                await OnSelected.InvokeAsync(_mudChip.Selected);
                // Re-renders after the callback so the chip shows the flipped state.
                StateHasChanged();
            }
        }
    }
}
