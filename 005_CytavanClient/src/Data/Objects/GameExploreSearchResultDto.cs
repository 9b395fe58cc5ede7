/*
 * Describes one game in the explore and search lists, either as returned by the game API or as
 * mapped from a cached GameDto, with per-user flags next to the catalog data.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Objects
{
    public class GameExploreSearchResultDto
    {
        public long Id { get; set; }

        public string? Name { get; set; }

        public string? Line1 { get; set; }

        public string? Line2 { get; set; }

        public string? LogoContentType { get; set; }

        /// <summary>
        /// Each image comes as a pair: a content type plus Base64 data.
        /// </summary>
        public string? LogoBase64Content { get; set; }

        public string? TitleImageContentType { get; set; }

        public string? TitleImageBase64Content { get; set; }

        /// <summary>
        /// GameClientService fills this from MobileAppService after it retrieves the game.
        /// </summary>
        public bool IsFavorite { get; set; }

        public GameStatus GameStatus { get; set; }

        public int ViewCount { get; set; }

        public string? CoverUri { get; set; }

        public int CheatCount { get; set; }

        public bool IsInstalled { get; set; }

        public DateTime? Updated { get; set; }

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<long> PlatformIds { get; set; } = [];

        public DateTime? GamePassStartDate { get; set; }

        public DateTime? GamePassEndDate { get; set; }

        public GameRequestStates? RequestStatus { get; set; }

        public string? Version { get; set; }

        public Cytavan.Client.Data.Enums.ItemUpdateStatus? UpdateStatus { get; set; }
    }
}
