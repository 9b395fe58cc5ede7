/*
 * Async contract for an overlay: open, close, and an awaitable boolean display-precondition check.
 */
using System.Threading.Tasks;

namespace Cytavan.FrontendComponents.Components.Interfaces;

public interface ICytavanOverlay
{
    Task OpenAsync();
    Task CloseAsync();
    Task<bool> DisplayPreconditionAsync();
}
