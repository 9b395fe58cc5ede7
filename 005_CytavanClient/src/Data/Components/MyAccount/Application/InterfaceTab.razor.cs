/*
 * Builds the interface settings tab of the account area: language, sound pack, volume, two sync
 * switches and the client skin, plus a panel for browsing and picking skins. On initialization it
 * loads the stored user profile, languages, skins and skin prices, and copies the profile's
 * AppSettings into an editable view model that every control binds to. IsModified compares that
 * model with the stored settings to report unsaved changes. SaveChangesAsync applies the culture,
 * sends one analytics event per changed field, writes the new settings back and shows a
 * confirmation overlay; closing that overlay reloads the page. A non-empty ErrorCodeString adds a
 * payment error overlay to the tree, which opens on the first render.
 */
using System.Threading.Tasks;
using WinRT;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.MyAccount;
using Cytavan.Client.Data.Components.MyAccount.Application;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.FrontendComponents.Components.Tooltip;
using Cytavan.Models.Account;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.Language;
using Cytavan.Models.Payment;
using Cytavan.Models.Skins;
using Cytavan.Models.Utils;
using Blazored.LocalStorage;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.JSInterop;
using NLog;
using Cytavan.FrontendComponents.Components.ContentLoader;

namespace Cytavan.Client.Data.Components.MyAccount.Application;

/// <summary>
/// Overrides the edit-tab contract of MyAccountEditTabComponent (IsContextModified,
/// SaveChangesAsync, DiscardChanges) and builds all of its markup in BuildRenderTree through the
/// small static helpers at the end of the class.
/// </summary>
public class InterfaceTab : MyAccountEditTabComponent
{
    /// <summary>
    /// Added as a valueless attribute to every element this class opens itself, so scoped CSS rules
    /// keyed on this attribute match them; components opened with OpenComponent do not get it from
    /// this class.
    /// </summary>
    private const string CssScope = "b-yokm3xluu5";
    /// <summary>
    /// Payment error codes compared against ErrorCodeString; each picks its own header, text and
    /// single close button, while any other code falls back to the generic error with ticket and OK
    /// buttons.
    /// </summary>
    private const string BannedFromPurchaseError = "PaymentSystemError.BannedFromPurchase";
    private const string OpenDisputeError = "PaymentSystemError.HasOpenDispute";

    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;
    
    [Inject]
    private NavigationManager _navigationManager { get; init; } = null!;

    [Inject]
    private UserProfileStorageService _profileService { get; init; } = null!;

    [Inject]
    private ILocalStorageService _localStorage { get; init; } = null!;

