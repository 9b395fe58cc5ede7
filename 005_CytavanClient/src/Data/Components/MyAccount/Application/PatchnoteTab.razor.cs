/*
 * Renders the account area's patch note tab by building its render tree by hand. On initialization
 * it awaits the base setup, then loads the patch note list from the injected service. Each note is
 * drawn as a bold localized version header, a short-date line and its content as raw markup, with
 * dividers between notes. Until the list arrives it is null, and only the two empty wrapper divs
 * render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models;

namespace Cytavan.Client.Data.Components.MyAccount.Application;

public class PatchnoteTab : Base.MyAccountTabComponent
{
    /// <summary>
    /// Added as a bare, valueless attribute to each element this component writes, so its scoped
    /// CSS selectors match them.
    /// </summary>
    private const string CssScope = "b-w3l4cs6ycu";

    private List<ClientPatchnoteSyncDto> _patchnotes;
    
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private Cytavan.Client.Services.Interfaces.IPatchnoteService _patchnoteService { get; init; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The framework can render before this await finishes, so BuildRenderTree has to handle a
        // null list.
        _patchnotes = await _patchnoteService.ListPatchnotes();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "patchnotes-container");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "patchnotes-container-sroll");
        builder.AddAttribute(5, CssScope);

        if (_patchnotes != null)
        {
            // Each iteration reuses the same constant sequence numbers, and the diff matches each
            // note's frames by their position in the list.
            for (var index = 0; index < _patchnotes.Count; index++)
            {
                // Only entries after the first get a divider, so three notes get two dividers, at
                // index 1 and index 2.
                if (index > 0)
                {
                    builder.OpenComponent<MudDivider>(6);
                    builder.AddComponentParameter(7, "Class", "my-6 color-grey");
                    builder.CloseComponent();
                }

                var patchnote = _patchnotes[index];

                builder.OpenComponent<CytavanPlainText>(8);
                builder.AddComponentParameter(9, "Typo", Typo.body2);
                builder.AddComponentParameter(10, "Class", "txt-header");
                // The lambda captures patchnote, which is declared inside the loop, so each header
                // shows its own note's version.
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenElement(12, "b");
                    header.AddAttribute(13, CssScope);
                    header.AddContent(14, (string)_localizer["latest_patchnotes_version_text"]);
                    header.AddContent(15, " ");
                    header.AddContent(16, patchnote.Version);
                    header.CloseElement();
                }));
                builder.CloseComponent();

                builder.AddMarkupContent(17, "\n<br " + CssScope + ">\n");

                builder.OpenComponent<CytavanPlainText>(18);
                builder.AddComponentParameter(19, "Typo", Typo.body2);
                builder.AddComponentParameter(20, "Class", "text-time");
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(date =>
                {
                    date.OpenElement(22, "b");
                    date.AddAttribute(23, CssScope);
                    date.AddContent(24, patchnote.PublishDate.ToShortDateString());
                    date.CloseElement();
                }));
                builder.CloseComponent();

                builder.AddMarkupContent(25, "\n");

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "patchnotes-content");
                builder.AddAttribute(28, CssScope);
                // MarkupString inserts Content as HTML without encoding it, and a null Content
                // renders as nothing.
                builder.AddContent(29, new MarkupString(patchnote.Content ?? ""));
                builder.CloseElement();
            }
        }

        // Closes the scroll div first, then the outer container, in the reverse of the order they
        // were opened.
        builder.CloseElement();
        builder.CloseElement();
    }
}
