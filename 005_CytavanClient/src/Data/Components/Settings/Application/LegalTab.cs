/*
 * Renders the localized legal text inside a plain-text component as a settings tab with nothing to
 * edit. IsContextModified is fixed at false, saving only clears the error list and reports
 * success, and discarding only clears it too.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Data.Components.Settings.Application;

/// <summary>Legal tab of the application settings: shows the legal notes; it holds no setting of its own, so it never has edits to save.</summary>
public class LegalTab : SettingsEditTabComponent
{
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;

    [Parameter] public EventCallback OnModifiedStateChanged { get; set; }

    [Parameter] public List<string> Errors { get; set; } = new();

    public override bool IsContextModified => false;

    public override Task<bool> SaveChangesAsync()
    {
        Errors.Clear();
        return Task.FromResult(true);
    }

    public override void DiscardChanges() => Errors.Clear();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.inherit);
        // The key is looked up again on every render. AddContent writes its Value as text, so
        // markup inside the localized string is shown as characters, not as HTML.
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, _localizer["settings_account_about_legal_txt"].Value)));
        builder.CloseComponent();
    }
}
