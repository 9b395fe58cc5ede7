/*
 * Renders a pricing comparison grid: a header with an empty cell, the basic heading and a premium
 * heading preceded by a crown span, then one row per entry in Rows with its label, basic value and
 * premium value. BuildRenderTree writes the frames directly with RenderTreeBuilder and passes each
 * value cell to BuildValue. BuildValue turns the marker strings from ClientPricingComparisonRow
 * into check, double-check or dash spans and writes any other string as plain text. Premium cells
 * get an extra check modifier class and, when a row asks for it, a highlight span placed before
 * the value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Cytavan.Client.Data.Components.Pricing
{
    public class ClientPricingComparison : ComponentBase
    {
        /// <summary>
        /// Every element, including those written inside markup strings, carries this attribute so
        /// that the component's scoped style rules match them.
        /// </summary>
        private const string ScopeAttribute = "b-dbp4i0hktq";

        /// <summary>
        /// Defaults to an empty array, so leaving the parameter unset renders only the header.
        /// </summary>
        [Parameter, EditorRequired] public IReadOnlyList<ClientPricingComparisonRow> Rows { get; set; } = Array.Empty<ClientPricingComparisonRow>();
        [Parameter] public string BasicHeaderText { get; set; } = string.Empty;
        [Parameter] public string PremiumHeaderText { get; set; } = string.Empty;

        /// <summary>
        /// The marker tests use exact, case-sensitive string equality, so a value that differs in
        /// case or spacing from a marker is shown as text.
        /// </summary>
        private static bool IsCheckValue(string value) => value == ClientPricingComparisonRow.CheckValue;
        private static bool IsDoubleCheckValue(string value) => value == ClientPricingComparisonRow.DoubleCheckValue;
        private static bool IsDashValue(string value) => value == ClientPricingComparisonRow.DashValue;
        /// <summary>
        /// For example, GetCheckClass(true) gives "client-pricing-comparison__check
        /// client-pricing-comparison__check--premium", while false gives only the base class.
        /// </summary>
        private static string GetCheckClass(bool isPremium) => "client-pricing-comparison__check" + (isPremium ? " client-pricing-comparison__check--premium" : string.Empty);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "client-pricing-comparison");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "client-pricing-comparison__header");
            builder.AddAttribute(5, ScopeAttribute);
            // This empty span fills the header cell above the row labels, so the two headings line
            // up with the value columns.
            builder.AddMarkupContent(6, "<span " + ScopeAttribute + "></span>\r\n        ");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "client-pricing-comparison__header__value");
            builder.AddAttribute(9, ScopeAttribute);
            builder.AddContent(10, BasicHeaderText);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n        ");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "client-pricing-comparison__header__value client-pricing-comparison__premium-heading");
            builder.AddAttribute(14, ScopeAttribute);
            builder.AddMarkupContent(15, "<span class=\"client-pricing-comparison__crown\" aria-hidden=\"true\" " + ScopeAttribute + "></span>\r\n            ");
            builder.AddContent(16, PremiumHeaderText);
            builder.CloseElement();
            builder.CloseElement();

            // Sequence numbers repeat for every row. This keeps each row's frames in the same
            // positions for diffing.
            foreach (var row in Rows)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "client-pricing-comparison__row");
                builder.AddAttribute(19, ScopeAttribute);

                builder.OpenElement(20, "span");
                builder.AddAttribute(21, "class", "client-pricing-comparison__label");
                builder.AddAttribute(22, ScopeAttribute);
                builder.AddContent(23, row.Label);
                builder.CloseElement();
                builder.AddMarkupContent(24, "\r\n            ");

                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "client-pricing-comparison__value");
                builder.AddAttribute(27, ScopeAttribute);
                // The basic cell passes base sequence 28, and BuildValue uses up to 28+14=42. That
                // is why the next frame starts at 43.
                BuildValue(builder, 28, row.BasicValue, false);
                builder.CloseElement();
                builder.AddMarkupContent(43, "\r\n            ");

                builder.OpenElement(44, "span");
                builder.AddAttribute(45, "class", "client-pricing-comparison__value");
                builder.AddAttribute(46, ScopeAttribute);
                // The highlight span is emitted only when the flag is set and goes before the
                // value content.
                if (row.PremiumValueHighlight)
                {
                    builder.AddMarkupContent(47, "<span class=\"client-pricing-comparison__value__highlight\" " + ScopeAttribute + "></span>");
                }
                BuildValue(builder, 48, row.PremiumValue, true);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Each branch offsets the sequence differently so that check, double check, dash and text
        /// never share sequence numbers. From base 48 these are 48, 52–60, 61 and 62.
        /// </summary>
        private static void BuildValue(RenderTreeBuilder builder, int sequence, string value, bool isPremium)
        {
            if (IsCheckValue(value))
            {
                BuildCheck(builder, sequence, isPremium);
            }
            else if (IsDoubleCheckValue(value))
            {
                // A double check is two check spans separated by whitespace markup, using offsets
                // 4–7, 8 and 9–12.
                BuildCheck(builder, sequence + 4, isPremium);
                builder.AddMarkupContent(sequence + 8, "\r\n                    ");
                BuildCheck(builder, sequence + 9, isPremium);
            }
            else if (IsDashValue(value))
            {
                builder.AddMarkupContent(sequence + 13, "<span class=\"client-pricing-comparison__dash\" aria-hidden=\"true\" " + ScopeAttribute + "></span>");
            }
            else
            {
                builder.AddContent(sequence + 14, value);
            }
        }

        /// <summary>
        /// Uses four consecutive sequence numbers starting at the given value: the element, its
        /// class, aria-hidden and the scope attribute.
        /// </summary>
        private static void BuildCheck(RenderTreeBuilder builder, int sequence, bool isPremium)
        {
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 1, "class", GetCheckClass(isPremium));
            builder.AddAttribute(sequence + 2, "aria-hidden", "true");
            builder.AddAttribute(sequence + 3, ScopeAttribute);
            builder.CloseElement();
        }
    }
}
