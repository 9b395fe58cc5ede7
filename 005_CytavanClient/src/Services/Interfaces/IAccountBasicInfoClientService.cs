using Cytavan.Models.Country;
using Cytavan.Models.Gender;
using Cytavan.Models.Language;
using Cytavan.Models.Skins;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>
/// Lookups that take langCode return names translated into that language. The state check also
/// needs a language code, even though it only answers yes or no.
/// </summary>
public interface IAccountBasicInfoClientService
{
    /// <summary>Return a list of available countries with their region code and translated names.</summary>
    /// <param name="langCode">The code of the desired language to show the country name in.</param>
    Task<List<CountryDto>> GetCountriesAsync(string langCode);

    /// <summary>Return the specified country.</summary>
    /// <param name="countryId">The countries Id to get.</param>
    /// <param name="langCode">The code of the desired language to show the country name in.</param>
    Task<CountryDto> GetCountryAsync(long countryId, string langCode);

    /// <summary>Returns if a country has a state attached in the database.</summary>
    /// <param name="countryId">The countries Id to check.</param>
    /// <param name="langCode">The code of the desired language to show the country name in.</param>
    Task<bool> HasCountryStateAsync(long countryId, string langCode);

    /// <summary>Get a list of applicable genders.</summary>
    /// <param name="langCode">The code of the desired language to show the genders name in.</param>
    Task<List<GenderDto>> GetGenderAsync(string langCode);

    /// <summary>Get a list of available languages.</summary>
    Task<List<LanguageDto>> GetLanguagesAsync();

    /// <summary>Redeem a voucher for the active user account.</summary>
    /// <param name="code">The voucher code to redeem.</param>
    Task<(VoucherRedemptionResultDto voucherRedemptionResult, string errorMessage)> RedeemVoucherAsync(string code);

    /// <summary>
    /// Takes no language code, unlike the country and gender lookups in this interface.
    /// </summary>
    Task<List<UserSkinDto>> GetSkinsAsync();

    /// <summary>Marks a user as notified about the end of his/her free trial.</summary>
    Task UserFreeTrialMarkAsNotifiedAsync();
}
