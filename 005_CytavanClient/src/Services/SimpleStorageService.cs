using MessagePack;
using Microsoft.Extensions.Logging;
using Cytavan.Client.Data;

namespace Cytavan.Client.Services;

/// <summary>
/// Keeps one value as a MessagePack file under GlobalConfigs.DataFolder and caches it after the first load.
/// A missing or unreadable file gives a new T.
/// </summary>
public class SimpleStorageService<T> where T : class, new()
{
    protected readonly string _filePath;
    private readonly ILogger? _logger;
    private readonly SemaphoreSlim _fileLock = new(1, 1);

    protected T? CurrentValue { get; set; }

    public SimpleStorageService(string fileName, ILogger? logger = null)
    {
        _filePath = Path.Combine(GlobalConfigs.DataFolder, fileName);
        _logger = logger;
    }

    /// <summary>includeFiles reads the file again even when a value is cached.</summary>
    public virtual async Task<T> LoadAsync(bool includeFiles = false)
    {
        await _fileLock.WaitAsync();
        try
        {
            if (CurrentValue is not null && !includeFiles)
                return CurrentValue;

            if (File.Exists(_filePath))
            {
                try
                {
                    CurrentValue = MessagePackSerializer.Deserialize<T>(await File.ReadAllBytesAsync(_filePath));
                }
                catch (Exception e)
                {
                    _logger?.LogWarning(e, "Could not read {FilePath}.", _filePath);
                }
            }

            return CurrentValue ??= new T();
        }
        finally
        {
            _fileLock.Release();
        }
    }

    public virtual async Task SaveAsync(T value)
    {
        await _fileLock.WaitAsync();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            await File.WriteAllBytesAsync(_filePath, MessagePackSerializer.Serialize(value));
            CurrentValue = value;
        }
        finally
        {
            _fileLock.Release();
        }
    }
}
