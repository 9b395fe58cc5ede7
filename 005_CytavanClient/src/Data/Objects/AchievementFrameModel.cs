/*
 * Pairs an achievement with its current level, a selection flag and a frame label key, which
 * defaults to avatar_frame_lbl.
 */
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Objects;

public class AchievementFrameModel
{
    public required AchievementDto Achievement { get; set; }

    public int CurrentLevel { get; set; }

    public bool IsSelected { get; set; }

    public string FrameName { get; set; } = "avatar_frame_lbl";
}
