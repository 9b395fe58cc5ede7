/*
 * Maps game IDs to external guide-book URLs and returns a URL only when the UI culture is exactly
 * German. The lookup is a single dictionary read, and an ID with no entry gives null.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Cytavan.Client.Data.Constants;

static class BildnerLinkConstants
{
    /// <summary>
    /// Keyed by game ID, and two IDs can point at the same URL, so the mapping is not one-to-one.
    /// </summary>
    private static readonly Dictionary<long, string> _gameIdBildnerLink = new()
    {
        { 278793264620896256L, "https://bildnerverlag.com/produkt/landwirtschaftssimulator-25-der-inoffizielle-guide/?wpam_id=13" },
        { 1455L, "https://bildnerverlag.com/produkt/terraria-der-inoffizielle-guide/?wpam_id=13" },
        { 2429L, "https://bildnerverlag.com/produkt/medieval-dynasty-der-offizielle-guide/?wpam_id=13" },
        { 870L, "https://bildnerverlag.com/produkt/stardew-valley-der-grosse-inoffizielle-guide/?wpam_id=13" },
        { 141814352616357888L, "https://bildnerverlag.com/produkt/ark-survival-ascended-der-inoffizielle-guide/?wpam_id=13" },
        { 3133L, "https://bildnerverlag.com/produkt/landwirtschaftssimulator-22-der-inoffizielle-guide/?wpam_id=13" },
        { 4134L, "https://bildnerverlag.com/produkt/railway-empire-2-die-offiziellen-guides/?wpam_id=13" },
        { 1197L, "https://bildnerverlag.com/produkt/ark-der-inoffizielle-guide-inkl-aller-add-ons-bis-fjordur/?wpam_id=13" },
        { 875L, "https://bildnerverlag.com/produkt/das-inoffizielle-handbuch-zu-subnautica/?wpam_id=13" },
        { 1663L, "https://bildnerverlag.com/produkt/das-inoffizielle-handbuch-zu-subnautica/?wpam_id=13" },
    };

    public static string? CheckForBildnerWalktroughs(long gameId)
    {
        // Compares the exact culture name, so a regional culture such as "de-DE" or "de-AT" does
        // not match and returns null, as does any non-German culture.
        if (CultureInfo.CurrentUICulture.Name != "de")
        {
            return null;
        }

        // GetValueOrDefault returns null for an ID with no entry instead of throwing.
        return _gameIdBildnerLink.GetValueOrDefault(gameId);
    }
}
