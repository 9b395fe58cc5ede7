using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Maui.Controls;

namespace Cytavan.Client.Data.Components;

/// <summary>
/// Adds support for setting the page title in Maui BlazorWebView applications.
/// </summary>
public sealed class MauiPageTitle : ComponentBase
{
	/// <summary>
	/// Set the title that is visible at the top of the window in Maui.
	/// </summary>
	[Parameter]
	public string? WindowTitle { get; set; }

	/// <summary>
	/// Which window index to update the title in. By default, it's the first window.
	/// </summary>
	[Parameter]
	public int WindowIndex { get; set; }

	/// <inheritdoc/>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// This writes no markup. The title is set again on every render, and nothing happens when
		// there is no app or no window at that index.
		if (Application.Current is not null && Application.Current.Windows.Count > WindowIndex)
		{
			Application.Current.Windows[WindowIndex].Title = WindowTitle;
		}
	}
}
