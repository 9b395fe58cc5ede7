/*
 * Defines one game's cheat payload in two wire formats at once: System.Text.Json reads the
 * snake_case names and MessagePack reads the integer keys, so each property carries both. A client
 * object holds a list of cheat entries plus per-platform patch states, firewall rules and date
 * windows. Each cheat entry can nest an optional script part and an optional pointer part. With
 * integer keys, MessagePack writes members as an array ordered by key number. Renaming a property
 * is therefore harmless in that format, but renumbering a key breaks data written with the old
 * numbers.
 */
using MessagePack;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using System.Text.Json.Serialization;

namespace Cytavan.Models.Cheats;

[MessagePackObject]
public class CheatClientDto
{
    /// <summary>
    /// Excluded from both formats, so it exists only in memory; after deserialization it stays 0
    /// until code sets it.
    /// </summary>
    [JsonIgnore]
    [IgnoreMember]
    public long GameId { get; set; }

    [JsonPropertyName("cheats")]
    [Key(0)]
    public List<CheatDataDto> Cheats { get; set; }

    /// <summary>
    /// This is Key 4 although it is declared second, because MessagePack position follows the key
    /// number, not declaration order. The initializer means a newly constructed instance starts
    /// with an empty dictionary rather than null.
    /// </summary>
    [JsonPropertyName("platform_updates")]
    [Key(4)]
    public Dictionary<GamePlatforms, PatchUpdateStatus> PlatformUpdates { get; set; } = [];

    [JsonPropertyName("firewall_rules")]
    [Key(1)]
    public List<GameFirewallRuleDto>? FirewallRules { get; set; }

    [JsonPropertyName("free_cheats_end_date")]
    [Key(2)]
    public DateTime? FreeCheatsEndDate { get; set; }

    [JsonPropertyName("free_cheats_start_date")]
    [Key(3)]
    public DateTime? FreeCheatsStartDate { get; set; }

    /// <summary>
    /// Not nullable, so when no value is given it holds default(DateTime), the minimum value,
    /// rather than null as the two free-cheat dates do.
    /// </summary>
    [JsonPropertyName("cheat_recommendation_start_date")]
    [Key(5)]
    public DateTime CheatRecommendationStartDate { get; set; }
}

[MessagePackObject]
public class CheatDataDto
{
    [JsonPropertyName("id")]
    [Key(0)]
    public long Id { get; set; }

    [JsonPropertyName("incompatible_id")]
    [Key(1)]
    public byte IncompatibleId { get; set; }

    [JsonPropertyName("hotkey")]
    [Key(2)]
    public string Hotkey { get; set; }

    [JsonPropertyName("description")]
    [Key(3)]
    public string Description { get; set; }

    [JsonPropertyName("status")]
    [Key(4)]
    public CheatStatus Status { get; set; }

    [JsonPropertyName("depends_on_id")]
    [Key(5)]
    public long? DependsOnId { get; set; }

    [JsonPropertyName("cheat_group_id")]
    [Key(6)]
    public long? CheatGroupId { get; set; }

    [JsonPropertyName("is_hardcore")]
    [Key(7)]
    public bool IsHardcore { get; set; }

    [JsonPropertyName("sort_index")]
    [Key(8)]
    public int SortIndex { get; set; }

    [JsonPropertyName("cheat_name")]
    [Key(9)]
    public string CheatName { get; set; }

    [JsonPropertyName("is_displayonly")]
    [Key(10)]
    public bool IsDisplayOnly { get; set; }

    [JsonPropertyName("is_script")]
    [Key(11)]
    public bool IsScript { get; set; }

    /// <summary>
    /// Both nested parts, this one and PointerData, are nullable, so a reader must check for null
    /// before using either.
    /// </summary>
    [JsonPropertyName("script_data")]
    [Key(12)]
    public CheatScriptDto? ScriptData { get; set; }

    [JsonPropertyName("pointer_data")]
    [Key(13)]
    public CheatPointerDto? PointerData { get; set; }

    [JsonPropertyName("is_recommended")]
    [Key(14)]
    public bool IsRecommended { get; set; }
}

[MessagePackObject]
public class CheatScriptDto
{
    [JsonPropertyName("id")]
    [Key(0)]
    public long Id { get; set; }

    [JsonPropertyName("script")]
    [Key(1)]
    public string Script { get; set; }

    [JsonPropertyName("aob_code")]
    [Key(2)]
    public string AobCode { get; set; }

    [JsonPropertyName("aob_offset")]
    [Key(3)]
    public string AobOffset { get; set; }
}

[MessagePackObject]
public class CheatPointerDto
{
    [JsonPropertyName("id")]
    [Key(0)]
    public long Id { get; set; }

    [JsonPropertyName("type")]
    [Key(1)]
    public PointerType Type { get; set; }

    [JsonPropertyName("copy_from_id")]
    [Key(2)]
    public long? CopyFromId { get; set; }

    [JsonPropertyName("data_type")]
    [Key(3)]
    public PointerDataType DataType { get; set; }

    [JsonPropertyName("data_value")]
    [Key(4)]
    public string DataValue { get; set; }

    [JsonPropertyName("data_min")]
    [Key(5)]
    public string DataMin { get; set; }

    [JsonPropertyName("data_max")]
    [Key(6)]
    public string DataMax { get; set; }

    [JsonPropertyName("freeze")]
    [Key(7)]
    public bool Freeze { get; set; }

    /// <summary>
    /// FreezeOptions, BinaryStartingPosition and BinaryLength are bytes, so each is limited to 0
    /// through 255.
    /// </summary>
    [JsonPropertyName("freeze_options")]
    [Key(8)]
    public byte FreezeOptions { get; set; }

    [JsonPropertyName("binary_starting_position")]
    [Key(9)]
    public byte BinaryStartingPosition { get; set; }

    [JsonPropertyName("binary_length")]
    [Key(10)]
    public byte BinaryLength { get; set; }

    [JsonPropertyName("custom_value_min")]
    [Key(11)]
    public string CustomValueMin { get; set; }

    [JsonPropertyName("custom_value_max")]
    [Key(12)]
    public string CustomValueMax { get; set; }

    [JsonPropertyName("show_as_hex")]
    [Key(13)]
    public bool ShowAsHex { get; set; }

    [JsonPropertyName("show_as_signed")]
    [Key(14)]
    public bool ShowAsSigned { get; set; }

    [JsonPropertyName("base_address")]
    [Key(15)]
    public string BaseAddress { get; set; }

    [JsonPropertyName("offsets")]
    [Key(16)]
    public string Offsets { get; set; }

    [JsonPropertyName("path_name")]
    [Key(17)]
    public string PathName { get; set; }

    [JsonPropertyName("default_data_value")]
    [Key(18)]
    public string DefaultDataValue { get; set; }

    [JsonPropertyName("pointer_script")]
    [Key(19)]
    public string PointerScript { get; set; }
}
