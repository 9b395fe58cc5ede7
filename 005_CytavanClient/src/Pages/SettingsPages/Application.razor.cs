/*
 * Renders the application settings page as four tabs (interface, patch notes, data execution
 * prevention, about) chosen by the "tab" query value, and guards unsaved edits before the user
 * leaves. The query value drives both the highlighted MudTabs panel and which tab component
 * RenderActiveTab builds. The interface and DEP tab instances are captured by reference so their
 * IsContextModified flags can be read. Tab clicks go through MoveToAnotherTab, and other
 * navigations go through a location-changing handler registered after the first render. Both paths
 * end in NavigateAfterPermissionAsync, which either navigates at once or opens the confirm-saving
 * overlay wired to that tab's save or discard action.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.MyAccount.Application;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.HttpComponents.Features;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.SettingsPages;

[Authorize]
[Route("/settings/application")]
public class Application : ComponentBase, IDisposable
{
    /// <summary>
    /// Registration returned by RegisterLocationChangingHandler; disposing it stops the
    /// interception.
    /// </summary>
    private System.IDisposable? _locationChangingHandler;

    /// <summary>
    /// These start as plain instances so the fields are non-null before the first render; the
    /// reference captures in BuildRenderTree and RenderActiveTab replace them with the rendered
    /// components.
    /// </summary>
    private ConfirmSavingOverlay _confirmSavingOverlay = new ConfirmSavingOverlay();
    private InterfaceTab _interfaceTab = new InterfaceTab();
    private DataExecutionPreventionTab _depTab = new DataExecutionPreventionTab();

    [Inject]
    private NavigationManager _navigationManager { get; init; } = default!;

    [Inject]
    private IStringLocalizer<Settings> _localizer { get; init; } = default!;

    /// <summary>
    /// Null, empty or any unrecognised value shows the interface tab, as both GetActiveTabIndex and
    /// RenderActiveTab fall through to it.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "tab")]
    public string? Tab { get; init; }

    /// <summary>
    /// Passed only to InterfaceTab, as its ErrorCodeString parameter.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "ErrorCodeString")]
    public string? ErrorCodeStringFromQuery { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Registered only on the first render, so later renders do not add more handlers.
            _locationChangingHandler = _navigationManager.RegisterLocationChangingHandler(LocationChangingHandler);
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Targets inside settings/application pass unchecked here, so switching tabs within the page
    /// relies on MoveToAnotherTab for its guard.
    /// </summary>
    private async ValueTask LocationChangingHandler(LocationChangingContext context)
    {
        // Check if the destination is not any of these pages: 
        // Login, Logout, or some tabs in this page
        if (!context.TargetLocation.Contains("/logout") &&
            !context.TargetLocation.Contains("/login") &&
            !context.TargetLocation.Contains("settings/application"))
        {
            if (_interfaceTab.IsContextModified || _depTab.IsContextModified)
            {
                // Navigation is cancelled first; the overlay's save or discard path later issues
                // it again to the same TargetLocation.
                context.PreventNavigation();
                
                // When both tabs report changes, only the interface tab is offered for saving.
                if (_interfaceTab.IsContextModified)
                    await NavigateAfterPermissionAsync(_interfaceTab, context.TargetLocation);
                else 
                    await NavigateAfterPermissionAsync(_depTab, context.TargetLocation);
            }
        }
    }
    
    /// <summary>
    /// Example: with Tab null, clicking "interface-tab" returns without navigating. From "dep-tab",
    /// clicking "about-tab" builds "/settings/application?tab=about-tab" and guards it with the DEP
    /// tab. The patch note and about tabs have no edits, so leaving them navigates directly.
    /// </summary>
    private async Task MoveToAnotherTab(string tab)
    {
        if (tab == Tab || (string.IsNullOrEmpty(Tab) && tab == "interface-tab"))
            return;
        
        var url = "/settings/application" + $"?tab={tab}";

        if (Tab == "interface-tab" || string.IsNullOrEmpty(Tab))
            await NavigateAfterPermissionAsync(_interfaceTab, url);
        else if (Tab == "dep-tab")
            await NavigateAfterPermissionAsync(_depTab, url);
        else
            _navigationManager.NavigateTo(url);
    }
    
    /// <summary>
    /// With no pending edits this navigates at once. Otherwise the target URL is stored on the tab
    /// as NavigationUrlAfterSaving, the overlay's save event is bound to the tab's
    /// SaveChangesAsync, and its discard event is bound to discard-then-navigate before the overlay
    /// opens.
    /// </summary>
    private async Task NavigateAfterPermissionAsync(MyAccountEditTabComponent component, string url)
    {
        if (!component.IsContextModified)
        {
            _navigationManager.NavigateTo(url);
            return;
        }
        
        component.NavigationUrlAfterSaving = url;
        _confirmSavingOverlay.SetSaveChangesEvent(component.SaveChangesAsync);
        _confirmSavingOverlay.SetDiscardChangesEvent(() => ExecuteDiscardChangesBeforeNavigation(component.DiscardChanges, url));
        await _confirmSavingOverlay.OpenAsync();
    }

    /// <summary>
    /// The tab's discard action runs before NavigateTo, so the edits are dropped before the page
    /// leaves.
    /// </summary>
    private Task ExecuteDiscardChangesBeforeNavigation(Action action, string url)
    {
        action();
        _navigationManager.NavigateTo(url);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Indices follow the order of the panels added in BuildRenderTree: interface 0, patch notes 1,
    /// DEP 2, about 3.
    /// </summary>
    private int GetActiveTabIndex()
    {
        if (Tab == "about-tab")
            return 3;

        if (Tab == "dep-tab")
            return 2;
        
        if (Tab == "patchnote-tab")
            return 1;

        return 0;
    }

    /// <summary>
    /// The tab panels carry only headers; the selected tab's body is rendered separately into the
    /// content paper through RenderActiveTab.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["myAccount_title_lbl"]} : {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "my-account-application-container pb-5");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h2);
        builder.AddComponentParameter(6, "Class", "my-account-application-container__page-title");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(0, (string)_localizer["myAccount_title_lbl"])));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(8);
        builder.AddComponentParameter(9, "Elevation", 0);
        builder.AddComponentParameter(10, "Class", "pa-2 my-account-application-container__account-box");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(0);
            paper.AddComponentParameter(1, "Spacing", 1);
            paper.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                // Two links: one to the profile settings page and one to this page, which gets the
                // extra first-child class.
                grid.AddContent(0, RenderAccountLink("/settings", _localizer["settings_profile_lbl"], null));
                grid.AddContent(1, RenderAccountLink("/settings/application", _localizer["settings_nav_application_lbl_text"],
                    "my-account-application-container__account-box__first-child"));
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTabs>(12);
        builder.AddComponentParameter(13, "Outlined", false);
        // Recomputed from the query on every render, so the highlighted panel always matches the
        // URL.
        builder.AddComponentParameter(14, "ActivePanelIndex", GetActiveTabIndex());
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.AddContent(0, RenderTabPanel("tab-header interface", _localizer["settings_app_interface_header_text"], "interface-tab"));
            tabs.AddContent(1, RenderTabPanel("tab-header patchnotes", _localizer["settings_app_patchnote_header_text"], "patchnote-tab"));
            tabs.AddContent(2, RenderTabPanel("tab-header dep", _localizer["settings_app_dep_header_text"], "dep-tab"));
            tabs.AddContent(3, RenderTabPanel("tab-header about", _localizer["settings_account_about_header_txt"], "about-tab"));
        }));
        builder.CloseComponent();

        builder.OpenElement(16, "div");
        builder.OpenComponent<MudPaper>(17);
        builder.AddComponentParameter(18, "Elevation", 0);
        builder.AddComponentParameter(19, "Class", "my-account-application-container__content-wrapper");
        builder.AddAttribute(20, "ChildContent", new RenderFragment(RenderActiveTab));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // The overlay sits outside the page container; its reference capture replaces the field so
        // OpenAsync acts on the rendered overlay.
        builder.OpenComponent<ConfirmSavingOverlay>(21);
        builder.AddComponentReferenceCapture(22, overlay => _confirmSavingOverlay = (ConfirmSavingOverlay)overlay);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each link fills half of the MudGrid row (xs 6 of 12), with the text in bold. The Class
    /// parameter is set only when textClass is non-null.
    /// </summary>
    private static RenderFragment RenderAccountLink(string href, string text, string? textClass) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenElement(0, "a");
            item.AddAttribute(1, "href", href);
            item.AddAttribute(2, "class", "my-account-application-container__account-box__links");
            item.OpenComponent<CytavanPlainText>(3);
            item.AddComponentParameter(4, "Typo", Typo.inherit);
            if (textClass != null)
                item.AddComponentParameter(5, "Class", textClass);
            item.AddAttribute(6, "ChildContent", (RenderFragment)(label =>
            {
                label.OpenElement(0, "b");
                label.AddContent(1, text);
                label.CloseElement();
            }));
            item.CloseComponent();
            item.CloseElement();
        }));
        builder.CloseComponent();
    };

    private RenderFragment RenderTabPanel(string cssClass, string text, string tab) => builder =>
    {
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "Text", text);
        // A click calls MoveToAnotherTab instead of switching panels locally, so every tab change
        // goes through the URL and the unsaved-changes guard.
        builder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveToAnotherTab(tab)));
        builder.CloseComponent();
    };

    private void RenderActiveTab(RenderTreeBuilder builder)
    {
        if (Tab == "about-tab")
        {
            builder.OpenComponent<AboutTab>(0);
            builder.CloseComponent();
            return;
        }

        if (Tab == "patchnote-tab")
        {
            builder.OpenComponent<PatchnoteTab>(1);
            builder.CloseComponent();
            return;
        }

        if (Tab == "dep-tab")
        {
            // Captured so the location-changing handler and MoveToAnotherTab can read this tab's
            // IsContextModified.
            builder.OpenComponent<DataExecutionPreventionTab>(2);
            builder.AddComponentReferenceCapture(3, tab => _depTab = (DataExecutionPreventionTab)tab);
            builder.CloseComponent();
            return;
        }

        // Default branch, used for "interface-tab", null or any other value.
        builder.OpenComponent<InterfaceTab>(4);
        builder.AddComponentParameter(5, "ErrorCodeString", ErrorCodeStringFromQuery);
        builder.AddComponentReferenceCapture(6, tab => _interfaceTab = (InterfaceTab)tab);
        builder.CloseComponent();
    }

    public void Dispose()
    {
        // The null check covers disposal before the first render, when no handler has been
        // registered yet.
        _locationChangingHandler?.Dispose();
        GC.SuppressFinalize(this);
    }
}
