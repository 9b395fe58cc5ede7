/*
 * A guide with title, subtitle, thumbnail, language id and its chapter list, serialized as
 * MessagePack by key index. Changing any Key number changes the wire layout.
 */
using System.Collections.Generic;
using MessagePack;

namespace Cytavan.Models.Guides;

[MessagePackObject]
public class GuideDetailsDto
{
    [Key(0)]
    public string Title { get; set; }

    [Key(1)]
    public string Subtitle { get; set; }

    [Key(2)]
    public string ThumbnailUri { get; set; }

    [Key(3)]
    public List<GuideChapterDto> GuideChapters { get; set; }

    [Key(4)]
    public long LanguageId { get; set; }
}
