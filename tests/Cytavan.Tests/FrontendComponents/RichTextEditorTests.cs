/*
 * Adds the toast, Quill and USEMSService services before each editor is rendered, then checks how
 * the editor raises its HTML and flags attachments that break its count or size limit.
 */
using Blazored.Toast;
using Bunit;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Services;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Cytavan.Tests.FrontendComponents;

public class RichTextEditorTests : ComponentTestContext
{
    public RichTextEditorTests()
    {
        Services.AddBlazoredToast();
        Services.AddScoped<QuillService>();
        // Each test context gets a new HttpClient for USEMSService.
        Services.AddScoped(_ => new USEMSService(new HttpClient()));
    }

    [Fact]
    public async Task Editor_raises_its_html_as_value_whatever_the_content_type()
    {
        string? value = null;
        var cut = Render<CytavanRichTextEditor>(p => p.Add(c => c.ValueChanged, v => value = v));

        await cut.InvokeAsync(() => cut.Instance.CallbackOnHtmlContentTextChange("<p>gg</p>"));

        Assert.Equal("<p>gg</p>", value);
        // The callback only raises ValueChanged; HtmlContent stays unset.
        Assert.Null(cut.Instance.HtmlContent);
    }

    [Fact]
    public void Attachments_past_the_count_or_size_limit_mark_an_error()
    {
        IReadOnlyList<IBrowserFile>? files = null;
        var cut = Render<CytavanRichTextEditor>(p => p
            .Add(c => c.MaximumFileCount, 1)
            .Add(c => c.MaxFileSize, 10)
            .Add(c => c.FilesChanged, f => files = f));
        var input = cut.FindComponents<InputFile>()[^1]; // the toolbar's image picker comes first

        // The 3-byte "log" fits both the one-file limit and the 10-byte limit.
        input.UploadFiles(InputFileContent.CreateFromText("log", "a.log"));
        Assert.False(cut.Instance.HasError);

        // "a long log file" is 15 bytes, over the 10-byte limit.
        input.UploadFiles(InputFileContent.CreateFromText("a long log file", "b.log"));
        Assert.True(cut.Instance.HasError);

        // Two small files exceed the one-file limit; the error is set, yet FilesChanged still
        // receives both files.
        input.UploadFiles(InputFileContent.CreateFromText("a", "a.log"), InputFileContent.CreateFromText("b", "b.log"));
        Assert.True(cut.Instance.HasError);
        Assert.Equal(2, files!.Count);
    }
}
