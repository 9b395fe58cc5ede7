using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Cytavan.FrontendComponents.Components;

/// <summary>
/// This components writes it's content inside a span.
/// </summary>
public partial class CytavanPlainText
{
    /// <summary>
    /// The typography type (h1, h2, h3...)
    /// </summary>
    [Parameter]
    public Typo Typo { get; init; } = Typo.subtitle2;

    /// <summary>
    /// The content of the component
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; init; }

    /// <summary>
    /// The default css classes
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// The style of the text
    /// </summary>
    [Parameter]
    public string? Style { get; init; }

    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Make sure the class attribute includes the mud-typography class
        var typographyClass = $" mud-typography mud-typography-{Typo}";
        // A null class becomes empty so the typography classes can still be appended.
        Class ??= string.Empty;
        // The check stops the typography classes from being appended again on every parameter
        // update. For example, Typo.body2 adds " mud-typography mud-typography-body2" only once.
        Class += Class.Contains(typographyClass) ? string.Empty : typographyClass;
    }
}
