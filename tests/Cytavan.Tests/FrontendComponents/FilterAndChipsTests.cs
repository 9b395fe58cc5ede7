/*
 * Tests the chip filter, single chips, filter tabs, the filter drawer and filter chips in bUnit.
 * Each test renders a component with callbacks that write into locals or counters, fires clicks or
 * key presses on its markup, then asserts on what the callbacks captured.
 */
using Bunit;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Chips;
using Cytavan.FrontendComponents.Components.Filter;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cytavan.Tests.FrontendComponents;

public class FilterAndChipsTests : ComponentTestContext
{
    [Fact]
    public void Chips_filter_reports_the_clicked_values_as_its_own_type()
    {
        IEnumerable<int>? selected = null;
        // The filter is generic over int, so the values it reports are ints, not objects.
        var cut = Render<CytavanChipsFilter<int>>(p => p
            .Add(c => c.Values, new[] { 1, 2, 3 })
            .Add(c => c.MultiSelection, true)
            .Add(c => c.OnSelectedChanged, values => selected = values)
            .Add(c => c.Chip, item => b =>
            {
                // The chip fragment builds a CytavanChip for each item with the render tree
                // builder; sequence numbers 0 to 2 are fixed per call site.
                b.OpenComponent<CytavanChip>(0);
                b.AddAttribute(1, nameof(CytavanChip.Value), item.Item);
                b.AddAttribute(2, nameof(CytavanChip.Text), item.Item.ToString());
                b.CloseComponent();
            }));

        // Clicking the second and then the third chip with MultiSelection keeps both selected, so
        // the last report is 2 and 3.
        cut.FindAll(".mud-chip")[1].Click();
        cut.FindAll(".mud-chip")[2].Click();

        Assert.Equal(new[] { 2, 3 }, selected);
    }

    [Fact]
    public void Chip_toggles_its_selection_on_enter()
    {
        var picks = new List<bool>();
        // The chip sits inside a MudChipSet in MultiSelection mode, because the set holds the
        // selection state.
        var cut = Render<MudChipSet<object>>(p => p
            .Add(c => c.SelectionMode, SelectionMode.MultiSelection)
            .AddChildContent<CytavanChip>(c => c.Add(x => x.Value, "a").Add(x => x.OnSelected, picks.Add)));

        // The first Enter selects the chip (true) and the second clears it (false).
        cut.Find(".mud-chip").KeyDown(new KeyboardEventArgs { Code = "Enter" });
        cut.Find(".mud-chip").KeyDown(new KeyboardEventArgs { Code = "Enter" });

        Assert.Equal(new[] { true, false }, picks);
    }

    [Fact]
    public void Filter_tab_sums_up_its_picks_marks_them_removable_and_raises_them_typed()
    {
        ICollection<string>? selected = null;
        // The filter tab is hosted inside MudExpansionPanels.
        var cut = Render<MudExpansionPanels>(p => p.AddChildContent<CytavanFilterTab<string>>(t => t
            .Add(c => c.Title, "Platforms")
            .Add(c => c.MultiSelection, true)
            .Add(c => c.ToStringFunc, s => s.ToUpper())
            .Add(c => c.SelectedValuesChanged, values => selected = values)
            .Add(c => c.ChildContent, b =>
            {
                foreach (var name in new[] { "steam", "epic" })
                {
                    b.OpenComponent<CytavanFilterItem>(0);
                    b.AddAttribute(1, nameof(CytavanFilterItem.Value), name);
                    b.AddAttribute(2, nameof(CytavanFilterItem.Title), name);
                    b.AddAttribute(3, nameof(CytavanFilterItem.DisplayRemoveIcon), true);
                    b.CloseComponent();
                }
            })));

        // Clicks the second item, "epic".
        cut.FindAll(".filter-list-item")[1].Click();

        Assert.Equal(new[] { "epic" }, selected);
        Assert.Contains("EPIC", cut.Find(".filter-selected-items").TextContent);
        // Both items set DisplayRemoveIcon, yet only the selected one shows a remove image.
        Assert.Single(cut.FindAll(".filter-remove-image"));
    }

    [Fact]
    public void Filter_drawer_buttons_raise_clear_and_apply()
    {
        var (cleared, applied) = (0, 0);
        var cut = Render<CytavanFilter>(p => p
            .Add(c => c.OnClearButtonClicked, () => cleared++)
            .Add(c => c.OnApplyButtonClicked, () => applied++));
        // Open runs through InvokeAsync on the renderer so the drawer renders its buttons before
        // they are looked up.
        cut.InvokeAsync(cut.Instance.Open);

        // The first grid button clears and the second applies; one clear and two applies give (1,
        // 2).
        var buttons = cut.FindAll(".mud-grid button");
        buttons[0].Click();
        buttons[1].Click();
        buttons[1].Click();

        Assert.Equal((1, 2), (cleared, applied));
    }

    [Fact]
    public void Filter_chip_navigates_on_enter_when_it_has_a_link_and_clears_otherwise()
    {
        var clears = 0;
        var linked = Render<FilterChip>(p => p.Add(c => c.Href, "/games?genre=1").Add(c => c.OnClear, () => clears++));
        // With an Href, Enter navigates to it through the NavigationManager and does not raise
        // OnClear.
        linked.Find(".mud-chip").KeyDown(new KeyboardEventArgs { Code = "Enter" });
        Assert.EndsWith("/games?genre=1", Services.GetRequiredService<NavigationManager>().Uri);
        Assert.Equal(0, clears);

        var plain = Render<FilterChip>(p => p.Add(c => c.OnClear, () => clears++));
        // Without an Href, NumpadEnter counts as Enter too and raises OnClear.
        plain.Find(".mud-chip").KeyDown(new KeyboardEventArgs { Code = "NumpadEnter" });
        Assert.Equal(1, clears);
    }
}
