/*
 * Builds the relative /game-requests link with an optional search term and a list of state filters
 * as query parameters.
 */
using Cytavan.Models.Enums;
using System.Collections.Specialized;
using System.Web;

namespace Cytavan.Client.Helpers;

public static class UrlHelper
{
    public static string GenerateGameRequestUrl(string? searchValue, IEnumerable<GameRequestStates> states)
    {
        NameValueCollection queryParams = HttpUtility.ParseQueryString(string.Empty);
        
        if (!string.IsNullOrEmpty(searchValue))
        {
            queryParams.Add("search_value", searchValue);
        }

        if (states.Any())
        {
            // States are sent as their numeric byte values joined by commas; with no search and no
            // states the link has no '?'.
            queryParams.Add("states", string.Join(",", states.Select(s => (byte)s)));
        }

        var queryString = string.IsNullOrWhiteSpace(queryParams.ToString())
            ? ""
            : "?" + queryParams.ToString();

        return "/game-requests" + queryString;
    }
}
