using System.Text.Json.Serialization;

namespace Cytavan.Models.Ticket;

/// <summary>
/// FileContent is the file's bytes as Base64.
/// </summary>
public class TicketAttachmentDto
{
    [JsonPropertyName("file_name")]
    public string FileName { get; set; }

    [JsonPropertyName("content_type")]
    public string ContentType { get; set; }

    [JsonPropertyName("file_content")]
    public string FileContent { get; set; }
}
