/*
 * Holds one streamer top pick. GameExploreFilterAsync caches these by Id and adds only the picks
 * whose Id the local context cannot find.
 */
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Models.FilterEntries
{
    [Display(ResourceType = typeof(WebsiteResources), Name = "top_pick")]
    public class StreamerTopPickDto
    {
        public long Id { get; set; }

        [Display(ResourceType = typeof(WebsiteResources), Name = "top_pick")]
        public string Label { get; set; } = default!;

        public string Phrase { get; set; } = default!;
    }
}
