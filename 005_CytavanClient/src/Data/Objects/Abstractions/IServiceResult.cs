namespace Cytavan.Client.Data.Objects.Abstractions;

public interface IServiceResult<T> where T : class
{
    public T? Value { get; init; }

    /// <summary>
    /// Set in case of an service error.
    /// <para>
    /// By default the result is a success and the <see cref="Value"/> is specified.
    /// </para>
    /// </summary>
    public string? ErrorCode { get; init; }

    /// <summary>
    /// Get-only, unlike Value and ErrorCode, so no object initializer can set it.
    /// </summary>
    public bool IsComplete { get; }
}
