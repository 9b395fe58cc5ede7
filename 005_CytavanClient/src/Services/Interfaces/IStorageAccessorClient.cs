/*
 * Declares keyed storage writes: store a value of any type, or remove a key.
 */
namespace Cytavan.Client.Services.Interfaces;

public interface IStorageAccessorClient
{
    Task SetValueAsync<T>(string key, T value);
    Task RemoveValueAsync(string key);
}
