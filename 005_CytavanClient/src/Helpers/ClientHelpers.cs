/*
 * Shared client utilities: a pooled HttpClient factory that stamps each client with the current
 * x-aid header, string hashing, mappings between language codes, numeric ids and the Languages
 * enum, URL slug generation, and conversion of BBCode user text into HTML. SetAid must run before
 * GetPooledHttpClient, since each client copies the aid when it is built. BBCode text is
 * HTML-encoded first, then tags are swapped for fixed markup, links are limited to http and https,
 * and escaped brackets are restored last.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Cytavan.Client.Helpers;

internal static partial class ClientHelpers
{
    /// <summary>
    /// One handler is shared by every client from GetPooledHttpClient, so connections are pooled
    /// across them; pooled connections are replaced after 15 minutes.
    /// </summary>
    private static readonly SocketsHttpHandler _handler = new()
    {
        PooledConnectionLifetime = TimeSpan.FromMinutes(15),
    };

    private static string _aid = string.Empty;

    private static readonly Regex urlReplaceRegex = UrlReplaceRegex();

    public static string HashString(string input, HashAlgorithm algorithm)
    {
        var inputbytes = Encoding.UTF8.GetBytes(input);
        var hash = algorithm.ComputeHash(inputbytes);

        // BitConverter gives uppercase byte pairs joined by dashes, e.g. 0A-FF; removing the
        // dashes yields 0AFF.
        return BitConverter.ToString(hash).Replace("-", "");
    }

    public static HttpClient GetPooledHttpClient()
    {
        // Passing false keeps the shared handler alive when this client is disposed. The header
        // value is read now, so a later SetAid does not reach clients already created.
        var client = new HttpClient(_handler, false)
        {
            DefaultRequestHeaders =
            {
                { "x-aid", _aid }
            }
        };

        return client;
    }

    public static void SetAid(string aid)
    {
        _aid = aid;
    }

    /// <summary>
    /// Exact, case-sensitive match on two-letter codes; any other code, including "EN" or "en-US",
    /// yields 0. MapLanguageId reverses this table, and gives an empty string for ids outside 1 to
    /// 13.
    /// </summary>
    public static long MapLanguageCode(string code)
    {
        return code switch
        {
            "en" => 1,
            "de" => 2,
            "ro" => 3,
            "pl" => 4,
            "fr" => 5,
            "es" => 6,
            "pt" => 7,
            "sk" => 8,
            "tr" => 9,
            "ja" => 10,
            "ko" => 11,
            "zh" => 12,
            "cs" => 13,
            _ => 0,
        };
    }

    /// <summary>
    /// Same codes as MapLanguageCode; unknown codes give the enum's zero value.
    /// </summary>
    public static Data.Enums.Languages MapLanguageCodeToLanguage(string code)
    {
        return code switch
        {
            "en" => Data.Enums.Languages.English,
            "de" => Data.Enums.Languages.German,
            "ro" => Data.Enums.Languages.Romanian,
            "pl" => Data.Enums.Languages.Polish,
            "fr" => Data.Enums.Languages.French,
            "es" => Data.Enums.Languages.Spanish,
            "pt" => Data.Enums.Languages.Portuguese,
            "sk" => Data.Enums.Languages.Slovak,
            "tr" => Data.Enums.Languages.Turkish,
            "ja" => Data.Enums.Languages.Japanese,
            "ko" => Data.Enums.Languages.Korean,
            "zh" => Data.Enums.Languages.ChineseSimplified,
            "cs" => Data.Enums.Languages.Czech,
            _ => 0,
        };
    }

    public static string MapLanguageId(long languageId)
    {
        return languageId switch
        {
            1 => "en",
            2 => "de",
            3 => "ro",
            4 => "pl",
            5 => "fr",
            6 => "es",
            7 => "pt",
            8 => "sk",
            9 => "tr",
            10 => "ja",
            11 => "ko",
            12 => "zh",
            13 => "cs",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Builds a lowercase ASCII slug: letters and digits are kept, runs of spaces and punctuation
    /// collapse to one dash, and outer dashes are trimmed. Example: in "Café Déjà-vu!"
    /// decomposition splits é into e plus a combining mark, the mark falls into no handled category
    /// and is dropped, giving "cafe-deja-vu". CJK letters and symbols other than math symbols also
    /// vanish. Null input gives an empty string.
    /// </summary>
    public static string GenerateUrlSlug(string text, int maxLength = 0)
    {
        if (text == null)
        {
            return string.Empty;
        }

        // Normalize the string to decompose accented characters
        string normalizedString = text.Normalize(NormalizationForm.FormD).ToLowerInvariant();
        StringBuilder slug = new StringBuilder();

        int length = normalizedString.Length;
        bool prevDash = false;
        int actualLength = 0; // Keep track of the actual slug length

        for (int i = 0; i < length; i++)
        {
            char c = normalizedString[i];
            var category = CharUnicodeInfo.GetUnicodeCategory(c);

            switch (category)
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.DecimalDigitNumber:
                    if (c < 128)
                    {
                        slug.Append(c);
                    }
                    else
                    {
                        // Letters that stay single non-ASCII characters after decomposition, such
                        // as ø or ł, go through the remap; unmapped ones add nothing.
                        slug.Append(RemapInternationalCharToAscii(c));
                    }
                    prevDash = false;
                    actualLength = slug.Length; // Update actual length
                    break;
                case UnicodeCategory.SpaceSeparator:
                case UnicodeCategory.ConnectorPunctuation:
                case UnicodeCategory.DashPunctuation:
                case UnicodeCategory.OtherPunctuation:
                case UnicodeCategory.MathSymbol:
                    if (!prevDash)
                    {
                        slug.Append('-');
                        prevDash = true;
                        actualLength = slug.Length; // Update actual length
                    }
                    break;
            }

            // A positive maxLength stops the scan once the slug reaches it; the dash trim below
            // can still shorten it, and a two-letter remap like ß can overshoot by one, which the
            // final cut removes.
            if (maxLength > 0 && actualLength >= maxLength)
            {
                break;
            }
        }

        string result = slug.ToString().Trim('-');

        // Ensure the final result respects the maxLength
        if (maxLength > 0 && result.Length > maxLength)
        {
            return result.Substring(0, maxLength);
        }

        return result;
    }

    /// <summary>
    /// Returns null for null or blank input. Encoding first means any HTML the user typed is shown
    /// as text, and only the fixed tags below become markup; the simple tags must be lowercase,
    /// while url tags match any case.
    /// </summary>
    public static string? DecodeHTMLFromBBCode(this string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return null;
        }

        string result = System.Net.WebUtility.HtmlEncode(input)
            .Replace("[br]", "<br>")
            .Replace("[b]", "<strong>")
            .Replace("[/b]", "</strong>")
            .Replace("[i]", "<em>")
            .Replace("[/i]", "</em>")
            .Replace("[u]", "<u>")
            .Replace("[/u]", "</u>")
            .Replace("[s]", "<del>")
            .Replace("[/s]", "</del>");
        
        // Each pass replaces only the first url match at its position, then searches the new
        // string again from the start, until none is left. Group 1 is an opening tag with its
        // target in group 2; group 3 is a closing tag.
        Match m = urlReplaceRegex.Match(result);
        
        while (m.Success)
        {
            string replacement = string.Empty;
            if (m.Groups[1].Success)
            {
                string url = m.Groups[2].Value;
                // Only absolute http or https targets get an href; others keep the underlined
                // styling without a link.
                replacement = IsAllowedLinkTarget(url)
                    ? "<a href=\"" + url.Replace("\"", "&quot;") + "\" target=\"_blank\" style=\"text-decoration: underline;\" rel=\"ugc\">"
                    : "<a style=\"text-decoration: underline;\" rel=\"ugc\">";
            }
            else if (m.Groups[3].Success)
            {
                replacement = "</a>";
            }
            result = urlReplaceRegex.Replace(result, replacement, 1, m.Index);
            m = urlReplaceRegex.Match(result);
        }

        // Backslash-escaped brackets become plain brackets only after all tag replacement has run.
        return UnescapeUserInput(in result);
    }

    /// <summary>
    /// Takes one character, lowercased; a character absent from every list returns an empty string,
    /// so it is dropped from the slug.
    /// </summary>
    private static string RemapInternationalCharToAscii(char c)
    {
        string s = c.ToString().ToLowerInvariant();

        if ("àåáâäãåą".Contains(s))
        {
            return "a";
        }
        if ("èéêëę".Contains(s))
        {
            return "e";
        }
        if ("ìíîïı".Contains(s))
        {
            return "i";
        }
        if ("òóôõöøőð".Contains(s))
        {
            return "o";
        }
        if ("ùúûüŭů".Contains(s))
        {
            return "u";
        }
        if ("çćčĉ".Contains(s))
        {
            return "c";
        }
        if ("żźž".Contains(s))
        {
            return "z";
        }
        if ("śşšŝ".Contains(s))
        {
            return "s";
        }
        if ("ñń".Contains(s))
        {
            return "n";
        }
        if ("ýÿ".Contains(s))
        {
            return "y";
        }
        if ("ğĝ".Contains(s))
        {
            return "g";
        }
        if (c == 'ř')
        {
            return "r";
        }
        if (c == 'ł')
        {
            return "l";
        }
        if (c == 'đ')
        {
            return "d";
        }
        if (c == 'ß')
        {
            return "ss";
        }
        if (c == 'þ')
        {
            return "th";
        }
        if (c == 'ĥ')
        {
            return "h";
        }
        if (c == 'ĵ')
        {
            return "j";
        }

        return "";
    }

    /// <summary>
    /// Rejects relative links and schemes other than http and https, such as javascript: or
    /// mailto:.
    /// </summary>
    private static bool IsAllowedLinkTarget(string url)
    {
        return Uri.TryCreate(url, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    private static string UnescapeUserInput(in string input)
    {
        return input
            .Replace("\\[", "[")
            .Replace("\\]", "]");
    }
    
    /// <summary>
    /// Matches either one or more consecutive opening url tags whose target starts with a non-space
    /// and holds no brackets, or one or more closing tags.
    /// </summary>
    [GeneratedRegex(@"(\[url=([\S][^\[\]]+)\])+|(\[\/url\])+", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex UrlReplaceRegex();
}
