/*
 * Defines three compatibility states, each pairing an icon CSS modifier with localization keys for
 * its label and description, and maps a patch update status to one of them.
 */
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Components.GameDetails;

internal sealed record GameCompatibilityState(
    string CssModifier,
    string LabelKey,
    string DescriptionKey);

internal static class GameCompatibilityStates {
    public static readonly GameCompatibilityState UpToDate = new(
        "up-to-date",
        "game_details_compatibility_up_to_date_label",
        "game_details_compatibility_up_to_date_description");

    public static readonly GameCompatibilityState MayWork = new(
        "may-work",
        "game_details_compatibility_may_work_label",
        "game_details_compatibility_may_work_description");

    public static readonly GameCompatibilityState NeedsUpdate = new(
        "needs-update",
        "game_details_compatibility_needs_update_label",
        "game_details_compatibility_needs_update_description");

    /// <summary>
    /// Yellow gives MayWork and Red gives NeedsUpdate; every other status value falls back to
    /// UpToDate.
    /// </summary>
    public static GameCompatibilityState GetState(PatchUpdateStatus updateStatus) {
        return updateStatus switch {
            PatchUpdateStatus.Yellow => MayWork,
            PatchUpdateStatus.Red => NeedsUpdate,
            _ => UpToDate,
        };
    }
}
