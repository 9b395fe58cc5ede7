/*
 * Describes one skin for MessagePack sync: its display and internal names, image and avatar frame
 * URIs, a sound pack name, an int tier level and free and unlockable access flags.
 */
namespace Cytavan.Models
{
    using MessagePack;


    [MessagePackObject]
    public class SkinSyncDto
    {
        [Key(0)]
        public long Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public string InternalName { get; set; }

        [Key(3)]
        public string ImageUri { get; set; }

        [Key(4)]
        public int TierLevel { get; set; }

        /// <summary>
        /// The four access flags are separate booleans, so any combination of free and unlockable
        /// access can be sent.
        /// </summary>
        [Key(5)]
        public bool IsFreeForAll { get; set; }

        [Key(6)]
        public bool IsFreeForPremium { get; set; }

        [Key(7)]
        public bool UnlockableByFree { get; set; }

        [Key(8)]
        public bool UnlockableByPremium { get; set; }

        [Key(9)]
        public string Soundpack { get; set; }

        [Key(10)]
        public string AvatarFrameUri { get; set; }
    }
}
