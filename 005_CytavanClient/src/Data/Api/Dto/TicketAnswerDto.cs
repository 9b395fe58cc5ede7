/*
 * A ticket answer's text and optional attachments, under the JSON names content and
 * file_attachments.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Ticket;

namespace Cytavan.Client.Data.Dto;

public class TicketAnswerDto
{
    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("file_attachments")]
    public List<TicketAttachmentDto>? FileAttachments { get; set; }
}
