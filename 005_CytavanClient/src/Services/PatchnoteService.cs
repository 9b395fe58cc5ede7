using System.Globalization;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models;

namespace Cytavan.Client.Services;

/// <summary>Patch notes from the synced data, in the UI language, newest first.</summary>
public class PatchnoteService(SyncDataService dataService) : IPatchnoteService
{
    public async Task<List<ClientPatchnoteSyncDto>> ListPatchnotes()
    {
        var db = await dataService.LoadAsync();
        var langId = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        // Without synced data the list is empty. Notes in other languages are dropped, with no
        // fallback to another language.
        return (db.Data?.Patchnotes ?? []).Where(p => p.LanguageId == langId).OrderByDescending(p => p.PublishDate).ToList();
    }
}
