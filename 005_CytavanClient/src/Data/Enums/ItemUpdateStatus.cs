/*
 * Two statuses, New (0) and Update (1); NewItem and ItemUpdated are aliases with equal values.
 */
namespace Cytavan.Client.Data.Enums;

public enum ItemUpdateStatus
{
    New,
    Update,
    NewItem = New,
    ItemUpdated = Update
}
