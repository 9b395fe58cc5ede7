/*
 * Passes calls on to the global QuillFunctions in the page's JavaScript, each one with the
 * editor's element reference, and keeps no state of its own. CreateQuillAsync is the call that
 * builds an editor for an element, and the optional .NET reference it forwards lets the script
 * call back into the owning component.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Cytavan.FrontendComponents.Services;

public class QuillService(IJSRuntime jsRuntime)
{
    public async Task CreateQuillAsync(Microsoft.AspNetCore.Components.ElementReference element, string placeholder,
        bool isReadonly = false, string theme = "snow", bool parseLinks = false, object? dotNetRef = null)
    {
        await jsRuntime.InvokeVoidAsync(
            "QuillFunctions.createQuill",
            element, placeholder, isReadonly, theme, parseLinks, dotNetRef
        );
    }

    public ValueTask<string> GetContentAsync(Microsoft.AspNetCore.Components.ElementReference element)
    {
        return jsRuntime.InvokeAsync<string>(
            "QuillFunctions.getQuillContent",
            element
        );
    }

    public ValueTask<string> GetTextAsync(Microsoft.AspNetCore.Components.ElementReference element)
    {
        return jsRuntime.InvokeAsync<string>(
            "QuillFunctions.getQuillText",
            element
        );
    }

    public ValueTask<string> GetHtmlAsync(Microsoft.AspNetCore.Components.ElementReference element)
    {
        return jsRuntime.InvokeAsync<string>(
            "QuillFunctions.getQuillHTML",
            element
        );
    }

    /// <summary>
    /// Returns a string from the script, which the editor component stores as its Delta Content.
    /// </summary>
    public ValueTask<string> SetHtmlAsync(Microsoft.AspNetCore.Components.ElementReference element, string htmlString)
    {
        return jsRuntime.InvokeAsync<string>(
            "QuillFunctions.setQuillHTML",
            element, htmlString
        );
    }

    /// <summary>
    /// Loads Delta content; the editor component stores the returned string as its HtmlContent.
    /// </summary>
    public ValueTask<string> LoadContentAsync(Microsoft.AspNetCore.Components.ElementReference element, string content)
    {
        return jsRuntime.InvokeAsync<string>(
            "QuillFunctions.loadQuillContent",
            element, content
        );
    }
}
