/*
 * Carries a rating image path plus the rating count and score, all three as strings rather than
 * numbers.
 */
using MessagePack;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class TrustpilotSyncDto
    {
        [Key(0)]
        public string ImgPath { get; set; }

        [Key(1)]
        public string NumberOfRatings { get; set; }


        [Key(2)]
        public string OverallRatingNumber { get; set; }
    }
}
