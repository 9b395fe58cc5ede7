using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Ticket;

public class TicketCreateDto
{
    [JsonPropertyName("ticket_type")]
    public TicketTypes TicketType { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }

    [JsonPropertyName("game_title")]
    public string? GameTitle { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("receive_notifications")]
    public bool ReceiveNotifications { get; set; }

    [JsonPropertyName("file_attachments")]
    public List<TicketAttachmentDto>? FileAttachments { get; set; }
}
