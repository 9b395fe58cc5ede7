/*
 * Renders an advanced settings tab with four on/off switches, edits a copy of the user profile's
 * app settings, and writes that copy back on save. OnInitializedAsync loads the profile, and
 * InitializeData copies its four flags into _model once. Each switch callback changes only _model
 * and raises OnModifiedStateChanged, so the parent can read IsContextModified again. IsModified
 * compares _model field by field with the stored profile. SaveChangesAsync copies all four flags
 * back and persists them, and DiscardChanges rebuilds _model from the profile, which stays the
 * saved baseline.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Settings.Application;

public class AdvancedTab : Cytavan.Client.Data.Components.Base.SettingsEditTabComponent
{
    /// <summary>
    /// Added as a valueless attribute to every plain element this tab emits, so stylesheet rules
    /// tied to it match those elements; component tags don't receive it.
    /// </summary>
    private const string ScopeAttribute = "b-vduucpdioz";

    /// <summary>
    /// Holds unsaved edits; until InitializeData replaces it, any render shows the view model's
    /// default values.
    /// </summary>
    private AdvancedTabViewModel _model = new();
    /// <summary>
    /// Null until OnInitializedAsync finishes loading; the members that dereference it with !
    /// assume that load is done.
    /// </summary>
    private Cytavan.Client.Data.Objects.UserProfile? _userProfile = null;

    [Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer _localizer { get; init; } = null!;

    [Inject]
    private UserProfileStorageService _profileService { get; init; } = null!;

    [Inject]
    private IActiveGameService _activeGameService { get; init; } = null!;

    [Parameter]
    public EventCallback OnModifiedStateChanged { get; set; }

    /// <summary>
    /// Computed on every read, so it reflects the latest switch change without any cached flag.
    /// </summary>
    public override bool IsContextModified => IsModified();

    protected override async System.Threading.Tasks.Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _userProfile = await _profileService.LoadAsync(true);
        // Runs after the profile load so that the snapshot copies real settings rather than a null
        // profile.
        InitializeData();
    }

    public override async System.Threading.Tasks.Task<bool> SaveChangesAsync()
    {
        // Nothing is saved and no refresh happens when the model matches the profile or before
        // initialization, since IsModified then returns false.
        if (!IsContextModified)
        {
            return false;
        }

        // Must be read before the copy below overwrites the profile value, or the comparison would
        // always be equal; for example, stored false and model true gives true.
        bool shouldRefreshCheats = _model.PrefersAutoPrepare != _userProfile!.AppSettings.PrefersAutoPrepare;

        _userProfile!.AppSettings.PrefersAutoPrepare = _model.PrefersAutoPrepare;
        _userProfile!.AppSettings.PrefersReducedMotion = _model.PrefersReducedMotion;
        _userProfile!.AppSettings.ShowCheatTypeIcons = _model.ShowCheatTypeIcons;
        _userProfile!.AppSettings.DisplayCheatRecommendations = _model.DisplayCheatRecommendations;
        // The in-memory profile already holds the new values here, so IsModified returns false
        // from now on even before this save call completes.
        await _profileService.SaveAsync(_userProfile);

        // Refresh cheats when Auto-Prepare setting changes to apply new settings
        if (shouldRefreshCheats)
        {
            // Only a change to auto-prepare triggers a cheat refresh; the other three flags are
            // saved without one.
            await _activeGameService.RefreshCheatsAsync(true);
        }

        return true;
    }

    public override void DiscardChanges()
    {
        // Without a loaded profile CreateViewModel would dereference null, so the current model is
        // kept.
        if (_userProfile != null)
        {
            _model = CreateViewModel();
        }
    }

    /// <summary>
    /// Callback for the cheat type icons switch; it awaits the parent notification, unlike the
    /// inline lambdas, which discard it.
    /// </summary>
    private async System.Threading.Tasks.Task ShowCheatTypeIconsChangedAsync(bool value)
    {
        _model.ShowCheatTypeIcons = value;
        await OnModifiedStateChanged.InvokeAsync();
    }

    private async System.Threading.Tasks.Task DisplayCheatRecommendationsChangedAsync(bool value)
    {
        _model.DisplayCheatRecommendations = value;
        await OnModifiedStateChanged.InvokeAsync();
    }

    private void InitializeData()
    {
        // The flag makes this a one-time snapshot, so later calls cannot overwrite edits already
        // made in _model.
        if (_userProfile != null && !IsContextInitialized)
        {
            IsContextInitialized = true;
            _model = CreateViewModel();
        }
    }

    private AdvancedTabViewModel CreateViewModel()
    {
        return new AdvancedTabViewModel
        {
            PrefersAutoPrepare = _userProfile!.AppSettings.PrefersAutoPrepare,
            PrefersReducedMotion = _userProfile!.AppSettings.PrefersReducedMotion,
            ShowCheatTypeIcons = _userProfile!.AppSettings.ShowCheatTypeIcons,
            DisplayCheatRecommendations = _userProfile!.AppSettings.DisplayCheatRecommendations
        };
    }

    /// <summary>
    /// Returning false before initialization also avoids dereferencing a profile that may still be
    /// null.
    /// </summary>
    private bool IsModified()
    {
        if (!IsContextInitialized)
        {
            return false;
        }

        return _model.PrefersAutoPrepare != _userProfile!.AppSettings.PrefersAutoPrepare ||
               _model.PrefersReducedMotion != _userProfile!.AppSettings.PrefersReducedMotion ||
               _model.ShowCheatTypeIcons != _userProfile!.AppSettings.ShowCheatTypeIcons ||
               _model.DisplayCheatRecommendations != _userProfile!.AppSettings.DisplayCheatRecommendations;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Builds three nested divs holding four sections, each built by RenderSection inside its
        // own region.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "advanced-tab-container");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "advanced-tab-container-scrollable");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "id", "advanced-tab-container-id");
        builder.AddAttribute(8, "class", "advanced-tab-container");
        builder.AddAttribute(9, ScopeAttribute);

        // A region gives RenderSection's sequence numbers 0 to 29 their own scope, so they don't
        // clash with this method's numbers or with the other sections.
        builder.OpenRegion(10);
        RenderSection(
            builder,
            "settings_auto_prepare_lbl_text",
            "settings_auto_prepare_tooltip",
            _model.PrefersAutoPrepare,
            EventCallback.Factory.Create<bool>(this, value =>
            {
                _model.PrefersAutoPrepare = value;
                // The returned task is discarded, so this lambda does not wait for the parent
                // handler to finish.
                _ = OnModifiedStateChanged.InvokeAsync();
            }),
            null);
        builder.CloseRegion();

        builder.OpenRegion(11);
        RenderSection(
            builder,
            "settings_reduced_motion_lbl_text",
            "settings_reduced_motion_tooltip",
            _model.PrefersReducedMotion,
            EventCallback.Factory.Create<bool>(this, value =>
            {
                _model.PrefersReducedMotion = value;
                _ = OnModifiedStateChanged.InvokeAsync();
            }),
            null);
        builder.CloseRegion();

        builder.OpenRegion(12);
        RenderSection(
            builder,
            "settings_display_cheat_type_icons_lbl_text",
            "settings_display_cheat_type_icons_description",
            _model.ShowCheatTypeIcons,
            EventCallback.Factory.Create<bool>(this, ShowCheatTypeIconsChangedAsync),
            "settings_display_cheat_type_icons_lbl_text");
        builder.CloseRegion();

        builder.OpenRegion(13);
        RenderSection(
            builder,
            "settings_display_recommended_cheats_section_lbl_text",
            "settings_display_recommended_cheats_section_description",
            _model.DisplayCheatRecommendations,
            EventCallback.Factory.Create<bool>(this, DisplayCheatRecommendationsChangedAsync),
            "settings_display_recommended_cheats_section_lbl_text");
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits a header with the localized title and description, then a MudSwitch bound to the given
    /// value and callback, followed by localized on or off text.
    /// </summary>
    private void RenderSection(
        RenderTreeBuilder builder,
        string titleKey,
        string descriptionKey,
        bool value,
        EventCallback<bool> valueChanged,
        string? ariaLabelKey)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "advanced-tab-container__section");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "advanced-tab-container__section-header");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenComponent<CytavanPlainText>(6);
        builder.AddComponentParameter(7, "Class", "advanced-tab-container__section-title");
        // The localized string is looked up when the fragment renders, not when it is created.
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, _localizer[titleKey].Value)));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(10);
        builder.AddComponentParameter(11, "Class", "advanced-tab-container__section-description");
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, _localizer[descriptionKey].Value)));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "cytavan-client-dropdown");
        builder.AddAttribute(16, ScopeAttribute);

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "d-flex flex-row align-center mt-2 pl-1");
        builder.AddAttribute(19, ScopeAttribute);

        builder.OpenComponent<MudSwitch<bool>>(20);
        builder.AddComponentParameter(21, "Value", value);
        builder.AddComponentParameter(22, "ValueChanged", valueChanged);
        // When the key is null, sequence 23 is simply skipped, which the render tree permits
        // because sequence numbers only need to be in order.
        if (ariaLabelKey != null)
        {
            builder.AddComponentParameter(23, "aria-label", _localizer[ariaLabelKey].Value);
        }
        builder.AddComponentParameter(24, "ThumbIconColor", Color.Primary);
        builder.AddComponentParameter(25, "Color", Color.Primary);
        builder.CloseComponent();

        // Derived from the value passed at render time, so the text follows _model each time the
        // tab re-renders after a switch change.
        string toggleText = value ? _localizer["general_toggle_on_text"] : _localizer["general_toggle_off_text"];
        builder.OpenComponent<CytavanPlainText>(26);
        builder.AddComponentParameter(27, "Typo", Typo.inherit);
        builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(content => content.AddContent(29, toggleText)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
