/*
 * Renders a ticket type as a MudChip holding an icon and a localized label, with the TicketType
 * enum value itself passed as the chip's Value. Unlike the state chips it has no wrapper element,
 * so the chip is the root. ChipClass, ChipStyles and TextClass let the caller style it directly.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Components.Chips;

public class TicketTypeChip : ComponentBase
{
    [Parameter]
    public string? ChipClass { get; set; }
    [Parameter]
    public string? TextClass { get; set; }
    [Parameter]
    public string? ChipStyles { get; set; }
    [Parameter]
    public TicketTypes TicketType { get; set; }
    [Parameter]
    public bool IsClient { get; set; }
    
    [Inject]
    private IStringLocalizer _localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChip<object>>(0);
        builder.AddComponentParameter(1, "Value", TicketType);
        builder.AddComponentParameter(2, "Style", ChipStyles);
        builder.AddComponentParameter(3, "Class", ChipClass);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(chipBuilder =>
        {
            chipBuilder.OpenElement(5, "div");
            // The icon is a CSS class from TicketTypesIconsHelper with " icon" appended, and the
            // div has no content of its own.
            chipBuilder.AddAttribute(6, "class", TicketTypesIconsHelper.GetTicketIcon(TicketType) + " icon");
            chipBuilder.AddAttribute(7, "b-3869e6evms");
            chipBuilder.CloseElement();
            chipBuilder.AddMarkupContent(8, "\r\n    ");
            chipBuilder.OpenComponent<CytavanPlainText>(9);
            // Client views shift the label down by 3px; otherwise an empty style is passed.
            chipBuilder.AddComponentParameter(10, "Style", IsClient ? "margin-top:3px;" : "");
            chipBuilder.AddComponentParameter(11, "Class", TextClass);
            chipBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder =>
            {
                // The resource key is built from the enum name, so a member named Billing looks up
                // "SupportCategoryBilling".
                textBuilder.AddContent(13, (string)_localizer[$"SupportCategory{TicketType}"]);
            }));
            chipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
