/*
 * Immutable survey data (ID, name and content) with value-based equality.
 */
namespace Cytavan.Client.Data.Models;

public record SurveyDetail(long Id, string Name, string Content) { }
