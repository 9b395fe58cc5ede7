namespace Cytavan.Client.Data.Enums;

/// <summary>
/// Each value must equal the Win32 ShowWindow command of the same meaning, 0 through 11.
/// Renumbering or reordering any member changes what the window does, so leave the explicit values
/// as they are.
/// </summary>
internal enum ShowWindowEnum
{
    /// <summary>hide the window</summary>
    Hide = 0,

    /// <summary>activate and display the window</summary>
    ShowNormal = 1,

    /// <summary>activate the window and display it as a minimized window</summary>
    ShowMinimized = 2,

    /// <summary>maximize the window</summary>
    ShowMaximized = 3,

    /// <summary>display window in its most recent size and position</summary>
    ShowNormalNoActivate = 4,

    /// <summary>activate the window in its current size and position</summary>
    Show = 5,

    /// <summary>minimize the specified window and activate the next top-level window in the z-order.
    /// </summary>
    Minimize = 6,

    /// <summary>display the window as a minimized window.
    /// </summary>
    ShowMinNoActivate = 7,

    /// <summary>display the window in its current size and position.</summary>
    ShowNoActivate = 8,

    /// <summary>activate and display a minimized or maximized window.</summary>
    Restore = 9,

    /// <summary>shows the window in the initial state.</summary>
    ShowDefault = 10,

    /// <summary>minimizes a window.</summary>
    ForceMinimized = 11,
}
