using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.ComponentsModels
{
    /// <summary>
    /// TicketStateChipModel
    /// </summary>
    /// <param name="TicketState">States</param>
    /// <param name="Color">Color of chip</param>
    public record TicketStateChipModel(
        TicketStates TicketState,
        string Color
        );
}
