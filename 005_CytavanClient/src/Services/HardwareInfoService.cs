/*
 * Collects a hardware profile of the local Windows machine and derives an identifier from it.
 * GetHardwareInfo calls the collectors in turn: the registry machine GUID, WMI queries for memory,
 * baseboard, processors and video controllers, then Win32 display enumeration. Each collector
 * catches and logs its own exceptions and returns null when it finds nothing usable, so one
 * failing source leaves the others intact. When any of the first five sources yields data, their
 * values are concatenated in a fixed order and hashed with SHA-256 into the profile Id. Otherwise
 * the Id is a hash of the current timestamp and differs from call to call.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Cytavan.Client.Helpers;
using Cytavan.Models.Enums;
using Cytavan.Models.Hardware;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;

namespace Cytavan.Client.Services;

public class HardwareInfoService
{
    /// <summary>
    /// Optional; every log call goes through ?. so the service also runs without a logger.
    /// </summary>
    private readonly ILogger<HardwareInfoService>? _logger;

    public HardwareInfoService(ILogger<HardwareInfoService>? logger = null)
    {
        _logger = logger;
    }

    public HardwareProfileDto GetHardwareInfo()
    {
        var dto = new HardwareProfileDto();

        try
        {
            // On other platforms the empty DTO is returned straight from here, before the Id
            // fallback further down runs, so Id stays unset.
            if (!OperatingSystem.IsWindows())
            {
                _logger?.LogError("Unsupported OS {Platform}.", Environment.OSVersion.Platform);
                return dto;
            }

            dto.ComputerName = Environment.MachineName;

            dto.MachineGuid = GetMachineGUID();
            dto.RamCapacityInMb = GetRamCapacity();
            dto.MotherboardDto = GetMotherboardInfo();
            dto.CpuDtos = GetProcessorInfo();
            dto.GpuDtos = GetGraphicCardInfo();
            dto.DisplayDtos = GetDisplays();

            // Displays are not part of this check or of the hash, so a machine that only reports
            // displays counts as unidentified.
            if (dto.MachineGuid is not null || dto.RamCapacityInMb is not null || dto.MotherboardDto is not null || dto.CpuDtos is not null || dto.GpuDtos is not null)
            {
                dto.IsIdentified = true;

                var sb = new StringBuilder();

                if (dto.CpuDtos is not null)
                {
                    // CPU ids are trimmed and sorted so the order in which WMI lists processors
                    // does not change the hash; for example ids "B" and "A" both give "AB".
                    sb.Append(string.Join(string.Empty, dto.CpuDtos.Select(x => x.UniqueId?.Trim()).OrderBy(x => x).ToList()));
                }

                if (dto.GpuDtos is not null)
                {
                    // GPU names are sorted the same way, for the same reason.
                    sb.Append(string.Join(string.Empty, dto.GpuDtos.Select(x => x.Name?.Trim()).OrderBy(x => x).ToList()));
                }

                if (dto.MotherboardDto is not null)
                {
                    sb.Append(dto.MotherboardDto.SerialNumber);
                }

                // The parts are joined with no separators, and a null RAM value or GUID adds
                // nothing; 16384 MB is appended as the text "16384".
                sb.Append(dto.RamCapacityInMb);
                sb.Append(dto.MachineGuid);

                // SHA-256 gives 32 bytes, so the Id is 64 lowercase hex characters.
                var hexString = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(sb.ToString())));
                dto.Id = hexString;
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI main");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        // Reached when no source was identified, or when an exception stopped the try block before
        // Id was set. A timestamp hash is unique per call but not stable, and this path does not
        // set IsIdentified.
        if (dto.Id is null)
        {
            var hexIdString = Convert.ToHexStringLower(SHA256.HashData(BitConverter.GetBytes(Stopwatch.GetTimestamp())));
            dto.Id = hexIdString;
        }

        return dto;
    }

    /// <summary>
    /// Reads the 32-bit registry view first and the 64-bit view only if that gave nothing; an empty
    /// or whitespace value is returned as null.
    /// </summary>
    private string? GetMachineGUID()
    {
        var keyPath = @"SOFTWARE\Microsoft\Cryptography";
        var valueName = "MachineGuid";
        string? machineGuid = null;

        try
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var subKey = baseKey.OpenSubKey(keyPath))
            {
                if (subKey is not null)
                {
                    machineGuid = subKey.GetValue(valueName) as string;
                }
            }

            if (string.IsNullOrWhiteSpace(machineGuid))
            {
                using var key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var subKey64 = key64.OpenSubKey(keyPath);

                if (subKey64 is not null)
                {
                    machineGuid = subKey64.GetValue(valueName) as string;
                }
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI reg");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return !string.IsNullOrWhiteSpace(machineGuid) ? machineGuid : null;
    }

    /// <summary>
    /// Sums all memory modules in MB; if any module's Capacity cannot be parsed, the whole result
    /// is null rather than a partial sum.
    /// </summary>
    private int? GetRamCapacity()
    {
        try
        {
            var capacities = new List<int>();
            using var searcher = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory");

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                var capacityStr = obj["Capacity"]?.ToString();

                if (long.TryParse(capacityStr, out var capacity))
                {
                    // Bytes are divided per module before summing; two modules of 8589934592 bytes
                    // give 8192 each, so 16384 in total.
                    var capacityMb = (int)(capacity / 1048576); // convert bytes to mb
                    capacities.Add(capacityMb);
                }
                else
                {
                    _logger?.LogError("WMI couldn't parse 1: {capacityStr}", capacityStr);

                    return null;
                }
            }

            var totalCapacity = capacities.Sum();

            // With no modules the sum is 0, which is reported as null.
            return totalCapacity <= 0 ? null : totalCapacity;
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI mem");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return null;
    }

    /// <summary>
    /// If WMI returns several baseboard rows, each overwrites the fields, so the last row wins. The
    /// DTO is returned only if at least one of the three fields is non-blank.
    /// </summary>
    private HardwareMotherboardDto? GetMotherboardInfo()
    {
        try
        {
            var boardDto = new HardwareMotherboardDto();
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                boardDto.Manufacturer = obj["Manufacturer"]?.ToString();
                boardDto.Product = obj["Product"]?.ToString();
                boardDto.SerialNumber = obj["SerialNumber"]?.ToString();
            }
            
            if (!(string.IsNullOrWhiteSpace(boardDto.Manufacturer)
            && string.IsNullOrWhiteSpace(boardDto.Product)
            && string.IsNullOrWhiteSpace(boardDto.SerialNumber)))
            {
                return boardDto;
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI mtb");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return null;
    }

    /// <summary>
    /// Uses ProcessorId, falling back to UniqueId. Processors with neither are dropped, while clock
    /// or core values that fail to parse are only logged and stay at their defaults. The method
    /// returns null when no processor remains.
    /// </summary>
    private List<HardwareCpuDto>? GetProcessorInfo()
    {
        try
        {
            var cpus = new List<HardwareCpuDto>();
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                var uniqueId = obj["ProcessorId"]?.ToString();
                if (string.IsNullOrWhiteSpace(uniqueId))
                {
                    uniqueId = obj["UniqueId"]?.ToString();
                }

                var dto = new HardwareCpuDto
                {
                    Manufacturer = obj["Manufacturer"]?.ToString(),
                    Name = obj["Name"]?.ToString(),
                    UniqueId = uniqueId
                };

                var maxClockStr = obj["MaxClockSpeed"]?.ToString();
                var coresStr = obj["NumberOfCores"]?.ToString();
                if (long.TryParse(maxClockStr, out var maxClock))
                {
                    dto.MaxClockSpeedMhz = maxClock;
                }
                else
                {
                    _logger?.LogError("WMI couldn't parse 2: {maxClockStr}", maxClockStr);
                }

                if (int.TryParse(coresStr, out var cores))
                {
                    dto.NumOfCores = cores;
                }
                else
                {
                    _logger?.LogError("WMI couldn't parse 3: {coresStr}", coresStr);
                }

                // Only processors with an id are kept, because the id is what feeds the hash.
                if (!string.IsNullOrWhiteSpace(uniqueId))
                {
                    cpus.Add(dto);
                }
            }

            if (cpus.Count > 0)
            {
                return cpus;
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI pro");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return null;
    }

    private List<HardwareGpuDto>? GetGraphicCardInfo()
    {
        try
        {
            var cards = new List<HardwareGpuDto>();
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

            foreach (var obj in searcher.Get().Cast<ManagementObject>())
            {
                var name = obj["Name"]?.ToString();
                // Controllers without a name are skipped, because the name is what feeds the hash.
                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                var dto = new HardwareGpuDto
                {
                    Name = name,
                    VideoProcessor = obj["VideoProcessor"]?.ToString(),
                };

                cards.Add(dto);
            }

            if (cards.Count > 0)
            {
                return cards;
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI vid");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return null;
    }
                
    /// <summary>
    /// Walks display devices by index until EnumDisplayDevices returns false. It keeps only devices
    /// attached to the desktop whose current mode can be read, and returns null if none qualify.
    /// </summary>
    public List<HardwareDisplayDto>? GetDisplays()
    {
        try
        {
            var dtos = new List<HardwareDisplayDto>();

            uint i = 0;

            // The Win32 call requires cb to hold the structure size before it fills the structure.
            var displayDevice = new DISPLAY_DEVICEW
            {
                cb = (uint)Marshal.SizeOf<DISPLAY_DEVICEW>()
            };

            while (PInvoke.EnumDisplayDevices(null, i, ref displayDevice, 0))
            {
                if (displayDevice.StateFlags.HasFlag(DISPLAY_DEVICE_STATE_FLAGS.DISPLAY_DEVICE_ATTACHED_TO_DESKTOP))
                {
                    var deviceName = displayDevice.DeviceName.ToString().Trim();

                    var dm = new DEVMODEW
                    {
                        dmSize = (ushort)Marshal.SizeOf<DEVMODEW>()
                    };

                    if (PInvoke.EnumDisplaySettings(deviceName, ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS, ref dm))
                    {
                        var dto = new HardwareDisplayDto();

                        // The longer side is always stored as Width: a 1080x1920 portrait mode
                        // becomes Width 1920, Height 1080, Vertical. A square mode counts as
                        // Horizontal.
                        if (dm.dmPelsHeight > dm.dmPelsWidth)
                        {
                            dto.Width = (int)dm.dmPelsHeight;
                            dto.Height = (int)dm.dmPelsWidth;
                            dto.DisplayOrientation = DisplayOrientations.Vertical;
                        }
                        else
                        {
                            dto.Height = (int)dm.dmPelsHeight;
                            dto.Width = (int)dm.dmPelsWidth;
                            dto.DisplayOrientation = DisplayOrientations.Horizontal;
                        }

                        dtos.Add(dto);
                    }
                }

                i++;

                // The structure is rebuilt with cb set before each call, so nothing is left over
                // from the previous device.
                displayDevice = new DISPLAY_DEVICEW
                {
                    cb = (uint)Marshal.SizeOf<DISPLAY_DEVICEW>()
                };
            }

            if (dtos.Count > 0)
            {
                return dtos;
            }
        }
        catch (Exception ex)
        {
            var errorMessage = ExceptionHelpers.GetExceptionMessage(ex, "WMI dis");
            _logger?.LogError("Error occured: {errorMessage}", errorMessage);
        }

        return null;
    }
}
