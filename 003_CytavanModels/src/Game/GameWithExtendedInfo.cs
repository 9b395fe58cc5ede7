/*
 * Detailed game info whose JSON names match the PascalCase property names rather than snake_case,
 * with lists of developers, publishers, categories and platforms, cheat counts split into premium
 * and free, and last-update details.
 */
using System.Text.Json.Serialization;

namespace Cytavan.Models.Game;

public class GameWithExtendedInfo
{
    [JsonPropertyName("GameId")] 
    public long GameId { get; set; }
    
    [JsonPropertyName("Name")] 
    public string Name { get; set; }

    /// <summary>
    /// EnglishGameName is ignored by JSON, so it is null after deserialization until code sets it.
    /// </summary>
    [JsonIgnore] 
    public string EnglishGameName { get; set; }
    
    [JsonPropertyName("Developers")] 
    public List<string> Developers { get; set; }
    
    [JsonPropertyName("NumOfPremiumCheats")]
    public int NumOfPremiumCheats { get; set; }
    
    [JsonPropertyName("NumOfFreeCheats")] 
    public int NumOfFreeCheats { get; set; }
    
    [JsonPropertyName("Publishers")]
    public List<string> Publishers { get; set; }
    
    /// <summary>
    /// ReleaseYear is a short, which holds years up to 32767.
    /// </summary>
    [JsonPropertyName("ReleaseYear")] 
    public short ReleaseYear { get; set; }
    
    [JsonPropertyName("LastUpdate")] 
    public DateTime LastUpdate { get; set; }
    
    [JsonPropertyName("LatestVersion")] 
    public string LatestVersion { get; set; }
    
    [JsonPropertyName("GameCategories")] 
    public List<string> GameCategories { get; set; }
    
    [JsonPropertyName("GamePlatforms")] 
    public List<string> GamePlatforms { get; set; }
    
    [JsonPropertyName("Url")] 
    public string Url { get; set; }
    
    [JsonPropertyName("TopGameUserCount")]
    public int TopGameUserCount { get; set; }
}
