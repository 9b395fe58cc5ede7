/*
 * Code-behind for a chip component with display and link parameters, plus a key handler that
 * navigates to the link when Enter is pressed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;

namespace Cytavan.FrontendComponents.Components.Chips;

public partial class GameCategoryChip : ComponentBase
{
  [Inject] NavigationManager _navigationManager { get; init; } = default!;
  [Inject] IStringLocalizer _localizer { get; init; } = default!;

  [Parameter] public string? Text { get; init; }
  [Parameter] public string? Icon { get; init; }
  [Parameter] public string? Href { get; init; }
  [Parameter] public bool LazyLoad { get; init; }
  [Parameter] public bool IsTabbable { get; init; }

  private void KeyPressed(KeyboardEventArgs e)
  {
    // Code names the physical key, so the main Enter and numpad Enter keys are checked separately.
    if (e.Code == "Enter" || e.Code == "NumpadEnter")
    {
      // A null, empty or whitespace Href makes the key press do nothing.
      if (!string.IsNullOrWhiteSpace(this.Href))
      {
        this._navigationManager.NavigateTo(this.Href);
      }
    }
  }
}
