/*
 * Extends the MudBlazor text field with a label row above it, an optional hint icon beside the
 * label, and an optional link under the field that fires the field's adornment click.
 * OnParametersSet runs on every parameter update. It forces the outlined variant, switches on
 * password handling when CytavanInputType is Password, and moves any adornment text and icon out
 * of the base parameters into private fields. BuildRenderTree then draws the label row, delegates
 * the input itself to the base renderer, and adds either the text link or a password-visibility
 * toggle. Both the link and the toggle go through OnAdornmentClick, which password mode points at
 * ChangePasswordVisibility.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;

namespace Cytavan.FrontendComponents.Components;

public class CytavanInput<T> : MudTextField<T>
{
    /// <summary>
    /// Holds the password visibility state for this instance, and both the input type and the
    /// toggle icon are read back from it, so they stay in step after each toggle.
    /// </summary>
    private readonly PasswordDisplayHelper _displayHelper = new PasswordDisplayHelper();
    /// <summary>
    /// Icon drawn by this component's own link or toggle, not by the base field. The text-link
    /// branch passes it to MudIcon, while the password-toggle branch uses it as a CSS class on a
    /// div.
    /// </summary>
    private string _adornmentIcon;
    /// <summary>
    /// Caption of the link under the field. A non-null value here is what selects the text-link
    /// branch in BuildRenderTree.
    /// </summary>
    private string _adornmentText;
    
    [Parameter]
    public string InputLabel { get; init; }

    [Parameter]
    public string Hint { get; init; }
    
    [Parameter]
    public string HintIcon { get; init; }
    
    /// <summary>
    /// Only Password changes behaviour, and any other value or null leaves the base field's input
    /// type as the caller set it.
    /// </summary>
    [Parameter]
    public InputType? CytavanInputType { get; init; }
    
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        // Password mode marks the field required, sets it to update as the user types, takes the
        // input type from the helper and wires the adornment click to the visibility toggle.
        // Because this runs on every parameter update, the helper's state rather than a parent
        // value decides whether the password is shown.
        if (CytavanInputType == InputType.Password)
        {
            Immediate = true;
            Required = true;
            
            InputType = _displayHelper.PasswordInput;
            Adornment = Adornment.End;
            OnAdornmentClick = EventCallback.Factory.Create<MouseEventArgs>(this, ChangePasswordVisibility);
            _adornmentIcon = _displayHelper.PasswordInputIcon;
        }

        Variant = Variant.Outlined;
        
        // AdornmentText and AdornmentIcon are copied here and then nulled, so the base field
        // renders neither and the link below draws them instead. The second test lets a later
        // update clear the copies. If "Forgot?" is passed once and the next update passes nothing,
        // AdornmentText is null but _adornmentText is set, so both copies become null and the link
        // disappears. In password mode this overwrites the toggle icon with AdornmentIcon.
        if (AdornmentText != null || _adornmentText != null)
        {
            _adornmentText = AdornmentText;
            _adornmentIcon = AdornmentIcon;
            AdornmentText = null;
            AdornmentIcon = null;
        }
    }

    private async Task AdornmentLinkClicked()
    {
        await OnAdornmentClick.InvokeAsync();
    }

    /// <summary>
    /// Gives keyboard users the same action as a click: only Enter and NumpadEnter invoke
    /// OnAdornmentClick, and all other keys are ignored. The callback receives default event args,
    /// which ChangePasswordVisibility never reads.
    /// </summary>
    private async Task AdornmentLinkKeyPressed(KeyboardEventArgs e)
    {
        if (e.Code is "Enter" or "NumpadEnter")
        {
            await OnAdornmentClick.InvokeAsync();
        }
    }

    /// <summary>
    /// Toggles the helper, re-reads both the icon and the input type from it, and then requests a
    /// re-render so the new type and icon appear.
    /// </summary>
    private void ChangePasswordVisibility(MouseEventArgs e)
    {
        _displayHelper.ChangePasswordVisibility();
        _adornmentIcon = _displayHelper.PasswordInputIcon;
        InputType = _displayHelper.PasswordInput;
        StateHasChanged();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // The caller's Class goes on this outer wrapper, after the fixed classes; a null Class
        // only leaves a trailing space.
        __builder.AddAttribute(1, "class", "d-flex flex-column cytavan-input-wrapper " + (Class));
        __builder.AddAttribute(2, "style", "position: relative;");
        __builder.AddAttribute(3, "b-kzs1xv66qh");
        __builder.OpenComponent<MudPaper>(4);
        __builder.AddComponentParameter(5, "Elevation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(0));
        __builder.AddComponentParameter(6, "Class", "d-flex flex-row align-content-center input-container");
        __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<CytavanPlainText>(8);
            __builder2.AddComponentParameter(9, "Class", "input-label");
            __builder2.AddComponentParameter(10, "Typo", RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.inherit));
            __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.AddContent(12, InputLabel);
            }
            ));
            __builder2.CloseComponent();
            // The hint appears only when Hint is set. HintIcon is passed only when it is non-null,
            // so otherwise CytavanHint keeps its own default icon.
            if (Hint != null)
            {
                __builder2.OpenComponent<CytavanHint>(13);
                if (HintIcon != null)
                {
                    __builder2.AddComponentParameter(14, "Icon", RuntimeHelpers.TypeCheck<System.String>(HintIcon));
                }
                __builder2.AddComponentParameter(15, "Hint", RuntimeHelpers.TypeCheck<System.String>(Hint));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
        // The base text field renders inside the same wrapper div, between the label row and the
        // adornment link.
        base.BuildRenderTree(__builder);
        // The text link takes priority over the password toggle: a password field given
        // AdornmentText shows the link, and its click still toggles visibility. Adornment None
        // hides the link even when text is set.
        if (_adornmentText != null && Adornment != Adornment.None)
        {
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "d-flex flex-row justify-end");
            __builder.AddAttribute(18, "style", "width: 100%");
            __builder.AddAttribute(19, "b-kzs1xv66qh");
            __builder.OpenComponent<MudLink>(20);
            __builder.AddComponentParameter(21, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::MudBlazor.Typo.subtitle2));
            __builder.AddComponentParameter(22, "Class", "adornment-input-content");
            __builder.AddComponentParameter(23, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => {
            await this.AdornmentLinkClicked();}
            )));
            __builder.AddComponentParameter(24, "onkeydown", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<KeyboardEventArgs>(this, (args) => {
            return AdornmentLinkKeyPressed(args);}
            )));
            __builder.AddComponentParameter(25, "tabindex", "0");
            __builder.AddAttribute(26, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudStack>(27);
                __builder2.AddComponentParameter(28, "Row", true);
                __builder2.AddComponentParameter(29, "AlignItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.AlignItems?>(MudBlazor.AlignItems.Center));
                __builder2.AddComponentParameter(30, "Spacing", RuntimeHelpers.TypeCheck<System.Int32>(0));
                __builder2.AddAttribute(31, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudIcon>(32);
                    __builder3.AddComponentParameter(33, "Icon", RuntimeHelpers.TypeCheck<System.String>(_adornmentIcon));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(34, "\r\n                    ");
                    __builder3.OpenComponent<CytavanPlainText>(35);
                    __builder3.AddComponentParameter(36, "Class", "adornment-hidden-text-mobile");
                    __builder3.AddAttribute(37, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(38, _adornmentText);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else if (CytavanInputType == InputType.Password)
        {
            __builder.OpenElement(39, "div");
            __builder.AddAttribute(40, "class", "d-flex flex-row justify-end password-input-adorment-icon");
            // Stops keydown from the toggle from bubbling past this div, so an Enter used to
            // toggle visibility is not also seen by enclosing elements.
            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 41, "onkeydown", true);
            __builder.AddAttribute(42, "b-kzs1xv66qh");
            __builder.OpenComponent<MudLink>(43);
            __builder.AddComponentParameter(44, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => {
            await this.AdornmentLinkClicked();}
            )));
            __builder.AddComponentParameter(45, "onkeydown", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<KeyboardEventArgs>(this, (args) => {
            return AdornmentLinkKeyPressed(args);}
            )));
            __builder.AddComponentParameter(46, "tabindex", "0");
            __builder.AddAttribute(47, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(48, "div");
                // Here the icon is a CSS class on an empty div, so the helper's icon value must be
                // a class name rather than SVG markup.
                __builder2.AddAttribute(49, "class", _adornmentIcon);
                __builder2.AddAttribute(50, "b-kzs1xv66qh");
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            
        }
        __builder.CloseElement();
    }
}
