/*
 * Holds text-key prefixes and picture URL templates for the how-to and features FAQ accordions.
 */
namespace Cytavan.Client.Data.Constants;

public static class AccordionConstants
{
    public const string HowToAccordionTexts = "client_faq_how_to_";
    /// <summary>
    /// Filled in with string.Format-style placeholders, so a caller must supply two arguments, {0}
    /// and {1}.
    /// </summary>
    public const string HowToAccordionPicturePath = "https://cdn.assets.example/faq/{0}/client_faq_how_to_pic_{1}.webp?v=1";

    public const string FeaturesAccordionTexts = "client_faq_features_";
    public const string FeaturesAccordionPicturePath = "https://cdn.assets.example/faq/{0}/client_faq_features_pic_{1}.webp?v=1";
}
