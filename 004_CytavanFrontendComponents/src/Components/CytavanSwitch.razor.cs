/*
 * A two-way bindable on/off switch: Value and ValueChanged form the binding pair, and two computed
 * styles hide whichever icon does not match the current state.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.FrontendComponents.Components
{
    public partial class CytavanSwitch
    {
        private const string HiddenStyle = "display: none;";

        /// <summary>
        /// When Value is true the active icon gets no style and the inactive one gets display:
        /// none; false reverses this.
        /// </summary>
        private string _activeIconStyle => Value ? string.Empty : HiddenStyle;
        private string _inactiveIconStyle => Value ? HiddenStyle : string.Empty;

        [Parameter]
        public bool Value { get; set; } = false;

        [Parameter]
        public EventCallback<bool> ValueChanged { get; set; }

        [Parameter]
        public bool ReadOnly { get; init; } = false;

        [Parameter]
        public string Label { get; set; }

        /// <summary>
        /// Value is set locally before notifying, so the icon styles follow the new state right
        /// away.
        /// </summary>
        private async Task ChangeValue(bool value)
        {
            Value = value;
            await ValueChanged.InvokeAsync(Value);
        }
    }
}
