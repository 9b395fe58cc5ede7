/*
 * A result carries either a value or errors. IsComplete is derived from Errors being empty and is
 * never stored.
 */
namespace Cytavan.Client.Data.Objects.Account;

/// <summary>Either a value (complete) or the errors that stopped the call.</summary>
public interface IServiceResultClient<T>
{
    T? Value { get; }
    IReadOnlyList<Exception> Errors { get; }
    bool IsComplete { get; }
}

public class ServiceResultClient<T> : IServiceResultClient<T>
{
    public ServiceResultClient(T value) => Value = value;

    /// <summary>
    /// An empty error sequence still counts as complete, with Value left at its default.
    /// </summary>
    public ServiceResultClient(IEnumerable<Exception> errors) => Errors = errors.ToList();

    public T? Value { get; }
    public IReadOnlyList<Exception> Errors { get; } = [];
    public bool IsComplete => Errors.Count == 0;
}
