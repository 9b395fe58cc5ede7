/*
 * Authorized, routed Blazor page for application settings that builds its markup by hand. It
 * renders a sidebar of tab headers, a save button, an error summary and every tab body at once,
 * hiding inactive bodies with a CSS class. The active tab comes from the TargetTab query value,
 * and clicking a header navigates to the same route with a new query. Editable tabs are captured
 * into SettingsStateManager, whose modified flag enables the save button. That flag also drives a
 * location-changing handler, registered after the first render, which intercepts navigation away
 * and asks to save or discard. A successful save opens an info overlay whose closing reloads a
 * stored URL with a full page load.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Components.MyAccount.Application;
using Cytavan.Client.Data.Components.Settings.Application;
using Cytavan.Client.Data.Components.Settings.Profile;
using Cytavan.Client.Data.Constants;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.SettingsPages;

[Authorize]
[Route("/settings/application")]
public class ApplicationSettings : ComponentBase, IDisposable
{
    #region Fields and parameters

    /// <summary>
    /// Added as a valueless attribute to each element this page renders so the scoped style rules
    /// can match them.
    /// </summary>
    private const string CssScope       = "b-d3ukh6c3ar";
    private const string HiddenClass    = "cytavan-hidden";
    private const string ActiveTabClass = "active-setting-tab";
    /// <summary>
    /// Also serves as the default tab: IsTabActive treats a null TargetTab as this tab.
    /// </summary>
    private const string LanguageTabName = "language-tab";

    /// <summary>
    /// Null when the query has no TargetTab, which selects the language tab.
    /// </summary>
    [SupplyParameterFromQuery(Name = "TargetTab")]
    [Parameter]
    public string TargetTab { get; init; }

    /// <summary>
    /// Not used by this page itself, only passed on to SkinTab as its ErrorCodeString parameter.
    /// </summary>
    [SupplyParameterFromQuery(Name = "ErrorCodeString")]
    [Parameter]
    public string ErrorCodeStringFromQuery { get; set; }
    [SupplyParameterFromQuery(Name = "DefaultSelectedSkin")]
    [Parameter]
    public string DefaultSelectedSkin { get; set; }

    /// <summary>
    /// The same list instance is handed to LegalTab as its Errors parameter and rendered in the
    /// error summary on each render; this page never adds to it.
    /// </summary>
    private readonly List<string> _errors = new();
    /// <summary>
    /// Replaced on render by the real overlay instances through the reference captures in
    /// BuildRenderTree.
    /// </summary>
    private ConfirmSavingOverlay _confirmSavingOverlay = new();
    private InfoOverlay           _dataSavedOverlay    = new();
    /// <summary>
    /// Static, so it is shared by all instances of this page rather than held per component. It
    /// holds the URL that DataSaved reloads once the saved-data overlay closes.
    /// </summary>
    private static string _navigationUrlAfterSaving { get; set; }
    
    /// <summary>
    /// Receives the captured tab components; its IsContextModified flag enables the save button and
    /// arms the navigation guard.
    /// </summary>
    public ApplicationSettingsStateManager SettingsStateManager = new();
    
    [Inject] private NavigationManager _navigationManager { get; init; }
    /// <summary>
    /// Registration returned by the navigation manager, kept only so Dispose can remove the
    /// handler.
    /// </summary>
    private IDisposable _locationChangingHandler;
    /// <summary>
    /// Empty until the first render localizes it; SaveAsync may switch it before the overlay opens.
    /// </summary>
    private string _overlayMessage = string.Empty;

    [Inject]
    private IStringLocalizer<PersonalInfoTab> _localizer { get; init; }

    [Inject]
    public NavigationManager Navigation { get; init; }

    #endregion

    #region Lifecycle methods

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Current page URI becomes the default reload target for DataSaved.
        _navigationUrlAfterSaving = Navigation.Uri;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, so the handler is registered a single time per component instance.
        if (firstRender)
        {
            _overlayMessage = _localizer["personal_data_save_text"];
            _locationChangingHandler = _navigationManager.RegisterLocationChangingHandler(LocationChangingHandler);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    #endregion

    #region Navigation methods

    /// <summary>
    /// Blocks navigation only when the settings are modified and the target contains none of
    /// "/logout", "/login" or "/settings/application?". For example, a modified page navigating to
    /// "/home" is stopped and shows the confirm overlay, while a move to a
    /// "/settings/application?..." URL passes through unchanged.
    /// </summary>
    private async ValueTask LocationChangingHandler(LocationChangingContext context)
    {
        if (!context.TargetLocation.Contains("/logout") && !context.TargetLocation.Contains("/login") && !context.TargetLocation.Contains("/settings/application?") &&
            SettingsStateManager.IsContextModified)
        {
            context.PreventNavigation();

            if (SettingsStateManager.IsContextModified)
            {
                await NavigateAfterPermissionAsync(context.TargetLocation);
            }
            else
            {
                _navigationManager.NavigateTo(context.TargetLocation);
            }
        }
    }

    /// <summary>
    /// Points both overlay callbacks at the intercepted URL and then opens the overlay. Saving goes
    /// through SaveAsync with that URL. Discarding calls DiscardAllAsync and then navigates to the
    /// URL.
    /// </summary>
    private async Task NavigateAfterPermissionAsync(string url)
    {
        _confirmSavingOverlay.SetSaveChangesEvent(() =>
        {
            return SaveAsync(url);
        });
        _confirmSavingOverlay.SetDiscardChangesEvent(() =>
        {
            return ExecuteDiscardChangesBeforeNavigation(SettingsStateManager.DiscardAllAsync, url);
        });
        await _confirmSavingOverlay.OpenAsync();
    }

    /// <summary>
    /// Clicking the header of the tab already shown does nothing; otherwise the route is reloaded
    /// with the new tab in the query.
    /// </summary>
    private void MoveToAnotherTab(string targetTab)
    {
        if (targetTab == TargetTab)
        {
            return;
        }
        string url = ClientConstants.GetApplicationSettingsUrl(targetTab);
        _navigationManager.NavigateTo(url);
    }

    #endregion
    /// <summary>
    /// Executes a discard operation but with navigation that is going to confirm saving overlay 
    /// </summary>
    private Task ExecuteDiscardChangesBeforeNavigation(Action action, string url)
    {
        action.Invoke();
        _navigationManager.NavigateTo(url);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Wired to the info overlay's close event. A null stored URL falls back to the current URI,
    /// and forceLoad makes the browser load the page afresh.
    /// </summary>
    private void DataSaved()
    {
        Navigation.NavigateTo(_navigationUrlAfterSaving ?? Navigation.Uri, forceLoad: true);
    }
    
    #region Save methods
    
    /// <summary>
    /// The message is picked before saving: the legal-tab text when LegalTab is modified, otherwise
    /// the personal-data text. StateHasChanged pushes the new Message to the overlay before it can
    /// open. If SaveAllAsync returns false, no overlay opens and the stored URL stays as it was.
    /// </summary>
    private async Task SaveAsync(string url)
    {
        _overlayMessage = SettingsStateManager.LegalTab.IsContextModified
            ? _localizer["DEP_modal_overlay_success_text"]
            : _localizer["personal_data_save_text"];
        StateHasChanged();
        if (await SettingsStateManager.SaveAllAsync())
        {
            // Stored so that closing the overlay reloads this target, which is the intercepted
            // destination when the save came from the navigation guard.
            _navigationUrlAfterSaving = url;
            await _dataSavedOverlay.OpenAsync();
        }
    }
    #endregion

    #region Rendering

    /// <summary>
    /// With TargetTab null, only "language-tab" is active; with TargetTab "skin-tab", only
    /// "skin-tab" is.
    /// </summary>
    private bool IsTabActive(string tab)
    {
        return TargetTab == tab || (tab == LanguageTabName && TargetTab == null);
    }

    /// <summary>
    /// Sequence numbers are fixed literals. Each tab header and tab body opens its own region from
    /// a separate base (27, 37, … and 132, 139, …), so the helpers can number their contents from 0
    /// again.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "application-settings-wrapper");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "text-wrapper");
        builder.AddAttribute(5, CssScope);
        builder.OpenComponent<CytavanPlainText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h2);
        builder.AddComponentParameter(8, "Class", "application-settings-title");
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(title => title.AddContent(10, _localizer["client_mainmenu_tooltip_settings"].Value)));
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.inherit);
        builder.AddComponentParameter(14, "Class", "mt-2");
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(description => description.AddContent(16, _localizer["settings_application_description"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "application-settings-content-wrapper");
        builder.AddAttribute(20, CssScope);

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "application-sidebar");
        builder.AddAttribute(23, CssScope);

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "application-content-wrapper");
        builder.AddAttribute(26, CssScope);
        RenderTabHeader(builder, 27, LanguageTabName, "language-tab-icon", "myAccount_language_lbl");
        RenderTabHeader(builder, 37, "skin-tab", "skin-tab-icon", "client_faq_features_header_11");
        RenderTabHeader(builder, 47, "sounds-tab", "sounds-tab-icon", "application_page_settings_sounds_tab");
        RenderTabHeader(builder, 57, "synchronize-tab", "synchronize-tab-icon", "installed_games_sync_btn_title_text");
        RenderTabHeader(builder, 67, "advanced-tab", "advanced-tab-icon", "application_page_advanced_tab");
        RenderTabHeader(builder, 77, "patchNotes-tab", "patch-notes-tab-icon", "settings_app_patchnote_header_text");
        RenderTabHeader(builder, 87, "legal-tab", "legal-tab-icon", "settings_account_about_legal_txt");
        RenderTabHeader(builder, 97, "about-tab", "about-tab-icon", "header_about");
        builder.CloseElement();

        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "application-content-wrapper");
        builder.AddAttribute(109, CssScope);
        builder.OpenComponent<CytavanButton>(110);
        builder.AddComponentParameter(111, "Text", _localizer["general_save_btn"].Value);
        builder.AddComponentParameter(112, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(113, "Color", Color.Primary);
        builder.AddComponentParameter(114, "Variant", Variant.Filled);
        builder.AddComponentParameter(115, "Class", "save-btn-full-width");
        // Saves with a reload target of the current URI when no tab is in the query, otherwise the
        // settings URL for the current tab, so the reload returns to the same tab.
        builder.AddComponentParameter(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            return SaveAsync(TargetTab == null ? Navigation.Uri : ClientConstants.GetApplicationSettingsUrl(TargetTab));
        }));
        // Reads the flag at render time; tabs trigger a re-render through OnModifiedStateChanged
        // to keep the button in step.
        builder.AddComponentParameter(117, "Disabled", !SettingsStateManager.IsContextModified);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<CytavanPlainText>(119);
        builder.AddComponentParameter(120, "Class", "application-settings-wrapper__error-summary");
        builder.AddComponentParameter(121, "ChildContent", (RenderFragment)(summary =>
        {
            // Each error becomes its own bold, block-level line.
            foreach (string error in _errors)
            {
                summary.OpenComponent<CytavanPlainText>(122);
                summary.AddComponentParameter(123, "Class", "d-block");
                summary.AddComponentParameter(124, "ChildContent", (RenderFragment)(line =>
                {
                    line.OpenElement(125, "b");
                    line.AddAttribute(126, CssScope);
                    line.AddContent(127, error);
                    line.CloseElement();
                }));
                summary.CloseComponent();
            }
        }));
        builder.CloseComponent();
        // Closes the application-sidebar div opened above.
        builder.CloseElement();

        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "application-settings-content");
        builder.AddAttribute(131, CssScope);

        // Every tab body is rendered whichever tab is visible, so each editable tab's component
        // exists and is captured into the state manager.
        RenderTabContent(builder, 132, LanguageTabName, content =>
        {
            content.OpenComponent<LanguageTab>(0);
            // Re-renders this page whenever the tab reports a change in its modified state,
            // updating the save button.
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            content.AddComponentReferenceCapture(2, value => SettingsStateManager.LanguageTab = (LanguageTab)value);
            content.CloseComponent();
        });
        RenderTabContent(builder, 139, "skin-tab", content =>
        {
            content.OpenComponent<SkinTab>(0);
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            // Query values are forwarded so SkinTab receives them as its own parameters.
            content.AddComponentParameter(2, "ErrorCodeString", ErrorCodeStringFromQuery);
            content.AddComponentParameter(3, "DefaultSelectedSkin", DefaultSelectedSkin);
            content.AddComponentReferenceCapture(4, value => SettingsStateManager.SkinTab = (SkinTab)value);
            content.CloseComponent();
        });
        RenderTabContent(builder, 148, "sounds-tab", content =>
        {
            content.OpenComponent<SoundsTab>(0);
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            content.AddComponentReferenceCapture(2, value => SettingsStateManager.SoundsTab = (SoundsTab)value);
            content.CloseComponent();
        });
        RenderTabContent(builder, 155, "synchronize-tab", content =>
        {
            content.OpenComponent<SynchronizeTab>(0);
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            content.AddComponentReferenceCapture(2, value => SettingsStateManager.SynchronizeTab = (SynchronizeTab)value);
            content.CloseComponent();
        });
        RenderTabContent(builder, 162, "advanced-tab", content =>
        {
            content.OpenComponent<AdvancedTab>(0);
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            content.AddComponentReferenceCapture(2, value => SettingsStateManager.AdvancedTab = (AdvancedTab)value);
            content.CloseComponent();
        });
        // The patch-notes and about tabs get neither a callback nor a capture, so they are not
        // part of the state manager.
        RenderTabContent(builder, 169, "patchNotes-tab", content =>
        {
            content.OpenComponent<PatchnoteTab>(0);
            content.CloseComponent();
        });
        RenderTabContent(builder, 174, "legal-tab", content =>
        {
            content.OpenComponent<LegalTab>(0);
            content.AddComponentParameter(1, "OnModifiedStateChanged", EventCallback.Factory.Create(this, StateHasChanged));
            content.AddComponentParameter(2, "Errors", _errors);
            content.AddComponentReferenceCapture(3, value => SettingsStateManager.LegalTab = (LegalTab)value);
            content.CloseComponent();
        });
        RenderTabContent(builder, 182, "about-tab", content =>
        {
            content.OpenComponent<AboutTab>(0);
            content.CloseComponent();
        });

        // These three calls close the content area, the content wrapper and the outer wrapper, in
        // that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Overlays sit outside the page wrapper, and their captures overwrite the instances
        // created in the field initializers.
        builder.OpenComponent<ConfirmSavingOverlay>(187);
        builder.AddComponentReferenceCapture(188, value => _confirmSavingOverlay = (ConfirmSavingOverlay)value);
        builder.CloseComponent();

        builder.OpenComponent<InfoOverlay>(190);
        builder.AddComponentParameter(191, "Message", _overlayMessage);
        // Closing the info overlay runs DataSaved, which reloads the page.
        builder.AddComponentParameter(192, "OnOverlayClose", EventCallback.Factory.Create(this, DataSaved));
        builder.AddComponentReferenceCapture(193, value => _dataSavedOverlay = (InfoOverlay)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the header in a region so its inner sequence numbers 0 to 10 do not clash with those
    /// of the other headers.
    /// </summary>
    private void RenderTabHeader(RenderTreeBuilder builder, int sequence, string tab, string iconClass, string textKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        // An inactive tab yields "application-settings-title " with a trailing space, since the
        // null part concatenates as empty.
        builder.AddAttribute(1, "class", "application-settings-title " + (IsTabActive(tab) ? ActiveTabClass : null));
        // The lambda captures this header's tab name, so each header navigates to its own tab.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveToAnotherTab(tab)));
        builder.AddAttribute(3, CssScope);
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "application-settings-title-icon " + iconClass);
        builder.AddAttribute(6, CssScope);
        builder.CloseElement();
        builder.OpenComponent<CytavanPlainText>(7);
        builder.AddComponentParameter(8, "Typo", Typo.inherit);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, _localizer[textKey].Value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Hides inactive tab bodies with a class instead of leaving them out, keeping the child
    /// component in the render tree while another tab is shown.
    /// </summary>
    private void RenderTabContent(RenderTreeBuilder builder, int sequence, string tab, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", IsTabActive(tab) ? string.Empty : HiddenClass);
        builder.AddAttribute(2, CssScope);
        builder.AddContent(3, content);
        builder.CloseElement();
        builder.CloseRegion();
    }

    #endregion
    
    public void Dispose()
    {
        // Removing the registration stops the handler from intercepting navigation once the page
        // is gone; the null check covers disposal before the first render.
        _locationChangingHandler?.Dispose();
        GC.SuppressFinalize(this);
    }
}
