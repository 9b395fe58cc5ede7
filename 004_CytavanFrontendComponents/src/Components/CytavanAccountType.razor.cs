/*
 * Code-behind for a Blazor component that receives an AccountTypes value as a parameter and has an
 * EnumDisplayHelper injected by the framework.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Components
{
    public partial class CytavanAccountType
    {
        [Inject]
        private EnumDisplayHelper _displayHelper { get; set; }

        [Parameter]
        public AccountTypes AccountType { get; set; }
    }
}
