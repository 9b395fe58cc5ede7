/*
 * Holds a settable contact language id and subscription flag.
 */
namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class PreferencesViewModel
    {
        public long ContactLanguageId { get; set; }
        public bool Subscription { get; set; }
    }
}
