/*
 * Orders achievement groups by their nullable int key. Group 5 comes first, then group 4, then
 * every other key in ascending order. A null group or null key on x sorts x first; otherwise a
 * null on y sorts y first.
 */
using Cytavan.Models.Achievements;
using System.Collections.Generic;
using System.Linq;

namespace Cytavan.Client.Data.Objects.Comparers
{
    internal class AchievementGroupComparer : IComparer<IGrouping<int?, AchievementDto>>
    {
        public int Compare(IGrouping<int?, AchievementDto> x, IGrouping<int?, AchievementDto> y)
        {
            if (x == null || x.Key == null) return -1;
            if (y == null || y.Key == null) return 1;

            int groupXSort = x.Key.Value;
            int groupYSort = y.Key.Value;
            
            // Example: keys 3, 5, 4, 1 come out as 5, 4, 1, 3, because 5 and 4 win these early
            // checks before the plain ascending comparison.
            if (IsGoldenGroup(groupXSort) && IsGoldenGroup(groupYSort))
                return x.Key > y.Key ? 1 : -1;
            if (IsGoldenGroup(groupXSort))
                return -1;
            if (IsGoldenGroup(groupYSort))
                return 1;

            if (IsSilverGroup(groupXSort) && IsSilverGroup(groupYSort))
                return x.Key > y.Key ? 1 : -1;
            if (IsSilverGroup(groupXSort))
                return -1;
            if (IsSilverGroup(groupYSort))
                return 1;

            return groupXSort <= groupYSort ? -1 : 1;
        }

        private static bool IsGoldenGroup(int groupId) => groupId == 5;
        private static bool IsSilverGroup(int groupId) => groupId == 4;
    }
}
