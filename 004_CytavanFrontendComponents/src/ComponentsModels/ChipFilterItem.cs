using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.ComponentsModels
{
    /// <summary>
    /// ChipFilterItem
    /// </summary>
    /// <param name="Item">Selected item</param>
    public record ChipFilterItem<T>(
        T Item
        );
}
