/*
 * Describes one game for MessagePack sync. It nests its titles, hints, released and prerelease
 * versions and affiliate links as objects, and refers to categories, developers and publishers by
 * plain long ids instead.
 */
using MessagePack;
using Cytavan.Models.Game;
using System;
using System.Collections.Generic;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class GameSyncDto
    {
        [Key(0)]
        public long Id { get; set; }

        [Key(1)]
        public short ReleaseYear { get; set; }

        [Key(2)]
        public DateTime? ActiveDate { get; set; }

        [Key(3)]
        public bool IsFeatured { get; set; }

        [Key(4)]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// These start and end dates, like the game pass dates below, come as nullable pairs, so
        /// either bound can be missing on its own.
        /// </summary>
        [Key(5)]
        public DateTime? FreeCheatsStartDate { get; set; }

        [Key(6)]
        public DateTime? FreeCheatsEndDate { get; set; }

        [Key(7)]
        public List<GameTitleDto> Titles { get; set; }

        [Key(8)]
        public List<GameHintsDto> Hints { get; set; }

        [Key(9)]
        public List<TgvSyncDto> Versions { get; set; }

        /// <summary>
        /// Holds bare ids, not objects, and like the other lists here it has no initializer, so it
        /// is null when not sent.
        /// </summary>
        [Key(10)]
        public List<long> CategoryIds { get; set; }

        [Key(11)]
        public List<long> DeveloperIds { get; set; }

        [Key(12)]
        public List<long> PublisherIds { get; set; }

        [Key(13)]
        public int TopGameUserCount { get; set; }

        [Key(14)]
        public bool IsActive { get; set; }

        [Key(15)]
        public List<TgvSyncDto> PrereleaseVersions { get; set; }

        [Key(16)]
        public DateTime? GamePassStartDate { get; set; }

        [Key(17)]
        public DateTime? GamePassEndDate { get; set; }


        /// <summary>
        /// Not nullable, so an unset forum category arrives as 0 rather than null.
        /// </summary>
        [Key(18)]
        public long ForumCategoryId { get; set; }

        [Key(19)]
        public bool IsRetired { get; set; }

        [Key(20)]
        public List<GameAffiliateLinkSyncDto> AffiliateLinks { get; set; }

        [Key(21)]
        public RetiredReasonLinkSyncDto RetiredReasonLink { get; set; }
    }
}
