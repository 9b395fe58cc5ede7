/*
 * Builds a date from separate day, month and year selections and exposes it as a two-way bindable
 * Value. Each Change method stores its part and rebuilds the backing _value through SetUpDate,
 * which assigns Value so that SetDate raises ValueChanged. Value reads null until all three parts
 * are selected. InitialValue seeds the selections only while no year has been picked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Components.Dropdown;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanDateTimePicker : ComponentBase
{
    private                 int?      _selectedDay;
    private                 int?      _selectedMonth;
    private                 int?      _selectedYear;
    private                 DateTime  _value;
    [Inject]  private       IStringLocalizer<CytavanDateTimePicker> _localizer { get; init; } = null!;
    [Parameter] public      string?            Class                           { get; init; }
    [Parameter] public      string?            Label                           { get; init; }
    [Parameter] public      bool               IsClient                        { get; init; } = false;
    [Parameter] public      DateTime?          InitialValue                    { get; init; }
    [Parameter] public EventCallback<DateTime?> ValueChanged { get; init; }

    [Parameter]
    public DateTime? Value
    {
        get => GetDate();
        set => SetDate(value);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Checking _selectedYear keeps a later parameter pass from overwriting a year that is
        // already selected.
        if (InitialValue is not null && _selectedYear is null)
        {
            SetDisplayedData(InitialValue);
        }
    }

    public void ChangeDay(int? day)
    {
        _selectedDay = day;
        if (day is not null)
        {
            // Month and year come from _value, which is default (year 1, January) until set, so
            // picking day 15 first gives 15 January of year 1.
            SetUpDate(_value.Year, _value.Month, day.Value);
        }
    }

    public void ChangeMonth(int? month)
    {
        _selectedMonth = month;
        if (month is not null)
        {
            SetUpDate(_value.Year, month.Value, _value.Day);
        }
    }

    public void ChangeYear(int? year)
    {
        _selectedYear = year;
        if (year is not null)
        {
            SetUpDate(year.Value, _value.Month, _value.Day);
        }
    }

    private void SetUpDate(int year, int month, int day)
    {
        // A day past the month's end falls back to 1, so day 31 with February 2023 gives 1
        // February instead of throwing.
        var date = new DateTime(year, month, day > DateTime.DaysInMonth(year, month) ? 1 : day);
        // SetDate ignores an unchanged date, so the callback is raised here instead, but only once
        // all three parts are selected.
        if (_value == date && Value != null)
        {
            ValueChanged.InvokeAsync(Value);
        }

        Value = date;
    }

    private DateTime? GetDate()
    {
        if (_selectedDay == null || _selectedMonth == null || _selectedYear == null)
        {
            return null;
        }

        return _value;
    }

    private void SetDate(DateTime? date)
    {
        // Null clears the backing value and all selections only when a complete date is showing;
        // otherwise null is ignored.
        if (date == null && Value != null)
        {
            _value = default;
            SetDisplayedData(null);
            return;
        }

        if (_value == date || date == null)
        {
            return;
        }

        _value = date.Value;
        // Selections follow the new value only when InitialValue was supplied.
        if (InitialValue is not null)
        {
            SetDisplayedData(_value);
        }

        // Raised only when day, month and year are all selected, since Value reads null otherwise.
        if (Value != null)
        {
            ValueChanged.InvokeAsync(Value);
        }

        StateHasChanged();
    }

    private void SetDisplayedData(DateTime? date)
    {
        _selectedDay   = (date == null ? null : date.Value.Day);
        _selectedMonth = (date == null ? null : date.Value.Month);
        _selectedYear  = (date == null ? null : date.Value.Year);
    }
}
