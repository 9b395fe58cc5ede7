/*
 * JSON shape of a country with its id, ISO codes, sort order, currency link, newsletter default,
 * nested states and translations.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Country;

public class CountryDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// Sort, currency id and numeric ISO code are nullable, so a missing value reads as null rather
    /// than zero.
    /// </summary>
    [JsonPropertyName("sort")]
    public int? Sort { get; set; }

    [JsonPropertyName("currency_id")]
    public long? CurrencyId { get; set; }

    [JsonPropertyName("iso_alpha2")]
    public string IsoAlpha2 { get; set; }

    [JsonPropertyName("iso_alpha3")]
    public string IsoAlpha3 { get; set; }

    [JsonPropertyName("iso_numeric")]
    public int? IsoNumeric { get; set; }

    [JsonPropertyName("newsletter_preselected")]
    public bool NewsletterPreselected { get; set; }

    /// <summary>
    /// States and Translations have no initializer, so they stay null when the JSON lacks them.
    /// </summary>
    [JsonPropertyName("states")]
    public List<CountryStateDto> States { get; set; }

    [JsonPropertyName("translations")]
    public List<TranslationDto> Translations { get; set; }
}
