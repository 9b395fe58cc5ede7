namespace Cytavan.Client.Services.Interfaces;

/// <summary>Client images from the synced data, in the given language.</summary>
public interface IImageClientService
{
    Task<string> GetImageUriAsync(long imageId, long languageId);
}
