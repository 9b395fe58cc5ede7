/*
 * A ticket thread: its id, state, subject and comment list, with the state typed as the
 * TicketStates enum.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Ticket;

public class TicketConversationDto
{
    [JsonPropertyName("ticket_id")]
    public long TicketId { get; set; }

    [JsonPropertyName("ticket_state")]
    public TicketStates TicketState { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }

    /// <summary>
    /// No initializer, so TicketComments is null when the key is absent.
    /// </summary>
    [JsonPropertyName("ticket_comments")]
    public List<TicketCommentDto> TicketComments { get; set; }
}
