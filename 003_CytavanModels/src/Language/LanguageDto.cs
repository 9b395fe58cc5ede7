namespace Cytavan.Models.Language;

public class LanguageDto
{
    public long Id { get; set; }
    public int Lcid { get; set; }
    public string LanguageCode { get; set; }
}
