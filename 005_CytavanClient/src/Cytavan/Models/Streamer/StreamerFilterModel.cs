/*
 * Carries the streamer filter criteria. Ordering defaults to the Name value of FilterOrderBy with
 * one ascending Sort entry, and the id and login-name array filters start as null.
 */
using Cytavan.Models.Enums;
using Cytavan.Models.FilterEntries;
using Cytavan.Models.FilterProperties;
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Models.Streamer
{
    public class StreamerFilterModel
    {
        [CompareProperty(16)]
        public string? Query { get; set; }
        public string? OrderBy { get; set; } = FilterOrderBy.Name.ToString();
        /// <summary>
        /// Sort holds FilterSort names as strings, so the default array is just "Asc".
        /// </summary>
        public string[]? Sort { get; set; } = new[] { FilterSort.Asc.ToString() };

        [CompareProperty(3)]
        public string? Language { get; set; }
        public bool? IsLive { get; set; }
        public bool? IsBanned { get; set; }

        [CompareProperty(17)]
        public long[]? GameCategoryIds { get; set; } = null!;

        [CompareProperty(18)]
        public long[]? GamePlatformIds { get; set; } = null!;

        [CompareProperty(19)]
        public string[]? LoginNames { get; set; } = null;
    }
}
