/*
 * Holds the id of the language chosen on the language tab.
 */
namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class LanguageTabViewModel
    {
        public long LanguageId { get; set; }
    }
}
