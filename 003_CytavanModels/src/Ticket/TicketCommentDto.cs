using System.Text.Json.Serialization;

namespace Cytavan.Models.Ticket;

public class TicketCommentDto
{
    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("user_avatar_uri")]
    public string UserAvatarUri { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("entry_date")]
    public DateTime EntryDate { get; set; }

    [JsonPropertyName("ticket_comment_attachments")]
    public List<TicketCommentAttachmentDto> TicketCommentAttachments { get; set; }
}

public class TicketCommentAttachmentDto
{
    [JsonPropertyName("file_name")]
    public string FileName { get; set; }

    [JsonPropertyName("file_url")]
    public string FileUrl { get; set; }
}
