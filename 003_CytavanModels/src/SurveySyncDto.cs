/*
 * Carries one survey's id, name and content as a three-element MessagePack array.
 */
using MessagePack;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class SurveySyncDto
    {
        [Key(0)]
        public long Id { get; set; }

        [Key(1)]
        public string Name { get; set; }

        [Key(2)]
        public string Content { get; set; }

    }
}
