/*
 * Renders the confirmation page that premium account holders see at /premium, built in code
 * through BuildRenderTree. OnInitialized checks the static current user first and sends anyone who
 * is not premium to /pricing. The page shows a localized two-part headline and two outlined
 * buttons. Each button's handler records an analytics event through the JS runtime and then
 * navigates, either to the profile settings URL or back to /pricing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Pages.PricingPages;

[Authorize]
[Route("/premium")]
public class Premium : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to every element this class opens itself, including the
    /// headline spans, so stylesheet rules scoped to that attribute match them. Child components
    /// get their styling only through their Class parameters.
    /// </summary>
    private const string CssScope = "b-zci421t1l0";

    [Inject]
    private IStringLocalizer _localizer { get; init; } = default!;

    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; init; } = default!;

    protected override void OnInitialized()
    {
        // The property pattern fails both when CurrentUser is null and when AccountType is
        // anything other than Premium, so both cases are redirected.
        if (CytavanClientAuthenticationStateProvider.CurrentUser is not { AccountType: AccountTypes.Premium })
            _navigationManager.NavigateTo("/pricing");
    }

    //// Click Events ////

    private async Task ManageMembershipClicked()
    {
        // Tracking is awaited first, so navigation runs only after the JS call completes. If that
        // call throws, the navigation below is not reached.
        await MatomoProviderJs.TrackEvent(_jsRuntime,
                                          MatomoEventConstants.EventCategoryMyAccount,
                                          MatomoEventConstants.EventActionExplorePremium,
                                          MatomoEventConstants.EventNameManageMembershipClicked);

        _navigationManager.NavigateTo(ClientConstants.GetProfileSettingsUrl("premium"));
    }

    private async Task ChangePlanClicked()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime,
                                          MatomoEventConstants.EventCategoryMyAccount,
                                          MatomoEventConstants.EventActionExplorePremium,
                                          MatomoEventConstants.EventNameChangePlanClicked);
		
        // Follows the same tracking-then-navigate order as ManageMembershipClicked and differs
        // only in the event name and the target.
        _navigationManager.NavigateTo("/pricing");
	}

    //// Layout ////

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers let the renderer match tree positions between renders. Here they are
        // literal, unique and increasing, and the nested headline fragment continues the count, so
        // edits must keep each number tied to its source position.
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_pricing_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "premium-page background-with-image-fadeout");
        builder.AddAttribute(4, CssScope);

        builder.OpenElement(5, "section");
        builder.AddAttribute(6, "class", "premium-page__content");
        builder.AddAttribute(7, CssScope);

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "premium-page__mark");
        builder.AddAttribute(10, "aria-hidden", "true");
        builder.AddAttribute(11, CssScope);
        builder.CloseElement();

        builder.OpenComponent<CytavanPlainText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.h2);
        builder.AddComponentParameter(14, "Class", "premium-page__headline");
        // The headline content is a render fragment so the two localized phrases can sit in
        // separate spans inside CytavanPlainText, with only the first carrying the accent class.
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(headline =>
        {
            headline.OpenElement(16, "span");
            headline.AddAttribute(17, "class", "premium-page__headline-accent");
            headline.AddAttribute(18, CssScope);
            headline.AddContent(19, _localizer["premium_active_page_congratulations"].Value);
            headline.CloseElement();

            // A literal space keeps the congratulation and the title apart, since both spans
            // render inline.
            headline.AddMarkupContent(20, " ");

            headline.OpenElement(21, "span");
            headline.AddAttribute(22, CssScope);
            headline.AddContent(23, _localizer["premium_active_page_title"].Value);
            headline.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "premium-page__actions");
        builder.AddAttribute(26, CssScope);

        builder.OpenComponent<CytavanButton>(27);
        builder.AddComponentParameter(28, "Text", _localizer["premium_active_page_manage_subscription_button"].Value);
        builder.AddComponentParameter(29, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(30, "Variant", Variant.Outlined);
        builder.AddComponentParameter(31, "FullWidth", true);
        builder.AddComponentParameter(32, "Width", "100%");
        builder.AddComponentParameter(33, "Class", "premium-page__action-button");
        // EventCallback.Factory binds the handler with this component as receiver, so the
        // component re-renders after the awaited handler finishes.
        builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ManageMembershipClicked));
        builder.CloseComponent();

        builder.AddMarkupContent(35, " ");

        builder.OpenComponent<CytavanButton>(36);
        builder.AddComponentParameter(37, "Text", _localizer["premium_active_page_change_plan_button"].Value);
        builder.AddComponentParameter(38, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(39, "Variant", Variant.Outlined);
        builder.AddComponentParameter(40, "FullWidth", true);
        builder.AddComponentParameter(41, "Width", "100%");
        builder.AddComponentParameter(42, "Class", "premium-page__action-button");
        builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePlanClicked));
        builder.CloseComponent();

        // Closes, innermost first, the actions div, the content section and the outer page div
        // opened above.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
