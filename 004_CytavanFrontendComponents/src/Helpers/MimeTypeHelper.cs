namespace Cytavan.FrontendComponents.Helpers;

/// <summary>Finds the MIME type of a file from its extension, for the attachment types a ticket allows.</summary>
public static class MimeTypeHelper
{
    private static readonly Dictionary<string, string> _mimeTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        [".txt"] = "text/plain",
        [".log"] = "text/plain",
        [".png"] = "image/png",
        [".jpg"] = "image/jpeg",
        [".jpeg"] = "image/jpeg",
        [".zip"] = "application/zip",
        [".rar"] = "application/vnd.rar",
        [".pdf"] = "application/pdf",
    };

    /// <summary>False, with an empty type, for a name whose extension is not known.</summary>
    public static bool TryGetMimeType(string fileName, out string mimeType)
    {
        var found = _mimeTypes.TryGetValue(Path.GetExtension(fileName ?? string.Empty), out var type);
        mimeType = type ?? string.Empty;
        return found;
    }
}
