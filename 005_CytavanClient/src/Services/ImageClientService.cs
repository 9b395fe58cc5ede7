/*
 * Resolves the CDN address of a client image for a language from the loaded synced data.
 */
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Services.Interfaces;
using System.Linq;
using System.Threading.Tasks;

namespace Cytavan.Client.Services;

public class ImageClientService : IImageClientService
{
    private readonly SyncDataService _dataService;

    public ImageClientService(SyncDataService dataService)
    {
        _dataService = dataService;
    }

    public async Task<string> GetImageUriAsync(long imageId, long languageId)
    {
        var db = await _dataService.LoadAsync(true);
        var image = db.Data?.ClientImages?.FirstOrDefault(img => img.Id == imageId);

        // An unknown id falls back to the image with Id 1.
        image ??= db.Data?.ClientImages?.FirstOrDefault(img => img.Id == 1);

        // Tries the language's translation first, then the image's own URI, and then a fixed path.
        var uri = image?.Translations?.FirstOrDefault(t => t.LanguageId == languageId)?.Translation ?? image?.ImageUri ?? "clientimages/en/1.webp";

        return AzureConstants.PrependCdnDomain(uri);
    }
}
