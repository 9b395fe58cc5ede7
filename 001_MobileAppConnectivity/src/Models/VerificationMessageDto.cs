using System.Text.Json.Serialization;

namespace MobileAppConnectivity.Models
{
    public class VerificationMessageDto
    {
        [JsonPropertyName("verification_code")]
        public int VerificationCode { get; set; }
        [JsonPropertyName("device_guid")]
        public string DeviceGuid { get; set; }
    }
}
