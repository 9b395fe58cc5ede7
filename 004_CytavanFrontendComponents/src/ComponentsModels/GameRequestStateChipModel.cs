using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.ComponentsModels
{
    /// <summary>
    /// GameRequestStateChipModel
    /// </summary>
    /// <param name="State">States</param>
    /// <param name="Color">Color of chip</param>
    public record GameRequestStateChipModel(
        GameRequestStates State,
        string Color
        );
}
