/*
 * The two string values reported for the sidebar-state custom dimension.
 */
namespace Cytavan.Client.Data.Constants;

public static class MatomoCustomDimensionConstants
{
    public static readonly string SidebarStateOpen = "open";
    public static readonly string SidebarStateClosed = "closed";
}
