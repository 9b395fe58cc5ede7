/*
 * Serves reference data (genders, countries with their states, languages and skins) built from the
 * data set returned by `_dataService.LoadAsync(true)`, and passes voucher redemption and
 * free-trial notification to the user API client. Country and gender names use the translation
 * whose language id matches the mapped language code, and fall back to the base name.
 * `GetCountryAsync` and `HasCountryStateAsync` both call `GetCountriesAsync`, so each call
 * reloads, projects and re-sorts the whole country list. The unlocked state of each skin depends
 * on the static current-user state held by the authentication provider.
 */
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using Mapster;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Comparers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;
using Cytavan.Models.Country;
using Cytavan.Models.Gender;
using Cytavan.Models.Language;
using Cytavan.Models.Skins;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Services;

public class AccountBasicInfoClientService : IAccountBasicInfoClientService
{
    private readonly SyncDataService _dataService;
    private readonly CytavanClientAuthenticationStateProvider _authProvider;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Built on the helper-supplied `HttpClient` together with the auth provider, and used only by
    /// the voucher and free-trial calls.
    /// </summary>
    private readonly CytavanApiUserClient _apiClient;

    public AccountBasicInfoClientService(SyncDataService dataService,
        CytavanClientAuthenticationStateProvider authProvider)
    {
        _dataService = dataService;
        _authProvider = authProvider;
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _apiClient = new CytavanApiUserClient(GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
    }

    public async Task<List<GenderDto>?> GetGenderAsync(string langCode)
    {
        var dbData = await _dataService.LoadAsync(true);
        var langId = ClientHelpers.MapLanguageCode(langCode);
        // Returns null when the data or its genders are missing. If several translations share the
        // language id, the first one wins. A missing or unmatched translation falls back to
        // `g.Name`.
        return dbData.Data?.Genders?.Select(g => new GenderDto
            {
                Id = g.Id,
                Name = g.Translations?.Where(ct => ct.LanguageId == langId).Select(ct => ct.Translation)
                           .FirstOrDefault()
                       ?? g.Name
            })
            .ToList();
    }

    public async Task<List<CountryDto>?> GetCountriesAsync(string langCode)
    {
        var langId = ClientHelpers.MapLanguageCode(langCode);

        var dbData = await _dataService.LoadAsync(true);

        // Missing countries or currencies throw `ArgumentException` rather than returning null,
        // unlike `GetGenderAsync`. The exception reaches callers of `GetCountryAsync` and
        // `HasCountryStateAsync` too.
        if (dbData.Data?.Countries == null || dbData.Data?.Currencies == null)
        {
            throw new ArgumentException("Cannot load country list from local file.");
        }

        // State names are copied as they are, without translation. `States` stays null when the
        // country has none. Ordering is left entirely to `CountryComparer`.
        var res = dbData.Data.Countries.Select(c => new CountryDto
            {
                Id = c.Id,
                Name = c.Translations?.Where(ct => ct.LanguageId == langId).Select(ct => ct.Translation)
                           .FirstOrDefault()
                       ?? c.Name,
                States = c.States?.Select(cs => new CountryStateDto()
                    {
                        Id = cs.Id,
                        Name = cs.Name,
                    })
                    .ToList()
            })
            .ToList()
            .OrderBy(x => x,
                new CountryComparer())
            .ToList();

        return res;
    }

    public async Task<CountryDto?> GetCountryAsync(long countryId, string langCode)
    {
        // Returns null when no country has the id. `Adapt` gives the caller a new `CountryDto`
        // mapped from the matched one.
        var countryDto = (await this.GetCountriesAsync(langCode))
            ?.FirstOrDefault(c => c.Id == countryId);
        return countryDto?.Adapt<CountryDto>();
    }

    public async Task<List<LanguageDto>?> GetLanguagesAsync() =>
        (await _dataService.LoadAsync(true))
        .Data?.Languages
        ?.Select(l => new LanguageDto
        {
            Id = l.Id,
            Lcid = l.Lcid,
            LanguageCode = l.LanguageCode,
        })
        .ToList();

    public async Task<List<UserSkinDto>> GetSkinsAsync()
    {
        var dbData = await _dataService.LoadAsync(true);
        // Missing skins produce an empty list, not null, so callers can enumerate the result
        // directly.
        if (dbData.Data?.Skins == null) return [];
        return dbData.Data.Skins
            .Select(s => new UserSkinDto
            {
                Id = s.Id,
                Name = s.Name,
                InternalName = s.InternalName,
                ImageUri = s.ImageUri,
                TierLevel = s.TierLevel,
                IsUnlocked = s.IsFreeForAll ||
                             CytavanClientAuthenticationStateProvider.IsTeamUser() ||
                             (s.IsFreeForPremium &&
                              CytavanClientAuthenticationStateProvider.IsPremiumUser()) ||
                             CytavanClientAuthenticationStateProvider.CurrentUser?.UnlockedSkins
                                 ?.Contains(s.Id) == true,
                Soundpack = s.Soundpack,
                AvatarFrameUri = s.AvatarFrameUri
            })
            .ToList();
    }

    public async Task<bool> HasCountryStateAsync(long countryId, string langCode)
    {
        var countries = (await this.GetCountriesAsync(langCode))
            ?? [];

        // True only if a country with this id has at least one state; a null or empty state list
        // gives false.
        return countries.Any(c => c.Id == countryId && c.States?.Any() == true);
    }


    /// <summary>
    /// Redeems a voucher and returns the reward.
    /// </summary>
    /// <returns>A VoucherRedemptionResultDto on success. Common error is "KeyNotFound"</returns>
    public async Task<(VoucherRedemptionResultDto voucherRedemptionResult, string? errorMessage)> RedeemVoucherAsync(string code)
    {
        try
        {
            var userResponse = await _apiClient.RedeemItemVoucherAsync(code);
            return (userResponse.Result, null);
        }
        catch (ApiException<ProblemDetails> e)
        {
            // A `KeyNotFound` title becomes that fixed key, and other problem responses pass
            // through the server's `Detail`. In every failure case the DTO is empty, so callers
            // must check the message before using it.
            if (e.Result.Title == "KeyNotFound")
            {
                return (new VoucherRedemptionResultDto(), "KeyNotFound");
            }
            else
            {
                return (new VoucherRedemptionResultDto(), e.Result.Detail);
            }
        }
        catch (Exception)
        {
            // Any other failure, including network errors, is reported as the
            // `VoucherErrors.Default` key instead of being thrown.
            return (new VoucherRedemptionResultDto(), "VoucherErrors.Default");
        }
    }

    public async Task UserFreeTrialMarkAsNotifiedAsync()
    {
        try
        {
            // The local `IsNotified` flag and the auth provider's user change only after the API
            // call succeeds. Exceptions from every step are swallowed, so the caller is never told
            // about a failure.
            await _apiClient.FreeTrialUserHasBeenNotifiedAsync();

            if (CytavanClientAuthenticationStateProvider.CurrentUser?.FreeTrial != null)
                CytavanClientAuthenticationStateProvider.CurrentUser.FreeTrial.IsNotified = true;

            await _authProvider.UpdateCurrentUser(CytavanClientAuthenticationStateProvider.CurrentUser!);
        }
        catch
        {
            //Eat no problem.
        }
    }
}
