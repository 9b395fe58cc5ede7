/*
 * Four policy values backed by uint, numbered 0 to 3 in declaration order.
 */
namespace Cytavan.Client.Data.Enums;

internal enum DepSystemPolicyType : uint
{
    AlwaysOff,
    AlwaysOn,
    OptIn,
    OptOut,
}
