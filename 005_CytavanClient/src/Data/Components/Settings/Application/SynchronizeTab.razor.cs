/*
 * Lets the user edit two synchronization flags, automatic game sync and profile cloud sync, on a
 * view model copy and writes them back to the stored user profile. Initialization loads the
 * profile, copies its flags into the model and marks the context initialized; until then the tab
 * reports no changes. Saving compares the model with the profile, sends one tracking event per
 * changed flag, copies both flags into the profile and persists it. Discarding rebuilds the model
 * from the profile.
 */
#pragma warning disable CA1416

using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace Cytavan.Client.Data.Components.Settings.Application;
public partial class SynchronizeTab
{
    /// <summary>
    /// Loaded profile whose AppSettings are both the baseline the model is compared with and the
    /// object that saving changes and persists.
    /// </summary>
    private Objects.UserProfile _userProfile;

    private bool IsModified()
    {
        // Keeps _userProfile from being read before OnInitializedAsync has loaded it and
        // InitializeData has set the flag.
        if (!IsContextInitialized)
            return false;

        return _model.AutoSync != _userProfile.AppSettings.AutoSync ||
               _model.EnableProfileCloudSync != _userProfile.AppSettings.EnableProfileCloudSync;
    }

    [Microsoft.AspNetCore.Components.Inject] private Microsoft.Extensions.Localization.IStringLocalizer _localizer { get; init; }
    [Microsoft.AspNetCore.Components.Inject] private UserProfileStorageService _profileService { get; init; }
    [Microsoft.AspNetCore.Components.Inject] private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; }
    [Microsoft.AspNetCore.Components.Inject] private Microsoft.JSInterop.IJSRuntime _jsRuntime { get; init; }

    [Microsoft.AspNetCore.Components.Parameter] public string ErrorCodeString { get; set; } = default!;
    [Microsoft.AspNetCore.Components.Parameter] public Microsoft.AspNetCore.Components.EventCallback OnModifiedStateChanged { get; set; }

    private Objects.ViewModel.SynchronizeTabViewModel _model = new();
    public override bool IsContextModified => IsModified();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _userProfile = await _profileService.LoadAsync(true);
        _model = new Objects.ViewModel.SynchronizeTabViewModel
        {
            AutoSync = _userProfile.AppSettings.AutoSync,
            EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
        };
        InitializeData();
    }

    public override async Task<bool> SaveChangesAsync()
    {
        // A false result tells the caller nothing was written, for example when both flags still
        // match the profile.
        if (!IsContextModified)
            return false;

        // Events are sent before the profile is updated below, because these comparisons need the
        // old stored values; AutoSync going from false to true sends "Activate automatic game
        // sync".
        if (_model.AutoSync != _userProfile.AppSettings.AutoSync)
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, (_model.AutoSync ? "Activate" : "Deactivate") + " automatic game sync");

        if (_model.EnableProfileCloudSync != _userProfile.AppSettings.EnableProfileCloudSync)
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, (_model.EnableProfileCloudSync ? "Activate" : "Deactivate") + " automatic profile sync");

        _userProfile.AppSettings.AutoSync = _model.AutoSync;
        _userProfile.AppSettings.EnableProfileCloudSync = _model.EnableProfileCloudSync;
        await _profileService.SaveAsync(_userProfile);
        return true;
    }

    public override void DiscardChanges()
    {
        // Before loading finishes there is no baseline to restore, so the model is left as it is.
        if (_userProfile is not null)
        {
            _model = new Objects.ViewModel.SynchronizeTabViewModel
            {
                AutoSync = _userProfile.AppSettings.AutoSync,
                EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
            };
        }
    }

    private void InitializeData()
    {
        // Sets the initialized flag only once; later calls leave the model untouched.
        if (_userProfile is not null && !IsContextInitialized)
        {
            IsContextInitialized = true;

            _model = new Objects.ViewModel.SynchronizeTabViewModel
            {
                AutoSync = _userProfile.AppSettings.AutoSync,
                EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
            };
        }
    }
}
