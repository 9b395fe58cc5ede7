using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Banners;

public class BannerDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("sort_index")]
    public int SortIndex { get; set; }

    [JsonPropertyName("image_uri")]
    public string ImageUri { get; set; }

    [JsonPropertyName("image_alt_text")]
    public string? ImageAltText { get; set; }

    [JsonPropertyName("href")]
    public string? Href { get; set; }

    [JsonPropertyName("href_target")]
    public string? HrefTarget { get; set; }

    [JsonPropertyName("target_user_type")]
    public BannerTargetUsers TargetUserType { get; set; }
}
