/*
 * Persists what the user chose when two overlays close: closing the achievements info overlay
 * records that it was seen, and closing the premium expired overlay records the "don't show again"
 * choice on the profile. Each handler loads, sets one flag and saves.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace Cytavan.Client.Data.Components.Overlays
{
    public partial class AchievementInfoOverlay
    {
        /// <summary>
        /// Declared async void, so whatever triggers the close cannot await the save finishing.
        /// </summary>
        private async void OnAchievementInfoOverlayClosed()
        {
            var db = await _dataService.LoadAsync(includeFiles: true);
            db.HasSeenAchievementsInfoOverlay = true;
            await _dataService.SaveAsync(db);
        }
    }

    public partial class AchievementPremiumExpiredOverlay
    {
        /// <summary>
        /// Closing with this false leaves the profile unloaded and unsaved.
        /// </summary>
        private bool _dontShowAgain;

        private async void OnAchievementPremiumExpiredOverlayClosed()
        {
            if (_dontShowAgain)
            {
                var profile = await _profileService.LoadAsync(includeFiles: true);
                profile.DontShowPremiumExpiredOverlay = true;
                await _profileService.SaveAsync(profile);
            }
        }
    }
}
