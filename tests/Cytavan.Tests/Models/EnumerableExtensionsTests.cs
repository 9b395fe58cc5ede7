/*
 * Checks Pagination on 21 rows with a page size of 10, which gives three pages. The page number is
 * clamped into 1 to 3, an empty source still reports one page, and a page size below one throws.
 */
using Cytavan.Models.Extensions;

namespace Cytavan.Tests.Models;

public class EnumerableExtensionsTests
{
    static readonly int[] Rows = Enumerable.Range(1, 21).ToArray();

    [Theory]
    [InlineData(2, 2, new[] { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 })]
    [InlineData(0, 1, new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 })] // below 1: first page
    [InlineData(9, 3, new[] { 21 })] // past the end: last page
    public void Pagination_takes_the_page_and_clamps_its_number(int pageNumber, int expectedPage, int[] expected)
    {
        var page = Rows.Pagination(pageNumber, 10, Rows.Length, out var pageCount, out var currentPage);

        Assert.Equal(expected, page);
        Assert.Equal(3, pageCount);
        Assert.Equal(expectedPage, currentPage);
    }

    [Fact]
    public void Pagination_has_one_page_without_rows_and_rejects_a_page_size_below_one()
    {
        Assert.Empty(Array.Empty<int>().Pagination(1, 10, 0, out var pageCount, out _));
        Assert.Equal(1, pageCount);
        Assert.Throws<ArgumentException>(() => Rows.Pagination(1, 0, Rows.Length, out _, out _));
    }
}
