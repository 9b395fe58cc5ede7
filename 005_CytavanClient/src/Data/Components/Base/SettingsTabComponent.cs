/*
 * Base for settings tabs, letting parents handle the menu-arrow click.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Data.Components.Base;

public abstract class SettingsTabComponent : OwningComponentBase
{
    [Parameter]
    public EventCallback OnOpenMenuArrowClick { get; init; }
}
