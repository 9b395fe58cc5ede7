/*
 * Carries one streamer language as a readable name plus its code, with Display labels for the
 * class and Language taken from ViewResources.
 */
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Models.FilterEntries
{
    [Display(ResourceType = typeof(ViewResources), Name ="Streamer_DisplayName")]
    public class StreamerLanguageResultDto
    {
        [Display(ResourceType = typeof(ViewResources), Name = "additional_language")]
        public string Language { get; set; } = default!;

        public string LanguageCode { get; set; } = default!;
    }
}
