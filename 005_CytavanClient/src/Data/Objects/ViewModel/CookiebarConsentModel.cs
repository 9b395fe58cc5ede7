/*
 * Records two cookie consent choices, necessary and marketing, both starting false.
 */
namespace Cytavan.Client.Data.Objects.ViewModel;

public class CookiebarConsentModel
{
    public bool Necessary { get; set; }
    public bool MarketingPurposes { get; set; }
}
