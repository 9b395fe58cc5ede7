/*
 * Guards the profile settings page against leaving with unsaved edits. After the first render, a
 * location-changing handler is registered. When either profile tab reports changes and the target
 * is not a login, logout or profile-settings query URL, navigation is cancelled and a confirmation
 * overlay offers to save or discard. A successful save through ProfileSettingsStateManager stores
 * the target URL, shows a saved overlay, then reloads the app there.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Components.Settings.Profile;
using Cytavan.Client.Data.Constants;

namespace Cytavan.Client.Pages.SettingsPages;

[Authorize]
[Route("/settings/profile")]
public partial class ProfileSettings : ComponentBase, IDisposable
{
    [Inject]
    private NavigationManager _navigationManager { get; init; }

    [Inject]
    private IStringLocalizer<PersonalInfoTab> _localizer { get; init; }

    [Inject] 
    public NavigationManager Navigation { get; init; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "TargetTab")]
    public string? TargetTab { get; init; }

    [Parameter]
    [SupplyParameterFromQuery(Name = "Voucher")]
    public string? Voucher { get; set; }

    private IDisposable? _locationChangingHandler;

    /// <summary>
    /// Static, so the stored URL is shared by every instance of this page rather than held per
    /// component.
    /// </summary>
    private static string? _navigationUrlAfterSaving { get; set; }

    private ConfirmSavingOverlay _confirmSavingOverlay = new();
    private InfoOverlay _dataSavedOverlay = new();

    private readonly List<string> _errors = new();

    public ProfileSettingsStateManager ProfileSettingsTabs = new();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Registration waits for the first render, and ??= keeps it to a single handler;
            // Dispose releases it.
            _locationChangingHandler ??= _navigationManager.RegisterLocationChangingHandler(LocationChangingHandler);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private async ValueTask LocationChangingHandler(LocationChangingContext context)
    {
        // Addresses containing "/settings/profile?" pass through, so query-string changes on this
        // page never prompt.
        if (!context.TargetLocation.Contains("/logout")
            && !context.TargetLocation.Contains("/login")
            && !context.TargetLocation.Contains("/settings/profile?")
            && ProfileSettingsTabs.IsContextModified)
        {
            context.PreventNavigation();

            if (ProfileSettingsTabs.IsContextModified)
            {
                await NavigateAfterPermissionAsync(context.TargetLocation);
            }
            else
            {
                _navigationManager.NavigateTo(context.TargetLocation);
            }
        }
    }

    private async Task NavigateAfterPermissionAsync(string url)
    {
        // Both callbacks capture the blocked target URL, so either choice resumes navigation to
        // that address.
        _confirmSavingOverlay.SetSaveChangesEvent(() => SaveAsync(url));
        _confirmSavingOverlay.SetDiscardChangesEvent(() => ExecuteDiscardChangesBeforeNavigation(ProfileSettingsTabs.DiscardAllAsync, url));

        await _confirmSavingOverlay.OpenAsync();
    }

    private void MoveToAnotherTab(string targetTab)
    {
        // Choosing the tab that is already shown does nothing, avoiding a redundant navigation.
        if (targetTab == TargetTab)
        {
            return;
        }

        string? url = ClientConstants.GetProfileSettingsUrl(targetTab);

        _navigationManager.NavigateTo(url);
    }

    private Task ExecuteDiscardChangesBeforeNavigation(Action action, string url)
    {
        action();

        _navigationManager.NavigateTo(url);

        return Task.CompletedTask;
    }

    private void DataSaved()
    {
        // forceLoad reloads the whole app; with no stored URL, the current page is reloaded
        // instead.
        Navigation.NavigateTo(_navigationUrlAfterSaving ?? Navigation.Uri, forceLoad: true);
    }

    private async Task SaveAsync(string url)
    {
        // On a failed save, no URL is stored and the saved overlay is not opened.
        if (await ProfileSettingsTabs.SaveAllAsync())
        {
            _navigationUrlAfterSaving = url;

            await _dataSavedOverlay.OpenAsync();
        }
    }

    public void Dispose()
    {
        // Unregistering stops a disposed page from still intercepting navigation.
        _locationChangingHandler?.Dispose();

        GC.SuppressFinalize(this);
    }
}


public record ProfileSettingsStateManager
{
    public PersonalInfoTab PersonalInfoComponent { get; set; } = new();
    public PublicProfileTab PublicProfileComponent { get; set; } = new();

    public bool IsContextModified => PersonalInfoComponent.IsContextModified || PublicProfileComponent.IsContextModified;

    public async Task<bool> SaveAllAsync()
    {
        bool saved = true;

        if (PersonalInfoComponent.IsContextModified)
        {
            // The && short-circuits: if the personal info save returns false, the public profile
            // save is never attempted and false is returned.
            saved = saved && await PersonalInfoComponent.SaveChangesAsync();
        }

        if (PublicProfileComponent.IsContextModified)
        {
            saved = saved && await PublicProfileComponent.SaveChangesAsync();
        }

        return saved;
    }

    public void DiscardAllAsync()
    {
        // Runs synchronously and resets both tabs, whether or not each one reports changes.
        PersonalInfoComponent.DiscardChanges();
        PublicProfileComponent.DiscardChanges();
    }
}
