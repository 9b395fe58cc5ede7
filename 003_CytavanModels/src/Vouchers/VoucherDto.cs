/*
 * Holds one voucher's code, runtime in hours and optional end date, as read from snake_case JSON.
 */
using System;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Vouchers
{
    public class VoucherDto
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("runtime_in_hours")]
        public int RuntimeInHours { get; set; }

        /// <summary>
        /// Nullable, so a missing or null end_date stays null.
        /// </summary>
        [JsonPropertyName("end_date")]
        public DateTime? EndDate { get; set; }
    }
}
