/*
 * Carries one game request in MessagePack's keyed array layout: Weight, State and Reason are
 * packed as single bytes, and the optional fields are nullable.
 */
using MessagePack;
using Cytavan.Models.Game;
using System;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class GameRequestSyncDto
    {
        [Key(0)]
        public long Id { get; set; }

        [Key(1)]
        public string GameTitle { get; set; }


        [Key(2)]
        public string CoverUri { get; set; }

        [Key(3)]
        public byte Weight { get; set; }

        [Key(4)]
        public byte State { get; set; }

        /// <summary>
        /// Nullable, unlike State, so it may be absent; VotingStartDate and GameId below are
        /// optional too, while ChangeDate always holds a value.
        /// </summary>
        [Key(5)]
        public byte? Reason { get; set; }

        [Key(6)]
        public DateTime? VotingStartDate { get; set; }

        [Key(7)]
        public DateTime ChangeDate { get; set; }

        [Key(8)]
        public long? GameId { get; set; }

        [Key(9)]
        public bool IsActive { get; set; }
    }
}
