/*
 * Holds one page of game explore results. Pages start at 1, so CurrentPage 3 of 3 has a previous
 * page but no next page.
 */
namespace Cytavan.Client.Data.Objects
{
    public class PagedGameExploreSearchResult
    {
        public List<GameExploreSearchResultDto> Items { get; set; } = new();
        public int TotalCount { get; set; }
        public int Count { get; set; }
        public int TotalPages { get; set; }
        public int CurrentPage { get; set; }
        public bool HasNextPage => CurrentPage < TotalPages;
        public bool HasPreviousPage => CurrentPage > 1;
    }
}
