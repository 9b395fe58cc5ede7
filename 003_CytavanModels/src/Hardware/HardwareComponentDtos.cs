using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Hardware;

public class HardwareMotherboardDto
{
    [JsonPropertyName("manufacturer")]
    public string? Manufacturer { get; set; }

    [JsonPropertyName("product")]
    public string? Product { get; set; }

    [JsonPropertyName("serial_number")]
    public string? SerialNumber { get; set; }
}

/// <summary>
/// Clock and core count stay null when the system reports no parsable value.
/// </summary>
public class HardwareCpuDto
{
    [JsonPropertyName("manufacturer")]
    public string? Manufacturer { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("unique_id")]
    public string? UniqueId { get; set; }

    [JsonPropertyName("max_clock_speed_mhz")]
    public long? MaxClockSpeedMhz { get; set; }

    [JsonPropertyName("num_of_cores")]
    public int? NumOfCores { get; set; }
}

public class HardwareGpuDto
{
    [JsonPropertyName("name")]
    public string? Name { get; set; }

    [JsonPropertyName("video_processor")]
    public string? VideoProcessor { get; set; }
}

public class HardwareDisplayDto
{
    [JsonPropertyName("width")]
    public int Width { get; set; }

    [JsonPropertyName("height")]
    public int Height { get; set; }

    [JsonPropertyName("display_orientation")]
    public DisplayOrientations DisplayOrientation { get; set; }
}
