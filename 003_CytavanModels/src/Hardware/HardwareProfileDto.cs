/*
 * Describes one computer's hardware for JSON exchange: identity fields, an optional RAM size, one
 * motherboard, and lists of CPUs, GPUs and displays.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Hardware;

public class HardwareProfileDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("is_identified")]
    public bool IsIdentified { get; set; }

    [JsonPropertyName("computer_name")]
    public string ComputerName { get; set; }

    [JsonPropertyName("machine_guid")]
    public string MachineGuid { get; set; }

    /// <summary>
    /// Nullable, so an unknown RAM size is null rather than 0.
    /// </summary>
    [JsonPropertyName("ram_capacity_in_mb")]
    public int? RamCapacityInMb { get; set; }

    [JsonPropertyName("motherboard_dto")]
    public HardwareMotherboardDto MotherboardDto { get; set; }

    /// <summary>
    /// The CPU, GPU and display lists stay null when the JSON omits them, since no initializer sets
    /// them.
    /// </summary>
    [JsonPropertyName("cpu_dtos")]
    public List<HardwareCpuDto> CpuDtos { get; set; }

    [JsonPropertyName("gpu_dtos")]
    public List<HardwareGpuDto> GpuDtos { get; set; }

    [JsonPropertyName("display_dtos")]
    public List<HardwareDisplayDto> DisplayDtos { get; set; }
}
