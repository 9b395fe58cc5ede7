/*
 * On initialization, navigates to `/login` without forcing a full page reload.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Shared;

public class RedirectToLogin : ComponentBase
{
   [Inject] private NavigationManager _navManger { get; init; } = default!;

   protected override void OnInitialized()
   {
      this._navManger.NavigateTo("/login", false);
   }
}
