using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

/// <summary>Billing info (and the voucher code) a membership summary sends.</summary>
public class UpdatePaymentDto
{
    [JsonPropertyName("membership_id")]
    public long MembershipId { get; set; }

    [JsonPropertyName("voucher_code")]
    public string? VoucherCode { get; set; }

    [JsonPropertyName("firstname")]
    public string? Firstname { get; set; }

    [JsonPropertyName("lastname")]
    public string? Lastname { get; set; }

    [JsonPropertyName("zipcode")]
    public string? Zipcode { get; set; }

    [JsonPropertyName("country_id")]
    public long CountryId { get; set; }

    [JsonPropertyName("country_state_id")]
    public long? CountryStateId { get; set; }
}

/// <summary>Billing info a skin summary sends.</summary>
public class UpdateSkinPaymentDto
{
    [JsonPropertyName("skin_id")]
    public long SkinId { get; set; }

    [JsonPropertyName("firstname")]
    public string? Firstname { get; set; }

    [JsonPropertyName("lastname")]
    public string? Lastname { get; set; }

    [JsonPropertyName("zipcode")]
    public string? Zipcode { get; set; }

    [JsonPropertyName("country_id")]
    public long CountryId { get; set; }

    [JsonPropertyName("country_state_id")]
    public long? CountryStateId { get; set; }
}
