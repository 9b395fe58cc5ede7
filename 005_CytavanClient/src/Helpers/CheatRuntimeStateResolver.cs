/*
 * Chooses the state a cheat enters when its activation is requested. Scripts and stateful pointers
 * toggle between Deactivating and Activating, while other cheats move to Activating unless they
 * are already activating or active.
 */
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Helpers;

internal static class CheatRuntimeStateResolver
{
    public static CheatRuntimeState ResolveStateForActivationRequest(
        CheatRuntimeState currentState,
        bool isScript,
        bool isActive,
        bool isStatefulPointer)
    {
        if (isScript || isStatefulPointer)
        {
            return isActive
                ? CheatRuntimeState.Deactivating
                : CheatRuntimeState.Activating;
        }

        if (currentState is not (CheatRuntimeState.Activating or CheatRuntimeState.Active))
        {
            return CheatRuntimeState.Activating;
        }

        return currentState;
    }
}
