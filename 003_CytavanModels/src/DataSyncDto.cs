/*
 * Bundles the whole set of synced reference data into one MessagePack payload. Each integer Key
 * fixes a member's position in the serialized array, so sender and receiver must use the same
 * numbering, and renumbering a key shifts the layout. Most members are lists of per-entity sync
 * objects, while Settings and TruspilotRating are single objects.
 */
using MessagePack;
using System.Collections.Generic;
using Cytavan.Models;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class DataSyncDto
    {
        /// <summary>
        /// None of these lists has an initializer, so a section that is left unset or sent as nil
        /// stays null after deserialization, and readers must check for null before iterating.
        /// </summary>
        [Key(0)]
        public List<CountrySyncDto> Countries { get; set; }

        [Key(1)]
        public List<CurrencySyncDto> Currencies { get; set; }

        [Key(2)]
        public List<GameCategorySyncDto> GameCategories { get; set; }

        [Key(3)]
        public List<GameDeveloperSyncDto> GameDevelopers { get; set; }

        [Key(4)]
        public List<GamePublisherSyncDto> GamePublishers { get; set; }

        [Key(5)]
        public List<GamePlatformSyncDto> GamePlatforms { get; set; }

        [Key(6)]
        public List<GameRequestSyncDto> GameRequests { get; set; }

        [Key(7)]
        public List<GameSyncDto> Games { get; set; }

        [Key(8)]
        public List<GenderSyncDto> Genders { get; set; }

        [Key(9)]
        public List<LanguageSyncDto> Languages { get; set; }

        [Key(10)]
        public List<TextblockSyncDto> Texts { get; set; }

        [Key(11)]
        public List<CheatGroupSyncDto> CheatGroups { get; set; }

        [Key(12)]
        public List<ClientPatchnoteSyncDto> Patchnotes { get; set; }

        /// <summary>
        /// Uses the same GameSyncDto shape as Games but under its own key, so prerelease and
        /// released games arrive in separate lists.
        /// </summary>
        [Key(13)]
        public List<GameSyncDto> PrereleaseGames { get; set; }

        [Key(14)]
        public SettingSyncDto Settings { get; set; }

        [Key(15)]
        public TrustpilotSyncDto TruspilotRating { get; set; }

        [Key(16)]
        public List<SkinSyncDto> Skins { get; set; }

        [Key(17)]
        public List<SurveySyncDto> Surveys { get; set; }

        [Key(18)]
        public List<GuideSyncDto> Guides { get; set; }

        [Key(19)]
        public List<ClientImageSyncDto> ClientImages { get; set; }

        [Key(20)]
        public List<RetiredReasonSyncDto> RetiredReasons { get; set; }
    }
}
