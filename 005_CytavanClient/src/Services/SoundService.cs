using Microsoft.JSInterop;
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Services;

/// <summary>Plays the sound of a sound package through the page's audio (wwwroot/sounds/{package}/{type}.wav).</summary>
public class SoundService(IJSRuntime jsRuntime, UserProfileStorageService profileService, ILogger<SoundService>? logger = null)
{
    public async Task PlaySound(SoundTypes type, bool preview = false, SoundPackages? package = null, double? volume = null)
    {
        // A preview ignores the profile, so it plays only with the package and volume passed in.
        // Leaving either out means silence.
        var settings = preview ? null : (await profileService.LoadAsync(false))?.AppSettings;
        var pack = package ?? settings?.SoundPackage ?? SoundPackages.None;
        var vol = volume ?? settings?.Volume ?? 0;
        if (pack == SoundPackages.None || vol <= 0)
            return;
        try
        {
            // Volume is on a 0 to 100 scale: 50 reaches the page as 0.5.
            await jsRuntime.InvokeVoidAsync("PlaySound", $"sounds/{pack}/{type}.wav", vol / 100);
        }
        catch (JSException ex)
        {
            logger?.LogWarning(ex, "Sound {Type} of {Package} could not be played", type, pack);
        }
    }
}
