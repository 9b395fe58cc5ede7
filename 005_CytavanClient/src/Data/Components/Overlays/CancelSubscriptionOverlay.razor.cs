/*
 * Blazor overlay that can offer a cancellation survey before it raises the parent's cancel
 * callback. On first render it looks for that survey in both the signed-in user and the freshly
 * loaded profile. After each render, once the survey status is Submitted or Error, it fires the
 * cancellation once. Reopening the overlay resets this state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;

namespace Cytavan.Client.Data.Components.Overlays
{
    public partial class CancelSubscriptionOverlay : OverlayComponent
    {
        [Parameter]
        public string Username { get; set; } = string.Empty;

        [Parameter]
        public DateTime SubscriptionEndDate { get; set; }

        [Parameter]
        public EventCallback OnCancelSubscriptionButtonClicked { get; set; }

        [Inject]
        private IStringLocalizer<CancelSubscriptionOverlay> _localizer { get; init; } = default!;

        [Inject]
        private UserProfileStorageService _profileService { get; init; } = default!;

        private SurveyStatus _surveyStatus { get; set; }

        private bool _closed = false;

        private bool _isUserDoneSurvey = false;

        private bool _isSubscriptionCanceled = false;

        /// <summary>
        /// The survey shows only while its status is not NotFound, cancellation has not fired yet
        /// and the user has not done it.
        /// </summary>
        private bool _isSurveyAvailable => _surveyStatus != SurveyStatus.NotFound && !_isSubscriptionCanceled && !_isUserDoneSurvey;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                UserProfile userProfile = await _profileService.LoadAsync(true);

                // Either source is enough; a null current user or survey list counts as not done.
                _isUserDoneSurvey = (CytavanClientAuthenticationStateProvider.CurrentUser?.CompletedSurveys?.Contains(SurveyConstants.CancellationSurveyId) ?? false) ||
                                    userProfile.CompletedSurveys.Contains(SurveyConstants.CancellationSurveyId);
            }

            if ((_surveyStatus == SurveyStatus.Submitted || _surveyStatus == SurveyStatus.Error) && !_closed)
            {
                // Set before the await, so a re-render during the callback cannot cancel twice.
                _closed = true;
                await CancelSubscriptionAsync();
            }
        }

        private async Task CancelSubscriptionAsync()
        {
            _isSubscriptionCanceled = true;
            await OnCancelSubscriptionButtonClicked.InvokeAsync();
        }

        private void HandleOverlayOpened()
        {
            _closed = false;
            _isSubscriptionCanceled = false;
            // Clears a previous Submitted or Error status so reopening does not cancel again at
            // once.
            _surveyStatus = default;
        }
    }
}
