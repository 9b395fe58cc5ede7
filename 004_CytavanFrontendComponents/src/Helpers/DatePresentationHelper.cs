/*
 * Turns elapsed time into short localized phrases. ToLastSeenString measures how long ago a
 * timestamp was, and RuntimeToString scales a duration given in hours. Both walk from the largest
 * unit down, pick the first unit the value reaches, and divide by it with integer division, so the
 * result is rounded down. Each picks the singular key when the quotient is exactly 1 and the
 * plural key otherwise. The count goes to the injected localizer as a format argument, so the
 * wording comes from the resource files.
 */
using System;
using Microsoft.Extensions.Localization;

namespace Cytavan.FrontendComponents.Helpers
{
    public class DatePresentationHelper
    {
        private readonly IStringLocalizer<DatePresentationHelper> _localization;

        public DatePresentationHelper(IStringLocalizer<DatePresentationHelper> localization)
        {
            _localization = localization;
        }

        public string ToLastSeenString(DateTime date)
        {
            // DateTime subtraction ignores Kind, so this only measures real elapsed time when the
            // caller passes a UTC value. TimeSpan.Days holds whole days only, and a partial day is
            // dropped.
            var diff = DateTime.UtcNow - date;
            if (diff.Days >= 30)
            {
                if (diff.Days >= 365)
                {
                    // A year counts as 365 days: 400 days gives 400 / 365 = 1 and the singular
                    // key, while 800 days gives 2 and the plural key.
                    if (diff.Days / 365 == 1)
                    {
                        return _localization["DatePresentationHelper_year", diff.Days / 365];
                    }
                    else
                    {
                        return _localization["DatePresentationHelper_years", diff.Days / 365];
                    }
                }
                else
                {
                    // A month counts as 30 days, so this covers 30 to 364 days: 45 days gives 1
                    // month, and 364 days gives 12 months.
                    if (diff.Days / 30 == 1)
                    {
                        return _localization["DatePresentationHelper_month", diff.Days / 30];
                    }
                    else
                    {
                        return _localization["DatePresentationHelper_months", diff.Days / 30];
                    }
                }
            }
            else
            {
                if (diff.Days >= 7)
                {
                    // This covers 7 to 29 days: 10 days is 1 week, and 29 days is 4 weeks.
                    if (diff.Days / 7 == 1)
                    {
                        return _localization["DatePresentationHelper_week", diff.Days / 7];
                    }
                    else
                    {
                        return _localization["DatePresentationHelper_weeks", diff.Days / 7];
                    }
                }
                else
                {
                    if (diff.Days != 0)
                    {
                        if (diff.Days == 1)
                        {
                            return _localization["DatePresentationHelper_day", diff.Days];
                        }
                        else
                        {
                            return _localization["DatePresentationHelper_days", diff.Days];
                        }
                    }
                    else
                    {
                        // Under a whole day, TimeSpan.Hours is the hour part from 0 to 23, so 5
                        // hours 40 minutes shows as 5 hours.
                        if (diff.Hours != 0)
                        {
                            if (diff.Hours == 1)
                            {
                                return _localization["DatePresentationHelper_hour", diff.Hours];
                            }
                            else
                            {
                                return _localization["DatePresentationHelper_hours", diff.Hours];
                            }
                        }
                        else
                        {
                            // Less than an hour has passed, so minutes are not shown and the key
                            // is used without a count.
                            return _localization["DatePresentationHelper_now"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same unit ladder as ToLastSeenString, but on an hour count: 168 hours is a
        /// week, 720 hours a 30-day month, and 8760 hours a 365-day year.
        /// </summary>
        public string RuntimeToString(int runtimeInHours)
        {
            int displayUnit = runtimeInHours;
            if (displayUnit >= 168)
            {
                if (displayUnit >= 8760)
                {
                    // For example, 9000 hours gives 1 year, and 20000 hours gives 2 years.
                    displayUnit /= 8760;
                    
                    if (displayUnit == 1)
                    {
                        return _localization["unit_year", displayUnit];
                    }
                    else
                    {
                        return _localization["unit_years", displayUnit];
                    }
                }
                else
                {
                    if (displayUnit >= 720)
                    {
                        displayUnit /= 720;
                        
                        if (displayUnit == 1)
                        {
                            return _localization["unit_month", displayUnit];
                        }
                        else
                        {
                            return _localization["unit_months", displayUnit];
                        }
                    }
                    else
                    {
                        // This covers 168 to 719 hours: 500 hours gives 500 / 168 = 2 weeks.
                        displayUnit /= 168;
                        
                        if (displayUnit == 1)
                        {
                            return _localization["unit_week", displayUnit];
                        }
                        else
                        {
                            return _localization["unit_weeks", displayUnit];
                        }
                    }
                }
            }
            else
            {
                // displayUnit still equals runtimeInHours here, because nothing has divided it on
                // this branch. For example, 48 hours gives 2 days.
                if (runtimeInHours >= 24)
                {
                    displayUnit /= 24;
                    
                    if (displayUnit == 1)
                    {
                        return _localization["unit_day", displayUnit];
                    }
                    else
                    {
                        return _localization["unit_days", displayUnit];
                    }
                }
                else
                {
                    // Below 24 hours the value is shown as it is, and 0 or anything other than 1
                    // takes the plural key.
                    if (displayUnit == 1)
                    {
                        return _localization["unit_hour", displayUnit];
                    }
                    else
                    {
                        return _localization["unit_hours", displayUnit];
                    }
                }
            }
        }
    }
}
