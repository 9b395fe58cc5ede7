using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Forms;

namespace Cytavan.FrontendComponents.Services;

public record UploadFile(string FileName, string ContentType, byte[] Content);

public record UploadedFileDto(Guid FileId, string FileHash);

/// <summary>
/// An image picked in the rich text editor: held in memory (and shown from a data URL) until it is uploaded.
/// </summary>
public class UploadedImage
{
    public string FileName { get; init; } = string.Empty;
    public string ContentType { get; init; } = string.Empty;
    public byte[] Content { get; init; } = [];
    public string? ImageUrl { get; set; }
    public Guid? FileId { get; set; }
    public bool IsUploaded { get; set; }

    public UploadFile ToUploadFile() => new(FileName, ContentType, Content);
}

/// <summary>
/// Media storage for editor content: reads picked images and uploads files into a file group of the API.
/// </summary>
public class USEMSService(HttpClient httpClient)
{
    public const long MaxImageSize = 10 * 1024 * 1024;

    public async Task<UploadedImage> UploadImageAsync(IBrowserFile file)
    {
        using var stream = new MemoryStream();
        await file.OpenReadStream(MaxImageSize).CopyToAsync(stream);
        var content = stream.ToArray();
        return new UploadedImage
        {
            FileName = file.Name,
            ContentType = file.ContentType,
            Content = content,
            ImageUrl = $"data:{file.ContentType};base64,{Convert.ToBase64String(content)}"
        };
    }

    public async Task<UploadedFileDto> UploadFileAsync(UploadFile file, Guid fileGroupId, Guid? imageId = null)
    {
        using var form = new MultipartFormDataContent();
        var part = new ByteArrayContent(file.Content);
        part.Headers.ContentType = new(file.ContentType);
        form.Add(part, "file", file.FileName);
        var query = imageId is null ? string.Empty : $"?imageId={imageId}";
        var response = await httpClient.PostAsync($"Files/{fileGroupId}{query}", form);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<UploadedFileDto>())!;
    }
}
