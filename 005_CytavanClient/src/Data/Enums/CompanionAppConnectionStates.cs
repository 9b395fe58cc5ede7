/*
 * Connection states for the companion app; Default is the zero value.
 */
namespace Cytavan.Client.Data.Enums;

internal enum CompanionAppConnectionStates
{
    Default,
    Connecting,
    Connected,
}
