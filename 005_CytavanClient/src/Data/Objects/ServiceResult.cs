/*
 * A result is complete when no error code is set. A null value alone still counts as complete.
 */
using Cytavan.Client.Data.Objects.Abstractions;

namespace Cytavan.Client.Data.Objects;

public class ServiceResult<T> : IServiceResult<T> where T : class
{
    public ServiceResult(T? value) => Value = value;

    public ServiceResult(string errorCode) => ErrorCode = errorCode;

    public T? Value { get; init; }
    public string? ErrorCode { get; init; }
    public bool IsComplete => ErrorCode is null;
}
