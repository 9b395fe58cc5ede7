/*
 * Carries one game request state to the component's markup, with injected helpers for enum display
 * text and localization. ShowHint and IsOverlay are display switches, and both default to false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Components.Statuses
{
    public partial class RequestStatus
    {
        [Inject]
        private EnumDisplayHelper _enumDisplayHelper { get; init; }
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Parameter]
        public GameRequestStates Status { get; set; }

        [Parameter]
        public bool ShowHint { get; set; } = false;

        [Parameter]
        public bool IsOverlay { get; set; } = false;
    }
}
