/*
 * Record wrapping one TicketTypes value; two instances are equal when their ticket types match.
 */
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.ComponentsModels;

public record TicketTypeChipModel(TicketTypes TicketType);
