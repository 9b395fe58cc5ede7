/*
 * Holds the result of redeeming a voucher, read from JSON: the voucher id, the hours granted and
 * any skins unlocked.
 */
using Cytavan.Models.Skins;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Vouchers
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class VoucherRedemptionResultDto
    {
        [JsonPropertyName("voucher_id")]
        public long VoucherId { get; set; }

        /// <summary>
        /// The JSON name is runtime_hours, not runtime_in_hours as in VoucherDto.
        /// </summary>
        [JsonPropertyName("runtime_hours")]
        public int RuntimeHours { get; set; }

        /// <summary>
        /// Starts as an empty list, so an omitted key yields no skins instead of null; an explicit
        /// JSON null still replaces it with null.
        /// </summary>
        [JsonPropertyName("unlocked_skins")]
        public List<SkinDto> UnlockedSkins { get; set; } = new List<SkinDto>();
    }
}
