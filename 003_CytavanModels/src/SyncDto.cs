/*
 * Defines the data shapes for synchronization payloads. They are serialized with MessagePack using
 * integer keys, so each class is written as an array whose slot order follows the Key numbers
 * rather than the property names. Many entities nest lists of per-language records matched by
 * LanguageId. These are either the shared TranslationDto or type-specific records that repeat each
 * translated field. The classes hold no logic.
 */
using System.Text.Json.Serialization;
using MessagePack;

namespace Cytavan.Models;

#region Synchronization

/// <summary>
/// With integer keys the wire layout depends only on Key numbers, so renumbering, removing or
/// reusing a key on any class here stops data written with the old layout from reading correctly.
/// </summary>
[MessagePackObject]
public class SettingSyncDto
{
    /// <summary>
    /// The null! initializer only silences nullable warnings; a freshly constructed instance still
    /// holds null here until a value is assigned or deserialized.
    /// </summary>
    [Key(0)] public string StripePaymentKey { get; set; } = null!;
}

[MessagePackObject]
public class CountryStateSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
}

[MessagePackObject]
public class CountrySyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    /// <summary>
    /// Nullable, so a country may carry no sort value; in array form MessagePack writes nil in this
    /// slot rather than dropping it, keeping later keys aligned.
    /// </summary>
    [Key(2)] public int? Sort { get; set; }
    [Key(3)] public long? CurrencyId { get; set; }
    [Key(4)] public string? IsoAlpha2 { get; set; }
    [Key(5)] public string? IsoAlpha3 { get; set; }
    [Key(6)] public int? IsoNumeric { get; set; }
    [Key(7)] public bool NewsletterPreselected { get; set; }
    /// <summary>
    /// These lists default to null rather than empty, so code iterating an instance it built
    /// itself, or one read from a nil slot, has to check for null first.
    /// </summary>
    [Key(8)] public List<CountryStateSyncDto> States { get; set; } = null!;
    [Key(9)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class CurrencySyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Symbol { get; set; } = null!;
    [Key(2)] public string Short { get; set; } = null!;
    [Key(3)] public string Name { get; set; } = null!;
    /// <summary>
    /// Held as a byte, so it can only range from 0 to 255.
    /// </summary>
    [Key(4)] public byte DecimalPoints { get; set; }
}

[MessagePackObject]
public class GenderSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class LanguageSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public int Lcid { get; set; }
    [Key(2)] public string LanguageCode { get; set; } = null!;
}

[MessagePackObject]
public class TextblockSyncDto
{
    [Key(0)] public string FieldName { get; set; } = null!;
    [Key(1)] public string FieldText { get; set; } = null!;
    [Key(2)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class GameCategorySyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public string IconUri { get; set; } = null!;
    [Key(3)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class GameDeveloperSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public bool HideCovers { get; set; }
}

[MessagePackObject]
public class GamePublisherSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public bool HideCovers { get; set; }
}

[MessagePackObject]
public class GamePlatformSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Name { get; set; } = null!;
    [Key(2)] public string IconUri { get; set; } = null!;
}


/// <summary>
/// Each patch note is tied to a single language through LanguageId, instead of nesting a
/// Translations list like most other entities here.
/// </summary>
[MessagePackObject]
public class ClientPatchnoteSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public long LanguageId { get; set; }
    [Key(2)] public string Version { get; set; } = null!;
    [Key(3)] public string Content { get; set; } = null!;
    [Key(4)] public DateTime PublishDate { get; set; }
}

[MessagePackObject]
public class GuideSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public long GameId { get; set; }
    [Key(2)] public string Title { get; set; } = null!;
    [Key(3)] public string Subtitle { get; set; } = null!;
    [Key(4)] public string PromotionalText { get; set; } = null!;
    [Key(5)] public string ThumbnailUri { get; set; } = null!;
    /// <summary>
    /// Nullable here, unlike the patch note date, so a guide may be sent with no publish date.
    /// </summary>
    [Key(6)] public DateTime? PublishDate { get; set; }
    /// <summary>
    /// GuideTranslationDto repeats Title, Subtitle and PromotionalText per language, where
    /// TranslationDto holds a single string.
    /// </summary>
    [Key(7)] public List<GuideTranslationDto> Translations { get; set; } = null!;
    [Key(8)] public List<GuideChapterSyncDto> GuideChapters { get; set; } = null!;
}

[MessagePackObject]
public class GuideTranslationDto
{
    [Key(0)] public long LanguageId { get; set; }
    [Key(1)] public string Title { get; set; } = null!;
    [Key(2)] public string Subtitle { get; set; } = null!;
    [Key(3)] public string PromotionalText { get; set; } = null!;
}

[MessagePackObject]
public class GuideChapterSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public int ChapterNumber { get; set; }
    [Key(2)] public string Title { get; set; } = null!;
    [Key(3)] public string Content { get; set; } = null!;
    [Key(4)] public List<ChapterTranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class ChapterTranslationDto
{
    [Key(0)] public long LanguageId { get; set; }
    [Key(1)] public string Title { get; set; } = null!;
    [Key(2)] public string Content { get; set; } = null!;
}

[MessagePackObject]
public class ClientImageSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Description { get; set; } = null!;
    [Key(2)] public string ImageUri { get; set; } = null!;
    [Key(3)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class RetiredReasonSyncDto
{
    [Key(0)] public long Id { get; set; }
    [Key(1)] public string Text { get; set; } = null!;
    [Key(2)] public List<TranslationDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class RetiredReasonLinkSyncDto
{
    /// <summary>
    /// Points to a RetiredReasonSyncDto by its Id instead of nesting it.
    /// </summary>
    [Key(0)] public long ReasonId { get; set; }
    [Key(1)] public DateTime Date { get; set; }
}

[MessagePackObject]
public class GameAffiliateLinkSyncDto
{
    [Key(0)] public string Url { get; set; } = null!;
    [Key(1)] public string ButtonText { get; set; } = null!;
    [Key(2)] public List<GameAffiliateLinkTranslationSyncDto> Translations { get; set; } = null!;
}

[MessagePackObject]
public class GameAffiliateLinkTranslationSyncDto
{
    [Key(0)] public long LanguageId { get; set; }
    [Key(1)] public string Url { get; set; } = null!;
    [Key(2)] public string ButtonText { get; set; } = null!;
}

#endregion

/// <summary>
/// Used by both serializers: JsonPropertyName sets the snake_case name for System.Text.Json, while
/// Key sets the MessagePack slot, so each attribute affects only its own format.
/// </summary>
[MessagePackObject]
public class TranslationDto
{
    [JsonPropertyName("language_id")] [Key(0)]
    public long LanguageId { get; set; }

    [JsonPropertyName("translation")] [Key(1)]
    public string Translation { get; set; } = null!;
}
