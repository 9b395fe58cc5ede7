namespace Cytavan.Models.Gender;

/// <summary>A gender with its name in the requested language.</summary>
public class GenderDto
{
    public long Id { get; set; }
    public string Name { get; set; }
    public List<TranslationDto>? Translations { get; set; }
}
