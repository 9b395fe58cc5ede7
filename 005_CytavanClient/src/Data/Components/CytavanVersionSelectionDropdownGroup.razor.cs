/*
 * Renders one collapsible group of the version list. It is a MudExpansionPanel whose title shows
 * an icon and Title, with a badge dot when IsSelected, and whose body is a single-choice chip set
 * wrapping the caller's ChildContent. The panel starts open according to IsExpanded. After that,
 * the panel reports each open or close through IsExpandedChanged into ExpandList, and the next
 * render uses that flag to add or drop the versionListHidden class on the chip set. Enter on the
 * panel calls ToggleExpansion on the instance captured by the component reference at the end of
 * BuildRenderTree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components;

/// <summary>
/// An expandable group inside the version selection dropdown that lists selectable versions.
/// </summary>
public class CytavanVersionSelectionDropdownGroup<T> : ComponentBase
{
    /// <summary>
    /// Written onto each plain element of this component; the other dropdown components use their
    /// own values.
    /// </summary>
    private const string ScopeAttribute = "b-fyjhly9h7c";

    [Parameter] public string Title { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string IconUri { get; set; }
    [Parameter] public bool IsSelected { get; set; }
    [Parameter] public bool IsExpanded { get; set; }
    
    /// <summary>
    /// Assigned by the reference capture during rendering. ExpandOnPressed relies on it, which
    /// holds because a key event can only reach a panel that has already been rendered.
    /// </summary>
    private MudExpansionPanel _version_ex;
    
    /// <summary>
    /// Mirrors the expansion state the panel reports. It starts from IsExpanded and then changes only
    /// through ExpandList, so the chips keep the versionListHidden class while the panel is closed.
    /// </summary>
    private bool _isExpandedList;

    /// <summary>
    /// Toggles the expansion state of the panel when pressing enter while the expansion panel is focused.
    /// </summary>
    private void ExpandOnPressed(KeyboardEventArgs e)
    {
        // Only the main and keypad Enter keys toggle the panel; other keys are ignored here.
        if (e.Code is "Enter" or "NumpadEnter")
        {
            _version_ex.ToggleExpansion();
        }
    }

    private void ExpandList(bool state)
    {
        // Called through an EventCallback bound to this component, so setting the field is
        // followed by a re-render that updates the chip set class.
        _isExpandedList = state;
    }

    protected override void OnInitialized()
    {
        // OnInitialized runs once per instance, so a later change of IsExpanded from the parent
        // does not reset this flag.
        _isExpandedList = IsExpanded;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, ScopeAttribute);
        builder.OpenComponent<MudExpansionPanel>(2);
        builder.AddAttribute(3, "MaxHeight", (int?)150);
        builder.AddAttribute(4, "Class", "version-expansion-panel");
        builder.AddAttribute(5, "IsInitiallyExpanded", IsExpanded);
        builder.AddAttribute(6, "Icon", "expansion-panel-expand-icon");
        builder.AddAttribute(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, ExpandOnPressed));
        builder.AddAttribute(8, "tabindex", "0");
        builder.AddAttribute(9, "IsExpandedChanged", EventCallback.Factory.Create<bool>(this, ExpandList));
        builder.AddAttribute(10, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenElement(11, "div");
            title.AddAttribute(12, "class", "d-flex flex-row align-center px-2 py-2");
            title.AddAttribute(13, ScopeAttribute);
            title.OpenComponent<MudImage>(14);
            title.AddAttribute(15, "Src", IconUri);
            title.AddAttribute(16, "Height", (int?)20);
            title.CloseComponent();

            // Selected groups wrap the title text in a dot badge at its right edge. The extra pr-3
            // leaves room for that dot, which the plain branch does not need.
            if (IsSelected)
            {
                title.OpenComponent<MudBadge>(17);
                title.AddAttribute(18, "Origin", Origin.CenterRight);
                title.AddAttribute(19, "Dot", true);
                title.AddAttribute(20, "ChildContent", (RenderFragment)(badge =>
                {
                    badge.OpenComponent<CytavanPlainText>(21);
                    badge.AddAttribute(22, "Class", "ml-2 pr-3");
                    badge.AddAttribute(23, "Style", "line-height: 1;");
                    badge.AddAttribute(24, "Typo", Typo.inherit);
                    badge.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, Title)));
                    badge.CloseComponent();
                }));
                title.CloseComponent();
            }
            else
            {
                title.OpenComponent<CytavanPlainText>(27);
                title.AddAttribute(28, "Class", "ml-2");
                title.AddAttribute(29, "Style", "line-height: 1;");
                title.AddAttribute(30, "Typo", Typo.inherit);
                title.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, Title)));
                title.CloseComponent();
            }

            title.CloseElement();
        }));
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudChipSet>(34);
            // With multi-selection off and Mandatory on, the set holds a single selected chip
            // among the items passed in.
            content.AddAttribute(35, "MultiSelection", false);
            content.AddAttribute(36, "Mandatory", true);
            content.AddAttribute(37, "Filter", false);
            // Example: with IsExpanded false the class starts as versionListHidden. Opening the
            // panel runs ExpandList(true), so the next render passes an empty class, and closing
            // it passes versionListHidden again.
            content.AddAttribute(38, "Class", _isExpandedList ? "" : "versionListHidden");
            content.AddAttribute(39, "ChildContent", (RenderFragment)(chips => chips.AddContent(40, ChildContent)));
            content.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(41, panel => _version_ex = (MudExpansionPanel)panel);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
