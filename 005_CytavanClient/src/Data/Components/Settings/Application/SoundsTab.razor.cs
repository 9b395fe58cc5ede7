/*
 * Settings tab that lets the user change the sound volume and choose a sound package, editing a
 * view-model copy of the stored profile's app settings until it is saved or discarded. On
 * initialization it loads the profile and the account's skins, maps each skin's soundpack name to
 * whether that skin is unlocked, and seeds the model from the profile. The render tree shows a
 * slider and a numeric field that share one volume handler, and a dropdown of every SoundPackages
 * value in which packages tied to locked skins are disabled. Each accepted change plays a preview
 * sound and raises OnModifiedStateChanged so the parent can re-read IsContextModified.
 * SaveChangesAsync sends tracking events for the changed values, then writes the model into the
 * profile and saves it, while DiscardChanges rebuilds the model from the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models.Skins;

namespace Cytavan.Client.Data.Components.Settings.Application
{
    public class SoundsTab : SettingsEditTabComponent
    {
        #region PROPERTIES

        /// <summary>
        /// Added as an attribute to every element so that the component's scoped CSS selectors
        /// match; the locked-icon markup string in the dropdown hard-codes the same value, so the
        /// two must change together.
        /// </summary>
        private const string CssScope = "b-g6nbtxe4u2";

        [Inject] private IStringLocalizer _localizer { get; init; }
        [Inject] private UserProfileStorageService _profileService { get; init; }

        [Inject] private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; }

        [Inject] private SoundService _soundService { get; init; }
        [Inject] private IJSRuntime _jsRuntime { get; init; }

        [Parameter] public string ErrorCodeString { get; set; }

        [Parameter] public EventCallback OnModifiedStateChanged { get; set; }

        /// <summary>
        /// Null until OnInitializedAsync loads it; InitializeData and DiscardChanges check for
        /// null, and IsModified returns false before initialization, so it only reads the profile
        /// once one has been loaded.
        /// </summary>
        private UserProfile _userProfile = null;

        /// <summary>
        /// Keys are the soundpack names of skins that contain one, and values are the skins'
        /// unlocked flags; a package name missing from the map counts as unlocked in the dropdown.
        /// </summary>
        private Dictionary<string, bool> _skinsWithSoundPack = new();

        /// <summary>
        /// Working copy edited by the controls; the profile keeps the saved values, and comparing
        /// the two gives the modified state.
        /// </summary>
        private SoundsTabViewModel _model = new SoundsTabViewModel();

        public override bool IsContextModified => IsModified();

        #endregion

        #region LIFECYCLE

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            _userProfile = await _profileService.LoadAsync(true);

            List<UserSkinDto> skins = await _accountBasicInfoClientService.GetSkinsAsync();

            // ToDictionary throws if two skins with soundpacks share the same Soundpack name, so
            // each soundpack name must appear on at most one such skin.
            _skinsWithSoundPack = skins
                .Where(s => s.ContainsSoundpack)
                .ToDictionary(k => k.Soundpack, v => v.IsUnlocked);

            _model = new SoundsTabViewModel()
            {
                SoundPackage = _userProfile.AppSettings.SoundPackage,
                Volume = _userProfile.AppSettings.Volume
            };

            // Besides rebuilding the model with the same profile values, InitializeData sets
            // IsContextInitialized, which IsModified needs before it can report any change.
            InitializeData();
        }

        #endregion

        #region RENDERING

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match elements between renders;
        /// both volume controls read _model.Volume and call OnSoundVolumeSelected, so a change in
        /// one is shown by the other on the next render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sounds-tab-container");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sounds-tab-container__section");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "sounds-tab-container__section-header");
            builder.AddAttribute(8, CssScope);
            builder.OpenComponent<CytavanPlainText>(9);
            builder.AddComponentParameter(10, "Class", "sounds-tab-container__section-title");
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
                content.AddContent(12, (string)_localizer["settings_app_sound_volume_text"])));
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(14);
            builder.AddComponentParameter(15, "Class", "sounds-tab-container__section-description");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
                content.AddContent(17, new MarkupString((string)_localizer["settings_app_sound_volume_explanation_text"]))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "sounds-tab-container__field");
            builder.AddAttribute(21, CssScope);
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "sounds-tab-container__field-content");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "sounds-tab-container__field-control cytavan-client-dropdown");
            builder.AddAttribute(27, CssScope);
            builder.OpenComponent<MudStack>(28);
            builder.AddComponentParameter(29, "Row", true);
            builder.AddComponentParameter(30, "AlignItems", (AlignItems?)AlignItems.Center);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenElement(32, "div");
                stack.AddAttribute(33, "class", "d-flex pr-2 py-2 flex-grow-1");
                stack.AddAttribute(34, CssScope);
                // Limited to 0–100 in whole steps; with Immediate off, MudBlazor reports the value
                // when dragging ends rather than on every step, which keeps preview sounds down to
                // one per drag.
                stack.OpenComponent<MudSlider<double>>(35);
                stack.AddComponentParameter(36, "Variant", Variant.Filled);
                stack.AddComponentParameter(37, "Value", _model.Volume);
                stack.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<double>(this, OnSoundVolumeSelected));
                stack.AddComponentParameter(39, "Min", 0d);
                stack.AddComponentParameter(40, "Max", 100d);
                stack.AddComponentParameter(41, "Immediate", false);
                stack.AddComponentParameter(42, "Step", 1d);
                stack.AddComponentParameter(43, "Size", Size.Small);
                stack.CloseComponent();
                stack.CloseElement();

                stack.OpenElement(45, "div");
                stack.AddAttribute(46, "class", "sounds-level");
                stack.AddAttribute(47, CssScope);
                // Bounded to 0–100 but has no step, so typed fractions reach the handler, which
                // rounds them to one decimal.
                stack.OpenComponent<MudNumericField<double>>(48);
                stack.AddComponentParameter(49, "Class", " text-align: center;");
                stack.AddComponentParameter(50, "Min", 0d);
                stack.AddComponentParameter(51, "Max", 100d);
                stack.AddComponentParameter(52, "Value", _model.Volume);
                stack.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<double>(this, OnSoundVolumeSelected));
                stack.AddComponentParameter(54, "HideSpinButtons", true);
                stack.AddComponentParameter(55, "Variant", Variant.Outlined);
                stack.CloseComponent();
                stack.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "sounds-tab-container__section");
            builder.AddAttribute(59, CssScope);
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "sounds-tab-container__section-header");
            builder.AddAttribute(62, CssScope);
            builder.OpenComponent<CytavanPlainText>(63);
            builder.AddComponentParameter(64, "Class", "sounds-tab-container__section-title");
            builder.AddAttribute(65, "ChildContent", (RenderFragment)(content =>
                content.AddContent(66, (string)_localizer["settings_app_mute_sound_lbl_text"])));
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(68);
            builder.AddComponentParameter(69, "Class", "sounds-tab-container__section-description");
            builder.AddAttribute(70, "ChildContent", (RenderFragment)(content =>
                content.AddContent(71, (string)_localizer["settings_app_sound_lbl_explanation_text"])));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "sounds-tab-container__field");
            builder.AddAttribute(75, CssScope);
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "sounds-tab-container__field-content");
            builder.AddAttribute(78, CssScope);
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "sounds-tab-container__field-control cytavan-client-dropdown");
            builder.AddAttribute(81, CssScope);
            builder.OpenComponent<CytavanDropdown<SoundPackages>>(82);
            builder.AddComponentParameter(83, "Required", true);
            builder.AddComponentParameter(84, "Value", _model.SoundPackage);
            builder.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<SoundPackages>(this, OnSoundSelected));
            builder.AddComponentParameter(86, "Placeholder", (string)_localizer["settings_app_mute_sound_lbl_text"]);
            builder.AddComponentParameter(87, "IsClient", true);
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(items =>
            {
                // GetFullName is used both as the key into the lock map and as the localization
                // key for the item label.
                foreach (SoundPackages soundPackage in Enum.GetValues<SoundPackages>())
                {
                    string packageName = soundPackage.GetFullName();
                    // Locked only when the package belongs to a skin and that skin is not
                    // unlocked, e.g. a name mapped to false gives true, while a name mapped to
                    // true or not found gives false.
                    bool isLocked = _skinsWithSoundPack.ContainsKey(packageName) && !_skinsWithSoundPack[packageName];

                    items.OpenComponent<CytavanDropdownItem<SoundPackages>>(89);
                    items.AddComponentParameter(90, "Class", "dropdown-item-divider-blue");
                    items.AddComponentParameter(91, "Value", soundPackage);
                    items.AddComponentParameter(92, "Disabled", isLocked);
                    items.AddAttribute(93, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(94, "div");
                        item.AddAttribute(95, "class", "d-flex flex-row align-center");
                        item.AddAttribute(96, CssScope);
                        item.OpenComponent<CytavanPlainText>(97);
                        item.AddComponentParameter(98, "Typo", Typo.inherit);
                        item.AddAttribute(99, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(100, (string)_localizer[soundPackage.GetFullName() ?? ""])));
                        item.CloseComponent();
                        if (isLocked)
                        {
                            // Rendered only for locked items, next to the label, and hard-codes
                            // the scope attribute instead of using CssScope.
                            item.AddMarkupContent(101, "\r\n                                    <div class=\"soundpack-locked-icon\" b-g6nbtxe4u2></div>");
                        }
                        item.CloseElement();
                    }));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion

        #region PRIVATE_METHODS
        
        /// <summary>
        /// Runs its body once per initialized context; once IsContextInitialized is true, later
        /// calls keep the current model and do not reset the user's edits.
        /// </summary>
        private void InitializeData()
        {
            if (_userProfile != null && !IsContextInitialized)
            {
                IsContextInitialized = true;

                _model = new SoundsTabViewModel()
                {
                    SoundPackage = _userProfile.AppSettings.SoundPackage,
                    Volume = _userProfile.AppSettings.Volume
                };
            }
        }

        /// <summary>
        /// Compares the model with the profile field by field; volume is compared as an exact
        /// double, so 50 and 50.0 are equal but 50 and 50.1 are not.
        /// </summary>
        private bool IsModified()
        {
            if (!IsContextInitialized)
                return false;

            return _model.SoundPackage != _userProfile.AppSettings.SoundPackage ||
                   _model.Volume != _userProfile.AppSettings.Volume;
        }
        
        /// <summary>
        /// Has no check for an unchanged value, so picking the current package again still plays
        /// the preview and notifies the parent.
        /// </summary>
        private async Task OnSoundSelected(SoundPackages soundPackage)
        {
            _model.SoundPackage = soundPackage;
            
            // Previews with the GameStart sound using the new package and the current model
            // volume, so the user hears the selection before it is saved.
            await _soundService.PlaySound(SoundTypes.GameStart, true, _model.SoundPackage, _model.Volume);
            await OnModifiedStateChanged.InvokeAsync();
        }

        private async Task OnSoundVolumeSelected(double selectedVolume)
        {
            // Rounds to one decimal before comparing, e.g. 42.36 becomes 42.4; if that equals the
            // current volume, the method returns without a preview or a notification.
            selectedVolume = Math.Round(selectedVolume, 1);

            if (selectedVolume == _model.Volume)
            {
                return;
            }

            _model.Volume = selectedVolume;
            await _soundService.PlaySound(SoundTypes.GameStart, true, _model.SoundPackage, _model.Volume);
            await OnModifiedStateChanged.InvokeAsync();
        }
        
        #endregion

        /// <summary>
        /// Returns false and saves nothing when IsContextModified is false; otherwise it returns
        /// true after the profile has been saved.
        /// </summary>
        public override async Task<bool> SaveChangesAsync()
        {
            if (!IsContextModified)
                return false;

            // Tracking runs before the profile is overwritten, because both the comparison and the
            // "from" part of the message read the old profile value.
            if (_model.SoundPackage != _userProfile.AppSettings.SoundPackage)
            {
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings,
                    MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change Soundpack from {_userProfile.AppSettings.SoundPackage} to {_model.SoundPackage}");
            }

            if (_model.Volume != _userProfile.AppSettings.Volume)
            {
                // The (int) cast truncates, so a volume of 42.4 is reported as 42.
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings,
                    MatomoEventConstants.EventActionChangeInterfaceSetting, "Change volume", (int) _model.Volume);
            }

            // Must stay after both tracking checks; once these assignments run, the model and
            // profile are equal and neither change would be detected.
            _userProfile.AppSettings.SoundPackage = _model.SoundPackage;
            _userProfile.AppSettings.Volume = _model.Volume;
            await _profileService.SaveAsync(_userProfile);
            return true;
        }

        /// <summary>
        /// Resets only the model to the saved values; it neither raises OnModifiedStateChanged nor
        /// clears IsContextInitialized, so the parent must re-read the modified state itself.
        /// </summary>
        public override void DiscardChanges()
        {
            if (_userProfile != null)
            {
                _model = new SoundsTabViewModel()
                {
                    SoundPackage = _userProfile.AppSettings.SoundPackage,
                    Volume = _userProfile.AppSettings.Volume
                };
            }
        }
        
    }
}
