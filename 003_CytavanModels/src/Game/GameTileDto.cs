/*
 * Game card data: id, name, cover, cheat count, release date and English name come from JSON,
 * while platforms, last update, favourite, installed, request status and game status are
 * JsonIgnore fields that code fills in.
 */
using System.Text.Json.Serialization;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Game;

public class GameTileDto
{
    [JsonPropertyName("id")] 
    public long Id { get; set; }
    
    [JsonPropertyName("name")] 
    public string Name { get; set; }
    
    [JsonPropertyName("cover_uri")] 
    public string CoverUri { get; set; }

    [JsonPropertyName("cheat_count")] 
    public int CheatCount { get; set; }
    
    [JsonPropertyName("release_date")] 
    public DateTime ReleaseDate { get; set; }
    
    /// <summary>
    /// Because these fields are ignored, they hold null or false after deserialization until code
    /// sets them.
    /// </summary>
    [JsonIgnore] 
    public List<GamePlatformDto> Platforms { get; set; }

    [JsonIgnore] 
    public DateTime? LastUpdated { get; set; }
    
    [JsonIgnore] 
    public bool IsFavorite { get; set; }
    
    [JsonIgnore] 
    public bool IsInstalled { get; set; }
    
    [JsonPropertyName("english_name")]
    public string EnglishName { get; set; }

    [JsonIgnore]
    public GameRequestStates? RequestStatus { get; set; }
    
    [JsonIgnore]
    public GameStatus? GameStatus { get; set; }
}
