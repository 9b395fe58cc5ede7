/*
 * One guide chapter with its number, title and content, serialized as MessagePack by key index.
 */
using MessagePack;

namespace Cytavan.Models.Guides;

[MessagePackObject]
public class GuideChapterDto
{
    [Key(0)]
    public int ChapterNumber { get; set; }

    [Key(1)]
    public string Title { get; set; }

    [Key(2)]
    public string Content { get; set; }
}
