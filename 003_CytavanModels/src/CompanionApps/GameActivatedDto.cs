/*
 * Gives the companion app one game's details together with its cheats and cheat groups, the
 * account type and a flag, all as snake_case JSON.
 */
using Cytavan.Models.Enums;
using System.Text.Json.Serialization;

namespace Cytavan.Models.CompanionApps;

public class GameActivatedDto
{
    [JsonPropertyName("game_id")]
    public long GameId { get; set; }
    [JsonPropertyName("game_title")]
    public string GameTitle { get; set; }
    [JsonPropertyName("game_cover_uri")]
    public string GameCoverUri { get; set; }
    [JsonPropertyName("game_hint")]
    public string GameHint { get; set; }
    [JsonPropertyName("is_favourite")]
    public bool IsFavourite { get; set; }
    /// <summary>
    /// Both lists are nullable and have no initializer, so they stay null when the JSON omits them.
    /// </summary>
    [JsonPropertyName("cheats")]
    public List<ClientCheatDto>? Cheats { get; set; }
    [JsonPropertyName("cheat_groups")]
    public List<ClientCheatGroupDto>? CheatGroups { get; set; }
    [JsonPropertyName("account_type")]
    public AccountTypes AccountType { get; set; }
    [JsonPropertyName("is_prepare_automatic")]
    public bool IsPrepareAutomatic { get; set; }
}
