/*
 * Renders a collapsible games-menu section: a clickable title row above a MudList that holds the
 * child content. The title row has a back button, the title as text or as a link, and an optional
 * arrow. A click flips a local visibility flag, which hides or shows the list and rotates the
 * arrow, and then notifies the parent through OnTabClicked with this Id and through OnClick.
 * Separately, the parent-supplied SelectedTabId marks the whole section as active or hidden.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components.GamesMenu;

public class CytavanGamesMenuTab : ComponentBase
{
    private const string HiddenClassName = "flyout-games-menu__hidden";
    private const string RotateArrowClassName = "arrow-cls__rotate";

    private const string BackIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.67 3.87L9.9 2.1 0 12l9.9 9.9 1.77-1.77L3.54 12z\"/>";
    private const string ArrowIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";
    private const string TitleStyle = "text-transform:capitalize;";

    /// <summary>
    /// This is the local open/closed state, and it starts closed. Until the first click, the list
    /// carries the hidden class and the arrow is not rotated.
    /// </summary>
    private bool _isMenuVisible = false;
    private string ActiveClassName = "flyout-games-menu__active";

    /// <summary>
    /// These two properties are derived from the flag on each render. A null value concatenates as
    /// empty, so when the section is open the list's class is just a space followed by ListClass.
    /// </summary>
    private string? _menuHiddenClass => _isMenuVisible ? null : HiddenClassName;
    private string? _arrowRotateClas => _isMenuVisible ? RotateArrowClassName : null;

    [Parameter]
    public int Id { get; set; }

    [Parameter]
    public int? SelectedTabId { get; set; }

    [Parameter]
    public string Title { get; init; } = null!;
    
    [Parameter]
    public string TitleHref { get; init; } = string.Empty;
    
    [Parameter]
    public Typo TitleTypo { get; init; } = Typo.h6;

    [Parameter]
    public RenderFragment ChildContent { get; init; } = null!;

    [Parameter]
    public string Class { get; init; } = null!;

    [Parameter]
    public string ListClass { get; init; } = null!;

    [Parameter]
    public EventCallback OnClick { get; init; }

    [Parameter]
    public bool ShowArrow { get; init; }

    [Parameter]
    public EventCallback<int> OnTabClicked { get; init; }

    /// <summary>
    /// The row and the back button share this handler. It flips the flag, then awaits
    /// OnTabClicked(Id) and OnClick in that order. StateHasChanged then re-renders with the new
    /// hidden and rotate classes.
    /// </summary>
    private async Task ChangeChildContentVisibilityAsync()
    {
        _isMenuVisible = !_isMenuVisible;

        await OnTabClicked.InvokeAsync(Id);
        await OnClick.InvokeAsync();

        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no selection, every tab renders without a state class. With a selection, only the
        // tab whose Id matches gets the active class and all others get the hidden class. For
        // example, SelectedTabId 2 makes tab 2 active and hides tabs 1 and 3.
        var tabStateClass = SelectedTabId.HasValue
            ? (SelectedTabId == Id ? ActiveClassName : HiddenClassName)
            : string.Empty;

        builder.OpenElement(0, "div");
        // A null Class concatenates as empty, so the attribute keeps the base class and the state
        // class.
        builder.AddAttribute(1, "class", "flyout-games-menu " + Class + " " + tabStateClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex flex-row align-center flyout-games-menu__title-content");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeChildContentVisibilityAsync));

        builder.OpenComponent<MudIconButton>(5);
        builder.AddComponentParameter(6, "Class", "back-button");
        builder.AddComponentParameter(7, "Icon", BackIcon);
        builder.AddComponentParameter(8, "Size", Size.Small);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeChildContentVisibilityAsync));
        builder.CloseComponent();

        // An empty TitleHref renders the title as plain text, with an arrow when ShowArrow is set.
        // Any other value wraps the title in a link and never shows the arrow.
        if (TitleHref == string.Empty)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "game-subheading");

            builder.OpenComponent<CytavanPlainText>(12);
            builder.AddComponentParameter(13, "Typo", TitleTypo);
            builder.AddComponentParameter(14, "Style", TitleStyle);
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(title => title.AddContent(16, Title)));
            builder.CloseComponent();

            if (ShowArrow)
            {
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", "arrow-cls " + _arrowRotateClas);

                builder.OpenComponent<MudIcon>(19);
                builder.AddComponentParameter(20, "Icon", ArrowIcon);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }
        else
        {
            // This branch uses its own sequence numbers, 21 to 30. That lets the renderer diff it
            // separately from the plain-text branch when TitleHref changes.
            builder.OpenElement(21, "a");
            builder.AddAttribute(22, "class", "flyout-games-menu-link");
            builder.AddAttribute(23, "href", TitleHref);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "Class", "game-subheading");

            builder.OpenComponent<CytavanPlainText>(26);
            builder.AddComponentParameter(27, "Typo", TitleTypo);
            builder.AddComponentParameter(28, "Style", TitleStyle);
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(title => title.AddContent(30, Title)));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        // The list stays in the render tree while closed, and only its class changes. This means
        // the child content is built whether or not the section is open.
        builder.OpenComponent<MudList<object>>(31);
        builder.AddComponentParameter(32, "Class", _menuHiddenClass + " " + ListClass);
        builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(list => list.AddContent(34, ChildContent)));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
