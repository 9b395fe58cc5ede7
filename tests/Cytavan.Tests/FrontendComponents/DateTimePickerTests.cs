/*
 * Sets year and month on the date-time picker through the renderer, checks that nothing is
 * reported, then sets the day and expects the full date.
 */
using Bunit;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Tests.FrontendComponents;

public class DateTimePickerTests : ComponentTestContext
{
    [Fact]
    public async Task Picker_reports_the_date_once_day_month_and_year_are_picked()
    {
        // The popover provider is rendered first so the picker's MudBlazor popovers have a host.
        Render<MudBlazor.MudPopoverProvider>();
        DateTime? reported = null;
        var cut = Render<CytavanDateTimePicker>(p => p.Add(c => c.ValueChanged, (DateTime? value) => reported = value));

        await cut.InvokeAsync(() => cut.Instance.ChangeYear(2000));
        await cut.InvokeAsync(() => cut.Instance.ChangeMonth(1));
        // Year and month alone are not enough to report a value.
        Assert.Null(reported);
        await cut.InvokeAsync(() => cut.Instance.ChangeDay(1));

        Assert.Equal(new DateTime(2000, 1, 1), reported);
    }
}
