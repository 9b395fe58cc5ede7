/*
 * Sorts the achievement list into unlocked, premium, locked and hidden lists each time parameters
 * are set, and counts how many achievements share each group id. The split depends on the cascaded
 * user's account type: for free users, unlocked premium achievements go to their own list. The
 * lists are cleared and refilled in place, so the same instances persist across renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Achievements;
public partial class CytavanAchievements
{
    [Parameter]
    public List<AchievementDto>? Achievements { get; init; }

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    /// <summary>
    /// Requires CurrentUser to be set whenever Achievements is non-null, since it is read during
    /// sorting without a null check.
    /// </summary>
    private bool _userIsFree => CurrentUser!.AccountType == AccountTypes.Free;

    [Inject]
    private IStringLocalizer _localizer { get; init; }
    private readonly List<AchievementDto> _lockedAchievements = new List<AchievementDto>();
    private readonly List<AchievementDto> _unlockedAchievements = new List<AchievementDto>();
    private readonly List<AchievementDto> _hiddenAchievements = new List<AchievementDto>();
    private readonly List<AchievementDto> _premiumAchievements = new List<AchievementDto>();
    private bool OpenAndClose { get; set; }
    private Dictionary<int, int> _groupCountById = new Dictionary<int, int>();
    private readonly string _color = "achievement-container__premium-list__content__level-container__progress__frame";

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // When Achievements is null, the lists and group counts from the previous call are left
        // unchanged.
        if (Achievements != null)
        {
            // Achievements with no group are dropped; for example groups 3, 3, 5 and one null give
            // {3: 2, 5: 1}.
            _groupCountById = Achievements
                .GroupBy(a => a.AchievementGroup)
                .Where(grp => grp.Key.HasValue)
                .ToDictionary(grp => grp.Key.Value, grp => grp.Count());
            // Clearing first stops repeated parameter updates from adding duplicates.
            _unlockedAchievements.Clear();
            _premiumAchievements.Clear();
            _lockedAchievements.Clear();
            _hiddenAchievements.Clear();
            foreach (var achievement in Achievements)
            {
                // An unlocked achievement goes to the premium list only for a free user with a
                // premium achievement, and otherwise to the unlocked list.
                if (achievement.IsUnlocked)
                {
                    if (!_userIsFree)
                    {
                        _unlockedAchievements.Add(achievement);
                    }
                    else if (_userIsFree && !achievement.IsPremium)
                    {
                        _unlockedAchievements.Add(achievement);
                    }
                    else if (_userIsFree && achievement.IsPremium)
                    {
                        _premiumAchievements.Add(achievement);
                    }
                }
                else
                {
                    // Locked achievements split on IsHidden alone, whatever the account type or
                    // premium flag.
                    if (!achievement.IsHidden)
                    {
                        _lockedAchievements.Add(achievement);
                    }
                    else
                    {
                        _hiddenAchievements.Add(achievement);
                    }
                }
            }
        }
    }
}
