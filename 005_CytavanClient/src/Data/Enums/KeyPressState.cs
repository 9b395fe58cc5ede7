/*
 * Key up or down state; Up is the default zero value.
 */
namespace Cytavan.Client.Data.Enums;

internal enum KeyPressState
{
    Up,
    Down,
}