    [Inject]
    private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; } = null!;

    [Inject]
    private SoundService _soundService { get; init; } = null!;

    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = null!;
    
    [Inject]
    private IPaymentService _paymentService { get; init; } = null!;

    [Inject]
    private IGameClientService _gameClientService { get; set; } = null!;

    [Inject]
    private IGameRequestClientService _gameRequestClientService { get; set; } = null!;
    
    /// <summary>
    /// Any non-empty value puts the payment error overlay into the render tree and makes the first
    /// render open it; every overlay button handler sets it back to null, so the overlay drops out
    /// on the next render.
    /// </summary>
    [Parameter]
    public string? ErrorCodeString { get; set; }

    /// <summary>
    /// Editable copy of the stored settings. Controls write only to this object;
    /// _userProfile.AppSettings changes only when SaveChangesAsync replaces it.
    /// </summary>
    private InterfaceSettingsViewModel _model = new();
    /// <summary>
    /// Assigned by the reference capture in RenderPaymentErrorOverlay, so it is set only after a
    /// render in which ErrorCodeString was non-empty.
    /// </summary>
    private CytavanOverlay _paymentErrorOverlay = null!;

    private UserProfile? _userProfile;
    private List<LanguageDto>? _languages;
    private InfoOverlay _dataSavedOverlay = null!;
    
    /// <summary>
    /// Skins grouped by TierLevel in ascending key order; shared by the tier filter dropdown, the
    /// skin list and DiscardChanges.
    /// </summary>
    private List<IGrouping<int, UserSkinDto>>? _skinGroups;
    /// <summary>
    /// Skin shown in the preview card; it changes with every click in the skin list, locked skins
    /// included.
    /// </summary>
    private UserSkinDto? _selectedSkin;
    /// <summary>
    /// Skin stored in the profile at load time; used for the "current-skin" marker and for the skin
    /// analytics event.
    /// </summary>
    private UserSkinDto _currentSkin = null!;
    /// <summary>
    /// Maps a sound pack name to whether the skin carrying it is unlocked. Two skins with the same
    /// sound pack name would make ToDictionary throw while the tab initializes.
    /// </summary>
    private Dictionary<string, bool>? _skinsWithSoundpack;
    private List<SkinPriceDto>? _skinPrices;
    private SkinsPricingOverviewDto? _skinPricesDto;
    private string? _currencySymbol;
    /// <summary>
    /// Set by the "all" and "owned" filter links; when true the skin list hides locked skins.
    /// </summary>
    private bool _showOnlyUnlockedSkins;
    /// <summary>
    /// Tier filter value; 0 is the "show all" item, any other value matches a tier key.
    /// </summary>
    private int _showSelectedSkinTiers;

    /// <summary>
    /// Drives the base class's unsaved-change handling; it stays false until InitializeData has
    /// run.
    /// </summary>
    public override bool IsContextModified => IsModified();

    /// <summary>
    /// Loads everything the form needs before InitializeData runs, so the model, skins and prices
    /// exist by the first full render.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _userProfile = await _profileService.LoadAsync(true);

        var languages = await _accountBasicInfoClientService.GetLanguagesAsync();
        if (languages != null)
            _languages = languages.ToList();

        var skins = await _accountBasicInfoClientService.GetSkinsAsync();

        // Grouping before ordering keeps tiers in ascending order, e.g. tiers 3, 1, 2 in the
        // source come out as 1, 2, 3.
        _skinGroups = skins.GroupBy(s => s.TierLevel).OrderBy(grp => grp.Key).ToList();
        // First throws InvalidOperationException when the skin name stored in the profile is not
        // among the returned skins, which fails initialization of the tab.
        _selectedSkin = skins.First(s => s.InternalName == _userProfile.AppSettings.SkinInternalName);
        _currentSkin = skins.First(s => s.InternalName == _userProfile.AppSettings.SkinInternalName);
        _skinsWithSoundpack = skins.Where(s=> s.ContainsSoundpack).ToDictionary(k => k.Soundpack!, v => v.IsUnlocked);
        
        _model = new InterfaceSettingsViewModel
        {
            SoundPackage = _userProfile.AppSettings.SoundPackage,
            LanguageId = (long)_userProfile.AppSettings.Language,
            AutoSync = _userProfile.AppSettings.AutoSync,
            Volume = _userProfile.AppSettings.Volume,
            SkinInternalName = _userProfile.AppSettings.SkinInternalName,
            EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
        };
        
        _skinPricesDto = await _paymentService.GetSkinsPricingOverviewAsync();
        
        // Consumes IsContextInitialized here, so the calls from OnAfterRenderAsync find the flag
        // set and do nothing.
        InitializeData();
    }
    
    /// <summary>
    /// Calls InitializeData after every render; the IsContextInitialized guard turns all calls
    /// after the first successful one into no-ops.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        
        InitializeData();

        // The overlay reference is captured during rendering, so opening it here, after the first
        // render, finds _paymentErrorOverlay assigned because the same non-empty ErrorCodeString
        // put it in the tree.
        if (firstRender && !string.IsNullOrEmpty(ErrorCodeString))
        {
            await _paymentErrorOverlay.OpenAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns false without side effects when nothing changed; otherwise applies the culture,
    /// records analytics, persists the settings and returns true once the confirmation overlay is
    /// open.
    /// </summary>
    public override async Task<bool> SaveChangesAsync()
    {
        if (!IsContextModified)
            return false;

        // The language id is mapped to a culture name, stored under the culture key and then
        // applied to the current thread and to the defaults for new threads, so later formatting
        // and localized lookups use it.
        var cultureString = ClientHelpers.MapLanguageId(_model.LanguageId);
        await _localStorage.SetItemAsStringAsync(GlobalConfigs.CultureStorageKey, cultureString);

        var newCulture = new CultureInfo(cultureString);
        CultureInfo.CurrentCulture = newCulture;
        CultureInfo.CurrentUICulture = newCulture;
        CultureInfo.DefaultThreadCurrentCulture = newCulture;
        CultureInfo.DefaultThreadCurrentUICulture = newCulture;

        // Each comparison below runs against the settings still stored in _userProfile, which is
        // why all of them must happen before AppSettings is replaced.
        if (_model.SoundPackage != _userProfile!.AppSettings.SoundPackage)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change Soundpack from {_userProfile.AppSettings.SoundPackage} to {_model.SoundPackage}");
        }
        // The skin change is detected by comparing skin ids rather than model names, but the event
        // text reports the model's skin name as the new value.
        if (_selectedSkin!.Id != _currentSkin.Id)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change Skin from {_currentSkin.InternalName} to {_model.SkinInternalName}");
        }
        if (_model.LanguageId != (long)_userProfile.AppSettings.Language)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change interface language from {_userProfile.AppSettings.Language} to {(Languages)_model.LanguageId}");

            // A language change reloads the game and game request lists through the localizer and
            // broadcasts them, so subscribers receive entries produced under the newly set
            // culture.
            var games = await _gameClientService.GetGamesForSearchAsync(_localizer);
            games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));
            
            WeakReferenceMessenger.Default.Send(new GamesLoadedMessage { GameList = games });
        }
        if (_model.AutoSync != _userProfile.AppSettings.AutoSync)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"{(_model.AutoSync ? "Activate" : "Deactivate")} automatic game sync");
        }
        if (_model.Volume != _userProfile.AppSettings.Volume)
        {
            // Volume is also passed as an integer event value, e.g. 42.0 is sent as 42.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change volume", (int)_model.Volume);
        }
        if (_model.EnableProfileCloudSync != _userProfile.AppSettings.EnableProfileCloudSync)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"{(_model.EnableProfileCloudSync ? "Activate" : "Deactivate")} automatic profile sync");
        }

        // A new settings object is built from the model, so the stored settings never share an
        // instance with the model that the controls keep editing.
        _userProfile.AppSettings = new UserProfileAppSettings
        {
            AutoSync = _model.AutoSync,
            Language = (Languages)_model.LanguageId,
            SoundPackage = _model.SoundPackage,
            Volume = _model.Volume,
            SkinInternalName = _model.SkinInternalName,
            EnableProfileCloudSync = _model.EnableProfileCloudSync
        };
        await _profileService.SaveAsync(_userProfile);
        
        // Closing this overlay triggers DataSaved, which reloads the page.
        await _dataSavedOverlay.OpenAsync();
        return true;
    }

    /// <summary>
    /// Rebuilds the model from the stored settings and reselects the stored skin in the preview.
    /// Does nothing before the profile has loaded.
    /// </summary>
    public override void DiscardChanges()
    {
        if (_userProfile != null)
        {
            _model = new InterfaceSettingsViewModel
            {
                SoundPackage = _userProfile.AppSettings.SoundPackage,
                LanguageId = (long)_userProfile.AppSettings.Language,
                AutoSync = _userProfile.AppSettings.AutoSync,
                Volume = _userProfile.AppSettings.Volume,
                SkinInternalName = _userProfile.AppSettings.SkinInternalName,
                EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
            };
            // First throws InvalidOperationException if the stored skin name is in none of the
            // loaded groups.
            _selectedSkin = _skinGroups!.SelectMany(grp => grp).First(s => s.InternalName == _model.SkinInternalName);
        }
    }

    /// <summary>
    /// forceLoad makes a full page reload, so every component is rebuilt after the save.
    /// </summary>
    private void DataSaved() => Navigation.NavigateTo(NavigationUrlAfterSaving, forceLoad: true);

    /// <summary>
    /// Runs its body only once, and only after the profile has loaded; it resets the model from the
    /// stored settings and copies prices and currency symbol when the pricing overview has a price
    /// list.
    /// </summary>
    private void InitializeData()
    {
        if (_userProfile != null && !IsContextInitialized)
        {
            IsContextInitialized = true;
            _model = new InterfaceSettingsViewModel
            {
                SoundPackage = _userProfile.AppSettings.SoundPackage,
                LanguageId = (long)_userProfile.AppSettings.Language,
                AutoSync = _userProfile.AppSettings.AutoSync,
                Volume = _userProfile.AppSettings.Volume,
                SkinInternalName = _userProfile.AppSettings.SkinInternalName,
                EnableProfileCloudSync = _userProfile.AppSettings.EnableProfileCloudSync
            };

            // Both price fields are left null when the overview or its list is missing;
            // RenderSettingsGrid then shows no buy button.
            if (_skinPricesDto != null && _skinPricesDto.SkinPrices != null)
            {
                _skinPrices = _skinPricesDto.SkinPrices;
                _currencySymbol = _skinPricesDto?.CurrencySymbol;
            }
        }
    }

    /// <summary>
    /// Reports unsaved changes only once the context is initialized. Every field is compared with
    /// the stored value, except that a different skin does not count while the selected skin is
    /// locked.
    /// </summary>
    private bool IsModified()
    {
        if (!IsContextInitialized)
            return false;

        // Example: with only the skin changed to a locked one, the skin condition holds through
        // IsUnlocked == false, all conditions pass, and the result is false.
        if (_model.LanguageId == (long)_userProfile!.AppSettings.Language &&
            _model.SoundPackage == _userProfile!.AppSettings.SoundPackage &&
            _model.AutoSync == _userProfile!.AppSettings.AutoSync &&
            _model.Volume == _userProfile!.AppSettings.Volume &&
            (_model.SkinInternalName == _userProfile!.AppSettings.SkinInternalName || _selectedSkin!.IsUnlocked == false) &&
            _model.EnableProfileCloudSync == _userProfile!.AppSettings.EnableProfileCloudSync)
            return false;

        return true;
    }

    /// <summary>
    /// Plays the game-start sound with the chosen pack at the current model volume as a preview;
    /// nothing is saved here.
    /// </summary>
    private async Task OnSoundSelected(SoundPackages soundPackage)
    {
        _model.SoundPackage = soundPackage;
        
        await _soundService.PlaySound(SoundTypes.GameStart, true, _model.SoundPackage, _model.Volume);
    }

    /// <summary>
    /// Both the slider and the numeric field send their values here.
    /// </summary>
    private async Task OnSoundVolumeSelected(double selectedVolume)
    {
        // Rounding to one decimal and skipping equal values prevents a replayed preview sound when
        // a value equal to the current one comes in. Example: 42.04 rounds to 42.0, which matches
        // a stored 42.0 and returns early.
        selectedVolume = Math.Round(selectedVolume, 1);
        
        if (Math.Abs(selectedVolume - _model.Volume) < double.Epsilon)
            return;
        
        _model.Volume = selectedVolume;

        await _soundService.PlaySound(SoundTypes.GameStart, true, _model.SoundPackage, _model.Volume);
    }

    /// <summary>
    /// Keeps the preview skin and the model name in step; IsModified and the save button read both.
    /// </summary>
    private void OnSkinSelected(UserSkinDto skin)
    {
        _selectedSkin = skin;
        _model.SkinInternalName = skin.InternalName;
    }

    private void FilterSkins(bool showOnlyUnlocked) => _showOnlyUnlockedSkins = showOnlyUnlocked;

    /// <summary>
    /// Clearing ErrorCodeString before closing removes the overlay from the tree on the next
    /// render.
    /// </summary>
    private async void ClosePaymentErrorOverlay()
    {
        ErrorCodeString = null;
        await _paymentErrorOverlay.CloseAsync();
    }
    
    /// <summary>
    /// Navigates to the new support ticket page after clearing the error code.
    /// </summary>
    private void OnOpenTicketClick()
    {
        ErrorCodeString = null;
        _navigationManager.NavigateTo("/support/new-ticket");
    }
    
    private async void OnOkClick()
    {
        ErrorCodeString = null;
        await _paymentErrorOverlay.CloseAsync();
    }

    /// <summary>
    /// The root div and the grid appear only after the profile has loaded; the saved-data overlay
    /// is always rendered so that its reference exists when SaveChangesAsync opens it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 0, "div", "app-settings-container");
        if (_userProfile != null)
        {
            builder.OpenComponent<MudGrid>(10);
            builder.AddComponentParameter(11, "Spacing", 5);
            builder.AddComponentParameter(12, "Justify", Justify.FlexStart);
            builder.AddComponentParameter(13, "Class", "relative");
            // Two half-width grid columns: settings card on the left, skin browser on the right.
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(grid =>
            {
                AddGridItem(grid, 0, 6, "left-side", RenderSettingsCard);
                AddGridItem(grid, 10, 6, "right-side", RenderSkinSelection);
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<InfoOverlay>(20);
        builder.AddComponentParameter(21, "Message", (string)_localizer["personal_data_save_text"]);
        // Wiring DataSaved as the close handler is what turns closing the confirmation into the
        // page reload.
        builder.AddComponentParameter(22, "OnOverlayClose", EventCallback.Factory.Create(this, new Action(DataSaved)));
        builder.AddComponentReferenceCapture(23, reference => _dataSavedOverlay = (InfoOverlay)reference);
        builder.CloseComponent();

        // The payment error overlay is rendered only while an error code is present.
        if (!string.IsNullOrEmpty(ErrorCodeString))
            RenderPaymentErrorOverlay(builder);
    }

    /// <summary>
    /// Card body with the settings grid, followed by the actions row. The actions row gets the
    /// "error" class while the selected skin is locked.
    /// </summary>
    private void RenderSettingsCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(0);
        builder.AddComponentParameter(1, "Class", "interface-settings-card");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudGrid>(0);
            content.AddComponentParameter(1, "Spacing", 0);
            content.AddComponentParameter(2, "Justify", Justify.FlexEnd);
            content.AddComponentParameter(3, "Class", "mud-width-full");
            content.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderSettingsGrid);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(10);
        builder.AddComponentParameter(11, "Class", "card-action-buttons " + (!_selectedSkin!.IsUnlocked ? "error" : null));
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)RenderCardActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Preview image and text for _selectedSkin, an optional buy button, then the sound, volume,
    /// language and both sync settings separated by dividers.
    /// </summary>
    private void RenderSettingsGrid(RenderTreeBuilder builder)
    {
        AddGridItem(builder, 0, 6, null, item =>
        {
            item.OpenComponent<MudImage>(0);
            item.AddComponentParameter(1, "Class", "interface-settings-card-preview-image");
            item.AddComponentParameter(2, "Src", _selectedSkin!.ImageUri);
            item.CloseComponent();
        });

        AddGridItem(builder, 10, 6, "interface-settings-card-text-column", item =>
        {
            AddPlainText(item, 0, Typo.h3, null, _selectedSkin!.Name);
            AddPlainText(item, 10, Typo.inherit, null, text =>
                text.AddContent(0, new MarkupString(_localizer[$"skin.{_selectedSkin!.InternalName}.description"])));
        });

        OpenScopedElement(builder, 20, "div", "d-flex flex-column interface-settings-card__button");
        // For an unlocked skin the text is null, so an empty text component is still rendered in
        // this slot.
        AddPlainText(builder, 23, Typo.inherit, "error-text mt-2", _selectedSkin!.IsUnlocked ? null : (string)_localizer["skin_not_collected_error"]);
        // A buy button appears only for a locked skin that has an entry in the price list; an
        // unlocked skin or a missing price shows no button.
        if (!_selectedSkin.IsUnlocked && _skinPrices != null && _skinPrices.Any(sp => sp.Id == _selectedSkin.Id))
        {
            // Takes the first price with a matching id; the Any check above ensures that at least
            // one exists.
            var price = _skinPrices.Where(sp => sp.Id == _selectedSkin.Id).Select(sp => sp.Price).FirstOrDefault();

            builder.OpenComponent<CytavanButton>(30);
            builder.AddComponentParameter(31, "Text", (string)_localizer["interface_buy_skin_btn_txt", price, _currencySymbol!]);
            builder.AddComponentParameter(32, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(33, "Color", Color.Primary);
            builder.AddComponentParameter(34, "Variant", Variant.Filled);
            builder.AddComponentParameter(35, "IsClient", true);
            builder.AddComponentParameter(36, "IconClass", "shoppingcart");
            builder.AddComponentParameter(37, "Href", $"/pricing/skins/summary/{_selectedSkin.Id}");
            builder.AddComponentParameter(38, "Class", "mt-2");
            builder.CloseComponent();
        }
        builder.CloseElement();

        AddDivider(builder, 40);
        AddGridItem(builder, 50, 12, "mud-width-full cytavan-client-dropdown", RenderSoundPackageSelection);
        AddGridItem(builder, 60, 12, "mud-width-full cytavan-client-slider mt-3", RenderVolumeSelection);
        AddDivider(builder, 70);
        AddGridItem(builder, 80, 12, "mud-width-full cytavan-client-dropdown", RenderLanguageSelection);
        AddDivider(builder, 90);
        // The two sync settings share RenderSyncSetting and differ only in their localizer keys
        // and in which model property the switch writes.
        AddGridItem(builder, 100, 12, "mud-width-full pr-2", item =>
            RenderSyncSetting(item, "settings_installed_games_auto_sync_tooltip", "settings_installed_games_auto_sync_lbl_text",
                _model.AutoSync, value => _model.AutoSync = value));
        AddDivider(builder, 110);
        AddGridItem(builder, 120, 12, "mud-width-full pr-2", item =>
            RenderSyncSetting(item, "settings_profile_sync_tooltip", "settings_profile_sync_lbl_text",
                _model.EnableProfileCloudSync, value => _model.EnableProfileCloudSync = value));
    }

    /// <summary>
    /// Dropdown over every SoundPackages value, the current model value selected; picking one calls
    /// OnSoundSelected.
    /// </summary>
    private void RenderSoundPackageSelection(RenderTreeBuilder builder)
    {
        AddPlainText(builder, 0, Typo.inherit, "d-block", (string)_localizer["settings_app_mute_sound_lbl_text"]);

        builder.OpenComponent<CytavanDropdown<SoundPackages>>(10);
        builder.AddComponentParameter(11, "Required", true);
        builder.AddComponentParameter(12, "Value", _model.SoundPackage);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<SoundPackages>(this, new Func<SoundPackages, Task>(OnSoundSelected)));
        builder.AddComponentParameter(14, "Placeholder", (string)_localizer["settings_app_mute_sound_lbl_text"]);
        builder.AddComponentParameter(15, "IsClient", true);
        builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var soundPackage in Enum.GetValues<SoundPackages>())
            {
                var soundPackageName = soundPackage.GetFullName();
                // A pack is locked only when a skin carries it and that skin is locked. Example: a
                // pack no skin carries is not in the dictionary and stays selectable; a pack of a
                // locked skin maps to false and is disabled.
                var isLocked = _skinsWithSoundpack!.ContainsKey(soundPackageName!) && !_skinsWithSoundpack[soundPackageName!];

                items.OpenComponent<CytavanDropdownItem<SoundPackages>>(0);
                items.AddComponentParameter(1, "Class", "dropdown-item-divider-blue");
                items.AddComponentParameter(2, "Value", soundPackage);
                items.AddComponentParameter(3, "Disabled", isLocked);
                items.AddComponentParameter(4, "ChildContent", (RenderFragment)(item =>
                {
                    OpenScopedElement(item, 0, "div", "d-flex flex-row align-center");
                    // A pack name of null falls back to an empty localizer key.
                    AddPlainText(item, 3, Typo.inherit, null, (string)_localizer[soundPackageName ?? ""]);
                    if (isLocked)
                    {
                        OpenScopedElement(item, 10, "div", "soundpack-locked-icon");
                        item.CloseElement();
                    }
                    item.CloseElement();
                }));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A slider and a numeric field show the same model volume, and both send changes through one
    /// shared callback.
    /// </summary>
    private void RenderVolumeSelection(RenderTreeBuilder builder)
    {
        AddPlainText(builder, 0, Typo.inherit, "d-block", (string)_localizer["settings_app_sound_volume_text"]);

        builder.OpenComponent<MudStack>(10);
        builder.AddComponentParameter(11, "Row", true);
        builder.AddComponentParameter(12, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(stack =>
        {
            // Created once per render of the stack and handed to both controls, so both paths go
            // through the same rounding and equality check.
            var volumeChanged = EventCallback.Factory.Create<double>(this, new Func<double, Task>(OnSoundVolumeSelected));

            OpenScopedElement(stack, 0, "div", "d-flex pr-2 py-2 flex-grow-1");
            stack.OpenComponent<MudSlider<double>>(3);
            stack.AddComponentParameter(4, "Variant", Variant.Filled);
            stack.AddComponentParameter(5, "Value", _model.Volume);
            stack.AddComponentParameter(6, "ValueChanged", volumeChanged);
            // Both controls limit volume to the range 0 to 100; the slider moves in steps of 1.
            stack.AddComponentParameter(7, "Min", 0d);
            stack.AddComponentParameter(8, "Max", 100d);
            stack.AddComponentParameter(9, "Immediate", false);
            stack.AddComponentParameter(10, "Step", 1d);
            stack.AddComponentParameter(11, "Size", Size.Small);
            stack.CloseComponent();
            stack.CloseElement();

            OpenScopedElement(stack, 20, "div", "d-flex");
            stack.OpenComponent<MudNumericField<double>>(23);
            stack.AddComponentParameter(24, "Min", 0d);
            stack.AddComponentParameter(25, "Max", 100d);
            stack.AddComponentParameter(26, "Value", _model.Volume);
            stack.AddComponentParameter(27, "ValueChanged", volumeChanged);
            stack.AddComponentParameter(28, "Class", "ma-0");
            stack.AddComponentParameter(29, "HideSpinButtons", true);
            stack.AddComponentParameter(30, "Variant", Variant.Outlined);
            stack.CloseComponent();
            stack.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Nothing is rendered when the language list could not be loaded.
    /// </summary>
    private void RenderLanguageSelection(RenderTreeBuilder builder)
    {
        if (_languages == null)
            return;

        AddPlainText(builder, 0, Typo.inherit, "d-block", (string)_localizer["settings_app_language_lbl_text"]);

        builder.OpenComponent<CytavanDropdown<long>>(10);
        builder.AddComponentParameter(11, "Placeholder", (string)_localizer["myAccount_language_lbl"]);
        builder.AddComponentParameter(12, "Required", true);
        builder.AddComponentParameter(13, "Value", _model.LanguageId);
        // Picking a language only updates the model; the culture changes in SaveChangesAsync.
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<long>(this, value => _model.LanguageId = value));
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var language in _languages)
            {
                // A null language code falls back to the invariant culture, whose Name is empty
                // and whose flag path then has no file name before the extension.
                var culture = new CultureInfo(language.LanguageCode ?? string.Empty);
                // Copied into a local so the item fragment captures the value of this iteration.
                long languageId = language.Id;

                AddDropdownItem(items, 0, languageId, item =>
                {
                    OpenScopedElement(item, 0, "div", "d-flex flex-row align-center cytavan-dropdown-item-container");
                    item.OpenComponent<MudImage>(3);
                    item.AddComponentParameter(4, "Src", $"images/icons/languages/{culture.Name}.svg");
                    item.AddComponentParameter(5, "Height", (int?)18);
                    item.AddComponentParameter(6, "Width", (int?)30);
                    item.AddComponentParameter(7, "Class", "mr-3");
                    item.CloseComponent();
                    AddPlainText(item, 10, Typo.inherit, null, culture.NativeName);
                    item.CloseElement();
                });
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a tooltip text, then a switch and bold label; setValue is called with each new
    /// switch value and must write it into the model.
    /// </summary>
    private void RenderSyncSetting(RenderTreeBuilder builder, string tooltipKey, string labelKey, bool value, Action<bool> setValue)
    {
        AddPlainText(builder, 0, Typo.inherit, null, (string)_localizer[tooltipKey]);

        OpenScopedElement(builder, 10, "div", "d-flex flex-row align-center mt-2 pl-1");
        builder.OpenComponent<MudSwitch<bool>>(13);
        builder.AddComponentParameter(14, "Color", Color.Primary);
        builder.AddComponentParameter(15, "UncheckedColor", Color.Primary);
        builder.AddComponentParameter(16, "Value", value);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        builder.CloseComponent();
        AddPlainText(builder, 20, Typo.inherit, null, label => AddBoldText(label, _localizer[labelKey]));
        builder.CloseElement();
    }

    /// <summary>
    /// The save button is disabled while the selected skin is locked, so a locked skin cannot be
    /// saved; cancel calls DiscardChanges.
    /// </summary>
    private void RenderCardActions(RenderTreeBuilder builder)
    {
        if (!_selectedSkin!.IsUnlocked)
            AddPlainText(builder, 0, Typo.inherit, "error-text", (string)_localizer["skin_not_collected_error"]);

        OpenScopedElement(builder, 10, "div", "d-flex flex-row justify-end");

        builder.OpenComponent<CytavanButton>(20);
        builder.AddComponentParameter(21, "Text", (string)_localizer["general_cancel_btn"]);
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(DiscardChanges)));
        builder.AddComponentParameter(23, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(24, "Variant", Variant.Outlined);
        builder.CloseComponent();

        builder.OpenComponent<CytavanButton>(30);
        builder.AddComponentParameter(31, "Text", (string)_localizer["general_save_btn"]);
        // SaveChangesAsync's boolean result is discarded here; the event callback awaits the task
        // only.
        builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveChangesAsync)));
        builder.AddComponentParameter(33, "Disabled", !_selectedSkin.IsUnlocked);
        builder.AddComponentParameter(34, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(35, "Color", Color.Primary);
        builder.AddComponentParameter(36, "Variant", Variant.Filled);
        builder.AddComponentParameter(37, "Class", "ml-4");
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The tier dropdown and the two filter links above the skin list only set filter fields;
    /// RenderSkinList reads them on the next render.
    /// </summary>
    private void RenderSkinSelection(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 0, "div", "right-side__how-to");

        builder.OpenComponent<CytavanDropdown<int>>(10);
        builder.AddComponentParameter(11, "Required", true);
        builder.AddComponentParameter(12, "Class", "right-side__how-to__filter_dropdown");
        builder.AddComponentParameter(13, "Value", _showSelectedSkinTiers);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _showSelectedSkinTiers = value));
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)RenderTierFilterItems);
        builder.CloseComponent();

        OpenScopedElement(builder, 20, "div", "d-flex gap-2 right-side__how-to__filter");
        // Exactly one link is marked active, since both take their state from
        // _showOnlyUnlockedSkins with opposite sense.
        AddFilterLink(builder, 30, !_showOnlyUnlockedSkins, "skin_filter_all", false);
        AddFilterLink(builder, 40, _showOnlyUnlockedSkins, "skin_filter_owned", true);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<MudPaper>(50);
        builder.AddComponentParameter(51, "Class", "skin-list");
        builder.AddComponentParameter(52, "ChildContent", (RenderFragment)RenderSkinList);
        builder.CloseComponent();
    }

    /// <summary>
    /// Item 0 means all tiers, followed by one item per tier key from _skinGroups.
    /// </summary>
    private void RenderTierFilterItems(RenderTreeBuilder builder)
    {
        // The literal 0 infers TValue as int, which matches the CytavanDropdown<int> that hosts
        // these items.
        AddDropdownItem(builder, 0, 0, item =>
            AddPlainText(item, 0, Typo.inherit, null, (string)_localizer["show_all_skins_btn_txt"]));

        foreach (var skinGroup in _skinGroups!)
        {
            AddDropdownItem(builder, 10, skinGroup.Key, item =>
            {
                OpenScopedElement(item, 0, "div", "d-flex flex-row align-center");
                AddPlainText(item, 3, Typo.inherit, null, (string)_localizer["skins_tier_level", skinGroup.Key]);
                item.CloseElement();
            });
        }
    }

    /// <summary>
    /// Uses sequence up to sequence + 4, so callers space their calls by 10.
    /// </summary>
    private void AddFilterLink(RenderTreeBuilder builder, int sequence, bool isActive, string textKey, bool showOnlyUnlocked)
    {
        builder.OpenComponent<MudLink>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", isActive ? "active" : "");
        builder.AddComponentParameter(sequence + 2, "Typo", Typo.inherit);
        builder.AddComponentParameter(sequence + 3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FilterSkins(showOnlyUnlocked)));
        builder.AddComponentParameter(sequence + 4, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)_localizer[textKey])));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one block per tier, each with a header and the skins passing both filters; tiers
    /// with no remaining skins are skipped entirely.
    /// </summary>
    private void RenderSkinList(RenderTreeBuilder builder)
    {
        foreach (var skinGroup in _skinGroups!)
        {
            var skins = skinGroup
                .Where(s => (!_showOnlyUnlockedSkins || s.IsUnlocked) && (_showSelectedSkinTiers == 0 || s.TierLevel == _showSelectedSkinTiers))
                .OrderByDescending(s => s.IsUnlocked)
                .ToList();

            if (skins.Count == 0)
                continue;

            // The tier key is cast to SkinTiers; its full name serves as a localizer key for the
            // title and, with ".Description" appended, for the subtitle.
            var tierName = ((SkinTiers)skinGroup.Key).GetFullName();

            OpenScopedElement(builder, 0, "div", "d-flex flex-column mb-4");
            AddPlainText(builder, 3, Typo.h3, "skin-list__group-header", $"{_localizer["skins_tier_level", skinGroup.Key]} - {_localizer[tierName!]}");
            AddPlainText(builder, 10, Typo.inherit, "skin-list__group-subtitle", text =>
                text.AddContent(0, new MarkupString(_localizer[tierName + ".Description"])));
            builder.CloseElement();

            OpenScopedElement(builder, 20, "div", "skin-list__skin-group-container");
            foreach (var skin in skins)
                RenderSkin(builder, skin);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// One clickable tile per skin with image, customization icons and name; its CSS classes mark
    /// unlocked, selected and current skins.
    /// </summary>
    private void RenderSkin(RenderTreeBuilder builder, UserSkinDto skin)
    {
        var isCurrentSkin = skin.InternalName == _currentSkin.InternalName;
        var isSelectedSkin = skin.InternalName == _selectedSkin!.InternalName;

        builder.OpenElement(30, "div");
        // Flags that do not apply insert null, which leaves extra spaces in the class list.
        builder.AddAttribute(31, "class", $"skin {(skin.IsUnlocked ? "unlocked" : null)} {(isSelectedSkin ? "selected" : null)} {(isCurrentSkin ? "current-skin" : null)}");
        // Every tile is clickable, locked ones too; selecting a locked skin shows its buy option
        // and disables saving.
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSkinSelected(skin)));
        builder.AddAttribute(33, CssScope);

        OpenScopedElement(builder, 40, "div", "skin-image-and-additional-customizations");
        builder.OpenElement(43, "img");
        builder.AddAttribute(44, "src", skin.ImageUri);
        builder.AddAttribute(45, "width", "130");
        builder.AddAttribute(46, "height", "86");
        builder.AddAttribute(47, "loading", "lazy");
        builder.AddAttribute(48, CssScope);
        builder.CloseElement();

        OpenScopedElement(builder, 50, "div", "skin-additional-customizations");
        // The sound pack and avatar frame icons use separate sequence ranges, so either can be
        // missing without shifting the other.
        if (skin.ContainsSoundpack)
            AddCustomizationIcon(builder, 53, "soundpack-icon icon", "soundpack_icon_title_text");
        if (skin.ContainsAvatarFrame)
            AddCustomizationIcon(builder, 60, "avatar-frame-icon icon", "avatar_frame_icon_title_text");
        builder.CloseElement();
        builder.CloseElement();

        AddPlainText(builder, 70, Typo.inherit, "mt-1 skin-name", skin.Name);
        builder.CloseElement();
    }

    /// <summary>
    /// Small icon div with a localized hover title; uses sequence through sequence + 3.
    /// </summary>
    private void AddCustomizationIcon(RenderTreeBuilder builder, int sequence, string cssClass, string titleKey)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, "title", (string)_localizer[titleKey]);
        builder.AddAttribute(sequence + 3, CssScope);
        builder.CloseElement();
    }

    /// <summary>
    /// The wrapping div receives the scope attribute; the overlay has no close button, so only the
    /// buttons in the body close it.
    /// </summary>
    private void RenderPaymentErrorOverlay(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 30, "div");
        builder.OpenComponent<CytavanOverlay>(33);
        builder.AddComponentParameter(34, "EnableCloseButton", false);
        builder.AddComponentParameter(35, "Class", "default-overlay");
        builder.AddComponentParameter(36, "Body", (RenderFragment)RenderPaymentErrorBody);
        builder.AddComponentReferenceCapture(37, reference => _paymentErrorOverlay = (CytavanOverlay)reference);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Picks header and message from ErrorCodeString: the banned and dispute codes have their own
    /// texts and any other code gets the default error texts.
    /// </summary>
    private void RenderPaymentErrorBody(RenderTreeBuilder builder)
    {
        var isBannedFromPurchase = ErrorCodeString == BannedFromPurchaseError;
        var hasOpenDispute = ErrorCodeString == OpenDisputeError;

        string header = isBannedFromPurchase
            ? (string)_localizer["modal_banned_from_paying_header"]
            : hasOpenDispute
                ? (string)_localizer["modal_has_open_disputes_header"]
                : (string)_localizer[ErrorConstants.DefaultErrorHeader];

        string message = isBannedFromPurchase
            ? $"{_localizer["modal_banned_from_paying_text_1"]}<br/>{_localizer["modal_banned_from_paying_text_2"]}"
            : hasOpenDispute
                ? $"{_localizer["modal_has_open_disputes_text_1"]}<br/>{_localizer["modal_has_open_disputes_text_2"]}"
                : (string)_localizer[ErrorConstants.DefaultError];

        OpenScopedElement(builder, 0, "div", "d-flex align-center justify-center");
        AddPlainText(builder, 3, Typo.h3, null, text => AddBoldText(text, header));
        builder.CloseElement();

        OpenScopedElement(builder, 10, "div", "d-flex justify-center mt-10");
        builder.AddContent(13, new MarkupString(message));
        builder.CloseElement();

        // Banned and dispute errors get a single button that closes the overlay and then return
        // early, so the ticket and OK buttons are left out.
        if (isBannedFromPurchase || hasOpenDispute)
        {
            builder.OpenComponent<CytavanButton>(20);
            builder.AddComponentParameter(21, "Text", (string)_localizer["modal_banned_from_paying_btn"]);
            builder.AddComponentParameter(22, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(23, "Variant", Variant.Filled);
            builder.AddComponentParameter(24, "Color", Color.Primary);
            builder.AddComponentParameter(25, "Class", "mt-6");
            builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ClosePaymentErrorOverlay)));
            builder.CloseComponent();
            return;
        }

        // For any other code, a row holds a button that opens a support ticket and an OK button
        // that closes the overlay.
        builder.OpenComponent<MudStack>(30);
        builder.AddComponentParameter(31, "Row", true);
        builder.AddComponentParameter(32, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(33, "Justify", (Justify?)Justify.Center);
        builder.AddComponentParameter(34, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<CytavanButton>(0);
            stack.AddComponentParameter(1, "TextColor", "var(--tertiary-btn-color)");
            stack.AddComponentParameter(2, "Variant", Variant.Outlined);
            stack.AddComponentParameter(3, "Class", "mt-7");
            stack.AddComponentParameter(4, "FullWidth", true);
            stack.AddComponentParameter(5, "Text", (string)_localizer["open_ticket_button_txt"]);
            stack.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnOpenTicketClick)));
            stack.CloseComponent();

            stack.OpenComponent<CytavanButton>(10);
            stack.AddComponentParameter(11, "Text", (string)_localizer["general_ok_button_text"]);
            stack.AddComponentParameter(12, "TextColor", "var(--primary-btn-color)");
            stack.AddComponentParameter(13, "FullWidth", true);
            stack.AddComponentParameter(14, "Width", "");
            stack.AddComponentParameter(15, "ButtonType", ButtonType.Submit);
            stack.AddComponentParameter(16, "Color", Color.Primary);
            stack.AddComponentParameter(17, "Variant", Variant.Filled);
            stack.AddComponentParameter(18, "Class", "mt-7");
            stack.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnOkClick)));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens an element that the caller must close. It uses sequence through sequence + 2, so the
    /// caller's next sequence starts at sequence + 3, e.g. 0 followed by 3.
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string? cssClass = null)
    {
        builder.OpenElement(sequence, elementName);
        if (cssClass != null)
            builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    /// <summary>
    /// Wraps content in a MudItem with the given xs width. It uses sequence through sequence + 3,
    /// and a null class adds no Class parameter.
    /// </summary>
    private static void AddGridItem(RenderTreeBuilder builder, int sequence, int xs, string? cssClass, RenderFragment content)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "xs", xs);
        if (cssClass != null)
            builder.AddComponentParameter(sequence + 2, "Class", cssClass);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    private static void AddDivider(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenComponent<MudDivider>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", "my-4");
        builder.CloseComponent();
    }

    /// <summary>
    /// Dropdown item carrying value; TValue must match the hosting dropdown's type, e.g. long for
    /// languages and int for tiers.
    /// </summary>
    private static void AddDropdownItem<TValue>(RenderTreeBuilder builder, int sequence, TValue value, RenderFragment content)
    {
        builder.OpenComponent<CytavanDropdownItem<TValue>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", "dropdown-item-divider-blue");
        builder.AddComponentParameter(sequence + 2, "Value", value);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// A null class skips the Class parameter; uses sequence through sequence + 3.
    /// </summary>
    private static void AddPlainText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, RenderFragment content)
    {
        builder.OpenComponent<CytavanPlainText>(sequence);
        if (cssClass != null)
            builder.AddComponentParameter(sequence + 1, "Class", cssClass);
        builder.AddComponentParameter(sequence + 2, "Typo", typo);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Text overload; a null text still renders an empty text component.
    /// </summary>
    private static void AddPlainText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string? text)
        => AddPlainText(builder, sequence, typo, cssClass, content => content.AddContent(0, text));

    /// <summary>
    /// Always starts at sequence 0, so it is meant to be called as the only content of a fragment.
    /// </summary>
    private static void AddBoldText(RenderTreeBuilder builder, string text)
    {
        OpenScopedElement(builder, 0, "b");
        builder.AddContent(3, text);
        builder.CloseElement();
    }
}
