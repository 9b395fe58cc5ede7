/*
 * Holds the state of a notification entry: the notification shown, a three-line clamp style and a
 * symbol limit for its description, and an expanded flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.Models.Notifications;

namespace Cytavan.FrontendComponents.Components;

public partial class NotificationItem : ComponentBase
{
    [Parameter] public NotificationDto Notification { get; init; } = new();

    private const string DescriptionHiddenStyle = "-webkit-line-clamp: 3;";
    private const int MaxCountOfDescriptionSymbols = 62;

    private bool _isExpanded;
}
