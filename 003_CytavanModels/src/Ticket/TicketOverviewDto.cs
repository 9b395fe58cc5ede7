/*
 * Summary row for a ticket list, adding game title, ticket type and creation and last-update times
 * to the id, state and subject that TicketConversationDto also carries.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Ticket;

public class TicketOverviewDto
{
    [JsonPropertyName("ticket_id")]
    public long TicketId { get; set; }

    [JsonPropertyName("game_title")]
    public string GameTitle { get; set; }

    [JsonPropertyName("ticket_state")]
    public TicketStates TicketState { get; set; }

    [JsonPropertyName("ticket_type")]
    public TicketTypes TicketType { get; set; }

    [JsonPropertyName("subject")]
    public string Subject { get; set; }

    /// <summary>
    /// Both dates are non-nullable DateTime, so a missing key yields DateTime.MinValue rather than
    /// null.
    /// </summary>
    [JsonPropertyName("creation_date")]
    public DateTime CreationDate { get; set; }

    [JsonPropertyName("last_updated_date")]
    public DateTime LastUpdatedDate { get; set; }
}
