/*
 * Extension helpers: Pagination returns one page of a sequence with the page number clamped to the
 * available pages, and ToHumanReadableString turns a past UTC moment into a localized relative-age
 * text.
 */
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Services;

public static class GeneralService
{
    /// <summary>
    /// Pagination method based on LINQ Pagination. <br />
    /// Note: The total page count is the ceiling of the number of rows divided by the page size.
    /// </summary>
    public static IEnumerable<TSource> Pagination<TSource>(this IEnumerable<TSource> source, int pageNumber, int pageSize, int rowCount, out int pageCount,
                                                           out int                    currentPage)
    {
        pageCount = 0;
        currentPage = 0;

        if (pageSize <= 0)
        {
            throw new ArgumentException("pageSize must be greater than zero.");
        }

        // Ceiling for the total number of pages
        pageCount = Math.Max(rowCount - 1, 0) / pageSize + 1;

        // Out-of-range page numbers are clamped: 0 becomes 1, and page 5 of 3 becomes 3, which
        // skips 20 rows and takes the last 5 of 25.
        if (pageNumber < 1)
        {
            currentPage = 1;
            pageNumber = 1;
        }
        else if (pageNumber > pageCount)
        {
            pageNumber = pageCount;
            currentPage = pageCount;
        }
        else
        {
            currentPage = pageNumber;
        }

        return source.Skip((pageNumber - 1) * pageSize).Take(pageSize);
    }

    public static string ToHumanReadableString(this DateTime date, IStringLocalizer localizer)
    {
        // The date is compared with UtcNow, so it must be in UTC. Years count as 365 days and
        // months as 30, and only the largest unit is shown: 45 days gives one month, and 3 days 5
        // hours gives 3 days.
        var timeSpan = DateTime.UtcNow - date;

        if (timeSpan.Days >= 365)
        {
            var numberOfYears = timeSpan.Days / 365;
            return numberOfYears == 1
                       ? localizer["DatePresentationHelper_year", numberOfYears]
                       : localizer["DatePresentationHelper_years", numberOfYears];
        }

        if (timeSpan.Days >= 30)
        {
            var numberOfMonths = timeSpan.Days / 30;
            return numberOfMonths == 1
                       ? localizer["DatePresentationHelper_month", numberOfMonths]
                       : localizer["DatePresentationHelper_months", numberOfMonths];
        }

        if (timeSpan.Days >= 7)
        {
            var numberOfWeeks = timeSpan.Days / 7;
            return numberOfWeeks == 1
                       ? localizer["DatePresentationHelper_week", numberOfWeeks]
                       : localizer["DatePresentationHelper_weeks", numberOfWeeks];
        }

        if (timeSpan.Days != 0)
        {
            return timeSpan.Days == 1
                       ? localizer["DatePresentationHelper_day", timeSpan.Days]
                       : localizer["DatePresentationHelper_days", timeSpan.Days];
        }

        if (timeSpan.Hours != 0)
        {
            return timeSpan.Hours == 1
                       ? localizer["DatePresentationHelper_hour", timeSpan.Hours]
                       : localizer["DatePresentationHelper_hours", timeSpan.Hours];
        }

        // Anything under an hour reads as now.
        return localizer["DatePresentationHelper_now"];
    }
}
