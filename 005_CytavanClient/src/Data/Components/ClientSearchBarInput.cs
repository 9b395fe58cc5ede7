/*
 * Turns a MudBlazor text field into a search bar: every parameter pass forces an outlined, dense,
 * start-adorned look. Rendering wraps the field in a div, followed by a separate icon div that
 * passes its clicks to OnSearchClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.Client.Data.Components;

public class ClientSearchBarInput<T> : MudTextField<T>
{
	[Parameter]
	public EventCallback<MouseEventArgs> OnSearchClick { get; set; }

	protected override void OnParametersSet()
	{
		base.OnParametersSet();

		// These are set after the base call, so they override whatever the parent passes for them
		// on every parameter update.
		Variant = Variant.Outlined;
		Immediate = true;
		Margin = Margin.Dense;
		Adornment = Adornment.Start;
		IconSize = Size.Large;
		AdornmentIcon = "client";
	}

	private async Task AdornmentLinkClicked()
	{
		await OnAdornmentClick.InvokeAsync();
	}

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", $"client-search-bar-input {Class}");
		__builder.AddAttribute(2, "b-ru4d2oyhwz");
		// The base field renders inside the wrapper, before the icon div, so the icon follows the
		// input.
		base.BuildRenderTree(__builder);
		__builder.OpenElement(3, "div");
		__builder.AddAttribute(4, "class", "client-search-icon");
		__builder.AddAttribute(5, "onclick", OnSearchClick);
		__builder.AddAttribute(6, "b-ru4d2oyhwz");
		__builder.CloseElement();
		__builder.CloseElement();
	}
}
