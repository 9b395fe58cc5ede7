/*
 * Renders the authorized settings page: a title, a box of account links, a tab strip and the
 * content of one tab, chosen by the "tab" query value. Tab clicks become navigations to
 * "/settings?tab=…", so the URL is the only record of the selected tab. Before leaving an editable
 * tab (personal info, billing info or contact preferences) with unsaved changes, the page opens a
 * confirmation overlay that either saves or discards and then navigates. A location-changing
 * handler, registered after the first render and removed on dispose, applies the same check to
 * other navigations away from the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.MyAccount;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.SettingsPages;

[Route("/settings")]
[Authorize]
public class Settings : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as an attribute name on the page's own elements so the scoped stylesheet's selectors
    /// match them.
    /// </summary>
    private const string CssScope = "b-l78fxn5c3g";

    [Inject] public required IStorageAccessorClient Storage { get; init; }
    [Inject] NavigationManager _navigationManager { get; init; } = null!;
    [Inject] IStringLocalizer<Settings> _localizer { get; init; } = null!;

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }
    private IDisposable? _locationChangingHandler;

    /// <summary>
    /// Drives both the highlighted tab index and which tab content is rendered; null or an unknown
    /// value falls back to personal info in both places.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "tab")] public string? Tab { get; init; }
    /// <summary>
    /// Passed only to the voucher redemption tab.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "voucher")] public string? Voucher { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The returned registration is kept so Dispose can unregister the handler.
            _locationChangingHandler = _navigationManager.RegisterLocationChangingHandler(LocationChangingHandler);
        }
        await base.OnInitializedAsync();
    }

    private async ValueTask LocationChangingHandler(LocationChangingContext context)
    {
        // Logout, login and any "settings?" URL pass through unchecked; tab switches use
        // "/settings?tab=…" and are checked in MoveToAnotherTab instead, so they are not prompted
        // twice.
        if (!context.TargetLocation.Contains("/logout") && !context.TargetLocation.Contains("/login") && !context.TargetLocation.Contains("settings?"))
        {
            // When several tabs report changes, billing is prompted first, then personal info,
            // then contact preferences; only one overlay is opened per navigation.
            if (_billingInfoTab.IsContextModified || _personalInfoTab.IsContextModified || _contactPreferencesTab.IsContextModified)
            {
                // Cancels this navigation; it is retried only through the overlay's save or
                // discard action.
                context.PreventNavigation();
                if (_billingInfoTab.IsContextModified)
                {
                    await NavigateAfterPermissionAsync(_billingInfoTab, context.TargetLocation);
                    return;
                }
                if (_personalInfoTab.IsContextModified)
                {
                    await NavigateAfterPermissionAsync(_personalInfoTab, context.TargetLocation);
                    return;
                }
                await NavigateAfterPermissionAsync(_contactPreferencesTab, context.TargetLocation);
            }
        }
    }

    private async Task MoveToAnotherTab(string tab)
    {
        // Clicking the already active tab does nothing; an empty Tab counts as "personal-info"
        // because that tab is shown by default.
        if (tab == Tab || (string.IsNullOrEmpty(Tab) && tab == "personal-info")) return;

        string targetUrl = "/settings?tab=" + tab;


        // Only the three editable tabs are checked for unsaved changes; leaving premium or voucher
        // redemption navigates at once.
        if (Tab == "billing-info")
        {
            await NavigateAfterPermissionAsync(_billingInfoTab, targetUrl);
        }
        else
        {
            if (Tab == "personal-info" || string.IsNullOrEmpty(Tab))
            {
                await NavigateAfterPermissionAsync(_personalInfoTab, targetUrl);
            }
            else if (Tab == "contact-preferences")
            {
                await NavigateAfterPermissionAsync(_contactPreferencesTab, targetUrl);
            }
            else
            {
                _navigationManager.NavigateTo(targetUrl);
            }
        }
    }
    /// <summary>
    /// Placeholder instances keep these fields non-null before rendering; the reference captures in
    /// BuildRenderTree and RenderActiveTab replace them with the rendered components.
    /// </summary>
    ConfirmSavingOverlay _confirmSavingOverlay = new();
    PersonalInfoTab _personalInfoTab = new();
    BillingInfoTab _billingInfoTab = new();
    ContactPreferencesTab _contactPreferencesTab = new();

    /// <summary>
    /// Navigates at once when the tab is unmodified; otherwise it records the target URL on the tab
    /// and wires the overlay's save and discard actions to that tab before opening it.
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
        // The URL is captured in the lambda so discarding navigates to the same place saving
        // would.
        _confirmSavingOverlay.SetDiscardChangesEvent(() => ExecuteDiscardChangesBeforeNavigation(component.DiscardChanges, url));
        await _confirmSavingOverlay.OpenAsync();
    }

    /// <summary>
    /// Runs the discard action before navigating; if the tab still reported changes, the location
    /// handler would intercept this navigation again.
    /// </summary>
    private Task ExecuteDiscardChangesBeforeNavigation(Action action, string url)
    {
        action();
        _navigationManager.NavigateTo(url);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Indexes follow the order of the RenderTabPanel calls, e.g. "premium" gives 2, the third
    /// panel; null or unknown values give 0, matching RenderActiveTab's personal-info default.
    /// </summary>
    private int GetActiveTabIndex()
    {
        switch (Tab)
        {
            case "personal-info":
                return 0;
            case "billing-info":
                return 1;
            case "premium":
                return 2;
            case "voucher-redemption":
                return 3;
            case "contact-preferences":
                return 4;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Everything is emitted by hand: the page title, a container holding the link box, tab strip
    /// and active content, then the overlay outside the container.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, _localizer["myAccount_title"].Value)));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "my-account-container pb-5");
        // Adds the scope attribute with no value, so it renders as a bare attribute.
        builder.AddAttribute(5, CssScope);

        builder.OpenComponent<CytavanPlainText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h2);
        builder.AddComponentParameter(8, "Class", "my-account-container__page-title");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, _localizer["myAccount_title_lbl"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(11);
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Class", "pa-2 my-account-container__account-box");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(15);
            paper.AddComponentParameter(16, "Spacing", 1);
            paper.AddAttribute(17, "ChildContent", (RenderFragment)(grid =>
            {
                // Only the first link's text gets the extra first-child class.
                RenderAccountLink(grid, "/settings", "settings_profile_lbl", "my-account-container__account-box__first-child");
                RenderAccountLink(grid, "/settings/application", "settings_nav_application_lbl_text", null);
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTabs>(18);
        builder.AddComponentParameter(19, "Outlined", false);
        // Recomputed on every render, so the highlighted tab follows the URL rather than the tab
        // strip's own state.
        builder.AddComponentParameter(20, "ActivePanelIndex", GetActiveTabIndex());
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(tabs =>
        {
            RenderTabPanel(tabs, "personal-info", "myAccount_personalInfo_lbl");
            RenderTabPanel(tabs, "billing-info", "myAccount_billinglInfo_lbl");
            RenderTabPanel(tabs, "premium", "myAccount_premium_member_lbl");
            RenderTabPanel(tabs, "voucher-redemption", "my_account_voucher_redemption_lbl");
            RenderTabPanel(tabs, "contact-preferences", "my_account_contact_preferences_header");
        }));
        builder.CloseComponent();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, CssScope);
        builder.OpenComponent<MudPaper>(24);
        builder.AddComponentParameter(25, "Elevation", 0);
        builder.AddComponentParameter(26, "Class", "my-account-container__content-wrapper");
        // Only the active tab's component is created; the others are not rendered at all.
        builder.AddAttribute(27, "ChildContent", (RenderFragment)RenderActiveTab);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<ConfirmSavingOverlay>(28);
        // Replaces the placeholder overlay so NavigateAfterPermissionAsync opens the rendered
        // instance.
        builder.AddComponentReferenceCapture(29, overlay => _confirmSavingOverlay = (ConfirmSavingOverlay)overlay);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each link takes half of the grid row (xs 6); a null textClass omits the Class parameter
    /// entirely.
    /// </summary>
    private void RenderAccountLink(RenderTreeBuilder builder, string href, string labelKey, string? textClass)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenElement(3, "a");
            item.AddAttribute(4, "href", href);
            item.AddAttribute(5, "class", "my-account-container__account-box__links");
            item.AddAttribute(6, CssScope);
            item.OpenComponent<CytavanPlainText>(7);
            item.AddComponentParameter(8, "Typo", Typo.inherit);
            if (textClass != null)
            {
                item.AddComponentParameter(9, "Class", textClass);
            }
            item.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenElement(11, "b");
                text.AddAttribute(12, CssScope);
                // The label is looked up on each render, so it follows the current localizer
                // culture.
                text.AddContent(13, _localizer[labelKey].Value);
                text.CloseElement();
            }));
            item.CloseComponent();
            item.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderTabPanel(RenderTreeBuilder builder, string tab, string labelKey)
    {
        builder.OpenComponent<MudTabPanel>(0);
        // The tab name is appended as a CSS class, giving each header a distinct selector.
        builder.AddComponentParameter(1, "Class", "tab-header " + tab);
        builder.AddComponentParameter(2, "Text", _localizer[labelKey].Value);
        // The click goes through MoveToAnotherTab, so selecting a tab changes the URL and may
        // first open the confirmation overlay.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MoveToAnotherTab(tab)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only the editable tabs have their references captured, because only they are asked about
    /// unsaved changes.
    /// </summary>
    private void RenderActiveTab(RenderTreeBuilder builder)
    {
        switch (Tab)
        {
            case "billing-info":
                builder.OpenComponent<BillingInfoTab>(0);
                builder.AddComponentReferenceCapture(1, component => _billingInfoTab = (BillingInfoTab)component);
                builder.CloseComponent();
                break;
            case "premium":
                builder.OpenComponent<PremiumTab>(2);
                builder.CloseComponent();
                break;
            case "voucher-redemption":
                builder.OpenComponent<VoucherRedemptionTab>(3);
                // The voucher value from the query string is forwarded unchanged, including null.
                builder.AddComponentParameter(4, "Voucher", Voucher);
                builder.CloseComponent();
                break;
            case "contact-preferences":
                builder.OpenComponent<ContactPreferencesTab>(5);
                builder.AddComponentReferenceCapture(6, component => _contactPreferencesTab = (ContactPreferencesTab)component);
                builder.CloseComponent();
                break;
            default:
                // Covers "personal-info", null and any unrecognized tab value.
                builder.OpenComponent<PersonalInfoTab>(7);
                builder.AddComponentReferenceCapture(8, component => _personalInfoTab = (PersonalInfoTab)component);
                builder.CloseComponent();
                break;
        }
    }

    public void Dispose()
    {
        // Unregisters the navigation handler so it no longer intercepts navigation once the page
        // is gone; the null check covers a page disposed before its first render.
        _locationChangingHandler?.Dispose();
        GC.SuppressFinalize(this);
    }
}
