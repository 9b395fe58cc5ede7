/*
 * Describes one comparison row: a label, the basic and premium cell values, and a flag that
 * highlights the premium cell.
 */
namespace Cytavan.Client.Data.Components.Pricing
{
    public sealed class ClientPricingComparisonRow
    {
        /// <summary>
        /// Cell values equal to these markers render as symbols instead of text.
        /// </summary>
        public const string CheckValue = "__check__";
        public const string DoubleCheckValue = "__double_check__";
        public const string DashValue = "__dash__";

        public string Label { get; init; } = string.Empty;
        public string BasicValue { get; init; } = string.Empty;
        public string PremiumValue { get; init; } = string.Empty;
        public bool PremiumValueHighlight { get; init; }
    }
}
