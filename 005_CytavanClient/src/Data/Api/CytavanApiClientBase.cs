/*
 * Provides the shared HTTP transport for the API clients and the result and error types they
 * expose. Each call builds a request from the normalized base URL and a route, sends any body as
 * JSON, adds a bearer token when the provider has one, and reads the whole response into bytes. A
 * 2xx response is handed back with its merged headers; the typed path decodes the body as
 * MessagePack or JSON depending on the response media type. Any other status becomes an
 * ApiException, typed as a string list or ProblemDetails when the JSON error body parses as one.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using MessagePack;
using Cytavan.Client.Services.Authentication;

namespace Cytavan.Client.Data;

/// <summary>
/// Carries the status and merged response and content headers for calls whose body is not read.
/// </summary>
public class SwaggerResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers)
{
    public int StatusCode { get; } = statusCode;
    public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; } = headers;
}

public class SwaggerResponse<TResult>(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, TResult result)
    : SwaggerResponse(statusCode, headers)
{
    public TResult Result { get; } = result;
}

/// <summary>
/// The message embeds the status and the full body text, so Message alone shows both, e.g. "Status:
/// 404" followed by the body on the next lines.
/// </summary>
public class ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers)
    : Exception($"{message}\n\nStatus: {statusCode}\nResponse: \n{response}")
{
    public int StatusCode { get; } = statusCode;
    public string Response { get; } = response;
    public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; } = headers;
}

public class ApiException<TResult>(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, TResult result)
    : ApiException(message, statusCode, response, headers)
{
    public TResult Result { get; } = result;
}

/// <summary>
/// Only Title and Detail are mapped; other problem fields in the JSON are ignored by the
/// deserializer.
/// </summary>
public class ProblemDetails
{
    public string? Title { get; set; }
    public string? Detail { get; set; }
}

/// <summary>
/// Shared transport of the API clients: JSON (web defaults) or MessagePack bodies, the bearer token from the
/// provider's "token" claim, and an ApiException for every status outside 2xx.
/// </summary>
public abstract class CytavanApiClientBase(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider)
{
    internal const string MessagePackType = "application/x-msgpack";
    /// <summary>
    /// Web defaults mean camelCase names and case-insensitive property matching, for both request
    /// bodies and responses.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    /// <summary>
    /// Any trailing slashes are trimmed and exactly one added, so routes without a leading slash
    /// always join with a single separator.
    /// </summary>
    private readonly string _baseUrl = baseUrl.TrimEnd('/') + "/";

    /// <summary>
    /// The id is escaped first, so a value such as "a b" becomes "a%20b" and cannot add extra path
    /// segments.
    /// </summary>
    protected static string Route(string route, object id) => route.Replace("{id}", Uri.EscapeDataString(id.ToString()!));

    /// <summary>
    /// Null values are skipped; booleans are written as "true"/"false" because bool.ToString gives
    /// "True"/"False". If every value is null the path ends in a bare "?".
    /// </summary>
    protected static string Query(string path, params (string Name, object? Value)[] values) =>
        path + "?" + string.Join("&", values.Where(v => v.Value != null)
            .Select(v => $"{v.Name}={Uri.EscapeDataString(v.Value is bool b ? (b ? "true" : "false") : v.Value!.ToString()!)}"));

    protected async Task<SwaggerResponse> SendAsync(HttpMethod method, string path, object? body = null, CancellationToken cancellationToken = default)
    {
        var (status, headers, _, _) = await SendCoreAsync(method, path, body, null, cancellationToken);
        return new SwaggerResponse(status, headers);
    }

    protected async Task<SwaggerResponse<T>> SendAsync<T>(HttpMethod method, string path, object? body = null, string? accept = null, CancellationToken cancellationToken = default)
    {
        var (status, headers, content, mediaType) = await SendCoreAsync(method, path, body, accept, cancellationToken);
        // A 204 or empty body yields default(T): null for classes, 0 for long, false for bool.
        if (status == 204 || content.Length == 0)
            return new SwaggerResponse<T>(status, headers, default!);
        try
        {
            // MessagePack is chosen only when the response media type is exactly
            // application/x-msgpack; the accept argument just asks for it.
            var result = mediaType == MessagePackType
                ? MessagePackSerializer.Deserialize<T>(content, cancellationToken: cancellationToken)
                : JsonSerializer.Deserialize<T>(content, JsonOptions);
            return new SwaggerResponse<T>(status, headers, result!);
        }
        catch (Exception e) when (e is JsonException or MessagePackSerializationException)
        {
            // The undecodable body is kept as UTF-8 text in the exception so the caller can
            // inspect what arrived.
            throw new ApiException("Could not deserialize the response body.", status, Encoding.UTF8.GetString(content), headers);
        }
    }

    private async Task<(int, IReadOnlyDictionary<string, IEnumerable<string>>, byte[], string?)> SendCoreAsync(
        HttpMethod method, string path, object? body, string? accept, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, _baseUrl + path);
        // With no accept given every request asks for JSON.
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept ?? "application/json"));
        if (body != null)
            request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
        if (authProvider != null)
        {
            // The state is read on every request, so a token acquired or cleared later is picked
            // up without rebuilding the client.
            var state = await authProvider.GetAuthenticationStateAsync();
            var token = state.User.FindFirst("token")?.Value;
            // A missing or empty "token" claim sends the request without Authorization.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        var headers = new Dictionary<string, IEnumerable<string>>(StringComparer.OrdinalIgnoreCase);
        // Keys are case-insensitive, and a content header with the same name as a response header
        // replaces it.
        foreach (var h in response.Headers.Concat(response.Content.Headers))
            headers[h.Key] = h.Value;
        var status = (int)response.StatusCode;
        // The whole body is read here, even for error statuses, so it can be decoded or put into
        // the exception.
        var content = await response.Content.ReadAsByteArrayAsync(cancellationToken);
        var mediaType = response.Content.Headers.ContentType?.MediaType;
        if (status is >= 200 and < 300)
            return (status, headers, content, mediaType);

        var text = Encoding.UTF8.GetString(content);
        var message = $"The HTTP status code of the response was not expected ({status}).";
        if (mediaType?.Contains("json") == true)
        {
            // An error list (e.g. ["AccountError.UsernameTaken"]) or a ProblemDetails object, as the endpoint declares.
            try
            {
                // The typed exceptions are thrown inside the try but are not JsonException, so
                // they escape the catch; only a parse failure falls through to the plain
                // ApiException below.
                if (text.TrimStart().StartsWith('['))
                    throw new ApiException<ICollection<string>>(message, status, text, headers, JsonSerializer.Deserialize<List<string>>(text, JsonOptions)!);
                throw new ApiException<ProblemDetails>(message, status, text, headers, JsonSerializer.Deserialize<ProblemDetails>(text, JsonOptions)!);
            }
            catch (JsonException) { }
        }
        throw new ApiException(message, status, text, headers);
    }
}
