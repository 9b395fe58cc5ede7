/*
 * One selectable version entry that shows Text and, when chosen, passes its own Value to the
 * OnClick callback supplied by the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.GameDetails;

public partial class CytavanVersionSelectionDropdownItem<T> : ComponentBase
{
    [Parameter] public string Text { get; set; }
    [Parameter] public bool IsSelected { get; set; } = false;
    [Parameter] public T Value { get; set; }
    [Parameter] public EventCallback<T> OnClick { get; set; }

    private async Task SelectVersion()
    {
        await OnClick.InvokeAsync(Value);
    }
}
