/*
 * Settings tab component for choosing the interface language. It keeps the chosen id in a view
 * model and compares it with the stored profile value to report unsaved changes. Initialization
 * loads the profile and the language list, then seeds the model from the profile. Saving first
 * stores and applies the culture. Only when the id differs from the profile does it also send
 * analytics, rebuild and broadcast the search game list, save the profile and refresh cheats.
 */
using Blazored.LocalStorage;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Language;
using System.Globalization;

namespace Cytavan.Client.Data.Components.Settings.Application;

public partial class LanguageTab : SettingsEditTabComponent
{
       [Inject]
       IStringLocalizer _localizer { get; init; } = null!;

       [Inject]
       private UserProfileStorageService _profileService { get; init; } = null!;

       [Inject]
       private ILocalStorageService _localStorage { get; init; } = null!;

       [Inject]
       private IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; } = null!;

       [Inject]
       private IJSRuntime _jsRuntime { get; init; } = null!;

       [Inject]
       private IGameClientService _gameClientService { get; set; } = null!;

       [Inject]
       private IGameRequestClientService _gameRequestClientService { get; set; } = null!;

       [Inject]
       private IActiveGameService _activeGameService { get; init; } = null!;

       [Parameter]
       public string ErrorCodeString { get; set; } = null!;

       [Parameter]
       public EventCallback OnModifiedStateChanged { get; set; }

       #region field

       private UserProfile? _userProfile;
       private LanguageTabViewModel _model = new();
       private List<LanguageDto>? _languages;
       #endregion

       /// <summary>
       /// This is recomputed on every read from the model and profile, so nothing needs resetting
       /// after a save or discard.
       /// </summary>
       public override bool IsContextModified => IsModified();

       protected override async Task OnInitializedAsync()
       {
              await base.OnInitializedAsync();

              // The model below reads the loaded profile's language. The language list stays null
              // when the service returns null.
              _userProfile = await _profileService.LoadAsync(true);
              IEnumerable<LanguageDto>? languageResult = await _accountBasicInfoClientService.GetLanguagesAsync();

              if (languageResult != null)
              {
                     _languages = [.. languageResult];
              }

              _model = new LanguageTabViewModel
              {
                     LanguageId = (long)_userProfile.AppSettings.Language
              };

              // This sets IsContextInitialized on its first call. Before that, IsModified always
              // reports false.
              InitializeData();
       }

       public override async Task<bool> SaveChangesAsync()
       {
              // Returning false tells the caller that nothing was saved because nothing changed.
              if (!IsContextModified)
              {
                     return false;
              }

              // Apply UI culture immediately
              string cultureString = ClientHelpers.MapLanguageId(_model.LanguageId);
              // The culture string is stored under the shared culture key so the choice outlasts
              // the current session.
              await _localStorage.SetItemAsStringAsync(GlobalConfigs.CultureStorageKey, cultureString);

              CultureInfo culture = new(cultureString);
              CultureInfo.CurrentCulture = culture;
              CultureInfo.CurrentUICulture = culture;
              // The default thread cultures are set as well, so threads created later also pick up
              // the new culture instead of only the current one.
              CultureInfo.DefaultThreadCurrentCulture = culture;
              CultureInfo.DefaultThreadCurrentUICulture = culture;

              // When there is no profile or the id already matches it, the culture stays applied
              // but nothing else runs.
              if (_userProfile == null || _model.LanguageId == (long)_userProfile.AppSettings.Language)
              {
                     return true;
              }

              // Rebuild GameSearchEntry list and notify consumers
              Languages selectedLanguage = (Languages)_model.LanguageId;

              await MatomoProviderJs.SetCustomDimension(_jsRuntime, MatomoCustomDimensions.Language, MatomoCustomizationDimensions.GetLanguageValue(selectedLanguage));
              // The event text shows the old language because the profile is not updated until
              // after the broadcast.
              await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryApplicationSettings, MatomoEventConstants.EventActionChangeInterfaceSetting, $"Change interface language from {_userProfile.AppSettings.Language} to {selectedLanguage}");

              // The list is rebuilt after the culture switch, so localized strings are looked up
              // under the new culture.
              var games = await _gameClientService.GetGamesForSearchAsync(_localizer);
              games.AddRange(await _gameRequestClientService.GetGameRequestsForSearchAsync(_localizer));

              // Registered recipients of GamesLoadedMessage receive the combined list of games and
              // game requests.
              WeakReferenceMessenger.Default.Send(new GamesLoadedMessage()
              {
                     GameList = games
              });

              _userProfile.AppSettings.Language = selectedLanguage;
              // After this save, the profile matches the model, so IsContextModified turns false.
              await _profileService.SaveAsync(_userProfile);

              await _activeGameService.RefreshCheatsAsync();
              return true;
       }

       public override void DiscardChanges()
       {
              // Without a loaded profile, the model is left as it is.
              if (_userProfile != null)
              {
                     _model = new LanguageTabViewModel
                     {
                            LanguageId = (long)_userProfile.AppSettings.Language
                     };
              }
       }
       private void InitializeData()
       {
              // Seeding happens once: later calls leave the model alone, even if the user has
              // already edited it.
              if (_userProfile != null && !IsContextInitialized)
              {
                     IsContextInitialized = true;

                     _model = new LanguageTabViewModel
                     {
                            LanguageId = (long)_userProfile.AppSettings.Language
                     };
              }
       }
       private bool IsModified()
       {
              if (!IsContextInitialized) return false;

              return _userProfile != null && _model.LanguageId != (long)_userProfile.AppSettings.Language;
       }
}
