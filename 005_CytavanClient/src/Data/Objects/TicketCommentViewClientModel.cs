using Cytavan.Models.Enums;
using Cytavan.Models.Ticket;

namespace Cytavan.Client.Data.Objects;

/// <summary>One comment of a support ticket as TicketCommentClient shows it; ParentCssClass prefixes its CSS classes.</summary>
public record TicketCommentViewClientModel(
    string ParentCssClass,
    string AvatarUri,
    string AvatarFrameUri,
    string Username,
    AccountTypes AccountType,
    string Content,
    DateTime EntryDate,
    List<TicketCommentAttachmentDto>? Attachments);

/// <summary>What only the ticket's opening comment shows: the ticket type.</summary>
public record FirstTicketCommentViewClientModel(TicketTypes TicketType);
