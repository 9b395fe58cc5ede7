/*
 * Renders a forum thread entry whose link either carries a plain href or, when MaskLink is set,
 * swaps it for a click handler that navigates to Href in code or else invokes OnClick. Enter and
 * NumpadEnter key presses also navigate to Href.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Forum;

namespace Cytavan.FrontendComponents.Components.ForumThread;

public partial class CytavanForumThread : ComponentBase
{
   [Inject] private IStringLocalizer<CytavanForumThread> _localizer { get; init; } = null!;
   [Inject] private DatePresentationHelper _datePresentationHelper { get; set; } = null!;
   [Inject] private NavigationManager _navigationManager { get; init; } = null!;

   [Parameter] public ForumThreadDto Thread { get; init; } = null!;
   [Parameter] public string Href { get; init; } = string.Empty;
   [Parameter] public EventCallback OnClick { get; init; }
   [Parameter] public bool DisplayCategoryLink { get; init; }
   [Parameter] public bool MaskLink { get; init; }
   [Parameter] public RenderFragment ThreadHierarchy { get; init; } = null!;
   /// <summary>
   /// Rebuilt on every read, so each render sees the current MaskLink and Href values.
   /// </summary>
   private Dictionary<string, object> LinkAttributes => GetLinkAttributes();

   private Dictionary<string, object> GetLinkAttributes()
   {
      Dictionary<string, object> attributes = new();

      // A masked link gets no href attribute, so navigation happens only through HandleClick.
      if (MaskLink)
         attributes.Add("onclick", EventCallback.Factory.Create(this, HandleClick));
      else
         attributes.Add("href", Href);

      return attributes;
   }

   private async Task HandleClick()
   {
      // Href takes priority over OnClick; when Href is empty and no delegate is bound, the click
      // does nothing.
      if (!string.IsNullOrEmpty(Href))
         _navigationManager.NavigateTo(Href);
      else if (OnClick.HasDelegate)
         await OnClick.InvokeAsync();
   }
   private void OnEnterPress(KeyboardEventArgs e)
   {
      // Unlike HandleClick, this checks neither whether Href is empty nor OnClick.
      if (e is { Code: "Enter" or "NumpadEnter" })
         _navigationManager.NavigateTo(Href);
   }
}
