using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Helpers;

namespace Cytavan.Client.Services;

/// <summary>
/// The local database: the data synced from the API plus what the client keeps for itself (installed games,
/// trusted device, hints seen...). The synced part is fetched when there is none yet, or on a load with
/// includeFiles once SyncInterval has passed since the last fetch; the local part is never overwritten.
/// </summary>
public class SyncDataService : SimpleStorageService<LocalDb>
{
    public static readonly TimeSpan SyncInterval = TimeSpan.FromMinutes(30);

    private readonly ILogger<SyncDataService>? _logger;
    private readonly SemaphoreSlim _syncLock = new(1, 1);

    /// <summary>Raised after new synced data was saved.</summary>
    public event EventHandler<LocalDb>? OnDataUpdated;

    public SyncDataService(string fileName, ILogger<SyncDataService>? logger = null) : base(fileName, logger)
    {
        _logger = logger;
    }

    public override async Task<LocalDb> LoadAsync(bool includeFiles = false)
    {
        var localDb = await base.LoadAsync(includeFiles);
        if (localDb.Data is not null && (!includeFiles || DateTime.UtcNow - localDb.LastModified < SyncInterval))
            return localDb;

        await _syncLock.WaitAsync();
        try
        {
            // Another caller may have synced while this one waited.
            localDb = await base.LoadAsync();
            if (localDb.Data is not null && DateTime.UtcNow - localDb.LastModified < SyncInterval)
                return localDb;

            var response = await new CytavanApiSyncClient(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient()).GetDataAsync(CytavanApiClientBase.MessagePackType);
            if (response.StatusCode != 200 || response.Result is null)
                return localDb;

            localDb.Data = response.Result;
            localDb.LastModified = DateTime.UtcNow;
            await SaveAsync(localDb);
        }
        catch (Exception e)
        {
            // Offline: the client goes on with the data it has.
            _logger?.LogWarning(e, "Synchronizing the local data failed.");
            return localDb;
        }
        finally
        {
            _syncLock.Release();
        }

        OnDataUpdated?.Invoke(this, localDb);
        return localDb;
    }
}
