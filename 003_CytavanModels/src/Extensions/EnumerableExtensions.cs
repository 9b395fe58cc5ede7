/*
 * Pages a sequence using a row count passed in by the caller, clamps the page number into range,
 * and reports the page count and the page actually used.
 */
namespace Cytavan.Models.Extensions;

public static class EnumerableExtensions
{
    public static IEnumerable<TSource> Pagination<TSource>(
        this IEnumerable<TSource> source,
        int pageNumber,
        int pageSize,
        int rowCount,
        out int pageCount,
        out int currentPage)
    {
        pageCount = 0;
        currentPage = 0;

        // A zero or negative page size would break the division below.
        if (pageSize <= 0)
        {
            throw new ArgumentException("pageSize must be greater than zero.");
        }

        // For rowCount 15 and pageSize 7: (14 / 7) + 1 = 3 pages; rowCount 0 still gives 1 page.
        pageCount = (Math.Max(rowCount - 1, 0) / pageSize) + 1;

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

        // Asking for page 5 of 3 clamps to page 3, which skips 14 items and takes up to 7.
        return source.Skip((pageNumber - 1) * pageSize).Take(pageSize);
    }
}
