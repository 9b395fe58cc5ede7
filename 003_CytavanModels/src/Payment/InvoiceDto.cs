/*
 * Describes one invoice as System.Text.Json reads or writes it, with the same type reused for the
 * invoice's refunds.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Payment;

public class InvoiceDto
{
    [JsonPropertyName("reference")]
    public string InvoiceReference { get; set; }

    [JsonPropertyName("date")]
    public DateTime Date { get; set; }

    [JsonPropertyName("start_date")]
    public DateTime? StartDate { get; set; }

    [JsonPropertyName("end_date")]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Whole-number price; CurrencyDecimals travels beside it as a separate field and is not
    /// applied to it here.
    /// </summary>
    [JsonPropertyName("price")]
    public int Price { get; set; }

    [JsonPropertyName("currency_symbol")]
    public string? CurrencySymbol { get; set; }

    [JsonPropertyName("currency_decimals")]
    public int CurrencyDecimals { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// Refunds reuse InvoiceDto, so each refund has the invoice's shape and may hold its own
    /// Refunds list; with no initializer the list is null when the key is absent.
    /// </summary>
    [JsonPropertyName("refunds")]
    public List<InvoiceDto> Refunds { get; set; }

    [JsonPropertyName("invoice_download_ready")]
    public bool InvoiceDownloadReady { get; set; }
}
