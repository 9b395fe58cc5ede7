/*
 * Turns an asset path into a CDN URL: blank input yields null, a path already containing the CDN
 * domain comes back unchanged, and anything else is joined onto the domain.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Cytavan.Client.Data.Constants;

public static class AzureConstants
{
    public static readonly string CdnDomain = "https://cdn.vendor.example/";

    [return: NotNullIfNotNull(nameof(path))]
    public static string? PrependCdnDomain(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        if (path.Contains(AzureConstants.CdnDomain))
        {
            return path;
        }

        return Path.Combine(AzureConstants.CdnDomain, path);
    }
}
