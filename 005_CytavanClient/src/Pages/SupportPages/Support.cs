/*
 * Renders the ticket overview page of the support area for signed-in users, as a Blazor component
 * whose render tree is built by hand. On initialization it builds one filter chip per ticket state
 * except All, then loads the ticket overview once through the ticket client. BuildRenderTree reads
 * _isContextInitialized and _ticketOverviewList to choose one of four views: a loading view, the
 * ticket list, an empty-state view or an error view. When the user picks chips, CytavanChipsFilter
 * calls SelectChip, which stores the selection in _statusFilterResults and sends a Matomo event.
 * GetFilteredTickets reads that selection on the next render. Plain elements carry the CssScope
 * attribute so that the component's isolated CSS rules match them.
 */
#pragma warning disable 1591

namespace Cytavan.Client.Pages.SupportPages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Data;
    using Data.Components;
    using Data.Constants;
    using Data.Matomo;
    using FrontendComponents;
    using FrontendComponents.Components;
    using FrontendComponents.Components.Chips;
    using FrontendComponents.ComponentsModels;
    using FrontendComponents.Helpers;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using Models.Enums;
    using Models.Ticket;
    using MudBlazor;

    /// <summary>
    /// Authorize requires an authenticated user, and Route makes the component reachable at
    /// /support/tickets.
    /// </summary>
    [Authorize]
    [Route("/support/tickets")]
    public class Support : ComponentBase
    {
        // ------------------------------------------------
        // Dependency Injections
        // ------------------------------------------------
        [Inject]
        private CytavanApiTicketClient _ticketService { get; init; }

        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private NavigationManager _navigation { get; init; }

        [Inject]
        private EnumDisplayHelper _displayHelper { get; init; }

        /// <summary>
        /// Used only to hand the JS runtime to the Matomo tracking call in SelectChip.
        /// </summary>
        [Inject]
        private IJSRuntime _jsRuntime { get; init; }

        // ------------------------------------------------
        // Class-Members
        // ------------------------------------------------
        private const string CssScope = "b-aal58ajbv9";

        /// <summary>
        /// Chip models offered by the filter, filled once in OnInitializedAsync and passed to
        /// CytavanChipsFilter as its Values.
        /// </summary>
        private readonly ICollection<TicketStateChipModel> _statusFilters = new List<TicketStateChipModel>();

        /// <summary>
        /// Every state that reaches a chip or a ticket row must have an entry here, because
        /// OnInitializedAsync and RenderTicket use the indexer, which throws KeyNotFoundException
        /// for a missing key.
        /// </summary>
        private readonly Dictionary<TicketStates, string> _dotColorByTicketStatus
            = new()
            {
                { TicketStates.Open, "#78E037" },
                { TicketStates.Closed, "#E75151" },
                { TicketStates.Processing, "#41B2F8" },
                { TicketStates.Pending, "#D0B02D" }
            };

        /// <summary>
        /// Chips the user has currently selected; an empty sequence means no filtering, so
        /// GetFilteredTickets returns every ticket.
        /// </summary>
        private IEnumerable<TicketStateChipModel> _statusFilterResults = new List<TicketStateChipModel>();
        /// <summary>
        /// Set by the reference capture in RenderChipsFilter, so it stays null until the filter has
        /// rendered once; chip clicks call into it.
        /// </summary>
        private CytavanChipsFilter<TicketStateChipModel> _cytavanChipsFilter;
        private string _cultureString = CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// Null before loading finishes and also when the response or its Result is null; once
        /// loading is done, null selects the error view.
        /// </summary>
        private IEnumerable<TicketOverviewDto> _ticketOverviewList;
        /// <summary>
        /// Gates loading so the fetch runs once per component instance, and tells BuildRenderTree
        /// whether to show the loading view.
        /// </summary>
        private bool _isContextInitialized { get; set; }

        // ------------------------------------------------
        // Lifecycle-Methods
        // ------------------------------------------------
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Enum.GetValues returns the states in declaration order, so the chips appear in that
            // order.
            foreach (var item in Enum.GetValues<TicketStates>())
            {
                // All is skipped because it has no color entry, and indexing the dictionary with
                // it would throw.
                if (item != TicketStates.All)
                {
                    _statusFilters.Add(new TicketStateChipModel(item, _dotColorByTicketStatus[item]));
                }
            }

            // The comparison ignores case because of ToLower. A UI culture named "en" becomes
            // "en-001", while names such as "en-US" or "de" stay unchanged.
            if (_cultureString?.ToLower() == "en")
            {
                _cultureString += "-001";
            }

            await this.InitializeDataAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Blazor calls this after OnInitializedAsync and again whenever parameters change. The
            // _isContextInitialized check turns the second call into a no-op instead of a second
            // fetch.
            await this.InitializeDataAsync();
        }

        private async Task InitializeDataAsync()
        {
            if (!_isContextInitialized)
            {
                var ticketResponse =
                    await _ticketService.GetTicketOverviewAsync(default);
                // A null response or a null Result leaves the list null, which BuildRenderTree
                // later shows as the error view.
                _ticketOverviewList = ticketResponse?.Result;

                // The flag is set even when loading failed, so the component never retries and the
                // error view stays until the component is created again.
                _isContextInitialized = true;
            }
        }

        /// <summary>
        /// Returns the full list when no chip is selected. Otherwise it keeps the tickets whose
        /// state equals the state of any selected chip. For example, selecting Open and Pending
        /// keeps only tickets in those two states. A null list stays null.
        /// </summary>
        private IEnumerable<TicketOverviewDto> GetFilteredTickets()
        {
            if (!_statusFilterResults.Any())
            {
                return _ticketOverviewList;
            }

            // Where is deferred, so the filter runs again each time the caller enumerates the
            // result.
            return _ticketOverviewList?.Where(t =>
                _statusFilterResults.Any(f => f.TicketState == t.TicketState));
        }

        private async Task SelectChip(IEnumerable<TicketStateChipModel> selectedChips)
        {
            // The callback was created with this component as its receiver, so Blazor re-renders
            // after the handler completes and GetFilteredTickets then sees the new selection.
            _statusFilterResults = selectedChips;
            // Builds the label from the enum names, for example "Open, Closed" for those two
            // chips, or an empty string when nothing is selected.
            var ticketStates = string.Join(", ", selectedChips.Select(sc => sc.TicketState));
            // The tracking call is awaited, so the re-render that follows the callback waits until
            // the event has been sent.
            await MatomoProviderJs.TrackEvent(_jsRuntime,
                MatomoEventConstants.EventCategorySupport,
                MatomoEventConstants.EventActionFilterTickets,
                $"Support Tickets filtered: [{ticketStates}]");
        }

        // ------------------------------------------------
        // Rendering
        // ------------------------------------------------
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["support_header_text"]}");
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "support-container");
            builder.AddAttribute(4, CssScope);

            builder.OpenRegion(5);
            this.RenderHeader(builder);
            builder.CloseRegion();

            builder.OpenRegion(6);
            this.RenderHelpBox(builder);
            builder.CloseRegion();

            // Shows the filter while loading is still pending or when at least one ticket exists.
            // A null list makes the lifted comparison null > 0 evaluate to false, so a failed load
            // falls through to the error branch.
            if (!_isContextInitialized || _ticketOverviewList?.Count() > 0)
            {
                builder.OpenRegion(7);
                this.RenderChipsFilter(builder);
                builder.CloseRegion();

                // While loading, the chips appear above a spinner, so the filter area is already
                // in place when the data arrives.
                if (!_isContextInitialized)
                {
                    builder.OpenRegion(8);
                    this.RenderLoading(builder);
                    builder.CloseRegion();
                }
                else if (GetFilteredTickets()?.Count() == 0)
                {
                    builder.OpenRegion(9);
                    this.RenderNoTickets(builder);
                    builder.CloseRegion();
                }
                else
                {
                    foreach (var ticket in GetFilteredTickets() ?? new List<TicketOverviewDto>())
                    {
                        // Each ticket gets its own region, so the fixed sequence numbers inside
                        // RenderTicket can repeat across loop iterations without clashing.
                        builder.OpenRegion(10);
                        this.RenderTicket(builder, ticket);
                        builder.CloseRegion();
                    }
                }
            }
            else if (_ticketOverviewList is null)
            {
                builder.OpenRegion(11);
                this.RenderError(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(12);
                this.RenderNoTickets(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-space-between mb-4");
            builder.AddAttribute(2, CssScope);

            builder.OpenComponent<CytavanPlainText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.h2);
            builder.AddComponentParameter(5, "Class", "support-container__page-title");
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(title =>
                title.AddContent(0, (string)_localizer["supportoverview_assistance_text"])));
            builder.CloseComponent();

            // The new-ticket button is hidden while loading is pending and when loading failed,
            // because the list is null in both cases.
            if (_ticketOverviewList is not null)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "d-flex flex-row align-center");
                builder.AddAttribute(9, CssScope);
                builder.OpenComponent<CytavanButton>(10);
                builder.AddComponentParameter(11, "Text", (string)_localizer["support_button_new_ticket_text"]);
                builder.AddComponentParameter(12, "TextColor", "var(--primary-btn-color)");
                builder.AddComponentParameter(13, "Color", Color.Primary);
                builder.AddComponentParameter(14, "Variant", Variant.Filled);
                builder.AddComponentParameter(15, "IsClient", true);
                builder.AddComponentParameter(16, "IconClass", "plus-icon");
                builder.AddComponentParameter(17, "Class", "desktop-item");
                builder.AddComponentParameter(18, "Href", "/support/new-ticket");
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenComponent<CytavanPlainText>(19);
            builder.AddComponentParameter(20, "Typo", Typo.h3);
            builder.AddComponentParameter(21, "Class", "support-container__subtitle");
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(subtitle =>
                subtitle.AddContent(0, new MarkupString(_localizer["supportoverview_percentage_satisfied_text"]))));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a borderless paper holding a grid of two help links, each of which RenderHelpLink
        /// places in its own grid item.
        /// </summary>
        private void RenderHelpBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2 support-container__support-help-box");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(0);
                paper.AddComponentParameter(1, "Spacing", 1);
                paper.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenRegion(0);
                    // The FAQ link passes a null class, so no Class parameter is set on its text.
                    // The second link points to this page and receives an extra class.
                    this.RenderHelpLink(grid, "/support", "support_faq_lbl_text", null);
                    grid.CloseRegion();

                    grid.OpenRegion(1);
                    this.RenderHelpLink(grid, "/support/tickets", "support_header_text", "support-container__support-help-box__first-child");
                    grid.CloseRegion();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHelpLink(RenderTreeBuilder builder, string href, string textKey, string cssClass)
        {
            builder.OpenComponent<MudItem>(0);
            // xs 6 gives each link half of MudGrid's 12-column row, so the two links sit side by
            // side.
            builder.AddComponentParameter(1, "xs", 6);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(0, "a");
                item.AddAttribute(1, "href", href);
                item.AddAttribute(2, CssScope);
                item.OpenComponent<CytavanPlainText>(3);
                item.AddComponentParameter(4, "Typo", Typo.inherit);
                // The Class parameter is added only when one is given, so CytavanPlainText keeps
                // its own default otherwise.
                if (cssClass is not null)
                {
                    item.AddComponentParameter(5, "Class", cssClass);
                }
                item.AddComponentParameter(6, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(0, "b");
                    text.AddAttribute(1, CssScope);
                    text.AddContent(2, (string)_localizer[textKey]);
                    text.CloseElement();
                }));
                item.CloseComponent();
                item.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderChipsFilter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CytavanChipsFilter<TicketStateChipModel>>(0);
            builder.AddComponentParameter(1, "MultiSelection", true);
            builder.AddComponentParameter(2, "Values", (IEnumerable<TicketStateChipModel>)_statusFilters);
            // Routes the filter's selection changes to SelectChip, which updates the stored
            // selection and sends the tracking event.
            builder.AddComponentParameter(3, "OnSelectedChanged",
                EventCallback.Factory.Create<IEnumerable<TicketStateChipModel>>(this, e => this.SelectChip(e)));
            builder.AddComponentParameter(4, "Class", "support-container__filters d-flex");
            builder.AddComponentParameter(5, "Chip", (RenderFragment<ChipFilterItem<TicketStateChipModel>>)(chip => chipBuilder =>
            {
                chipBuilder.OpenComponent<CytavanChip>(0);
                chipBuilder.AddComponentParameter(1, "Value", chip.Item);
                // The icon class is the lowercased state name, for example "processing" for
                // TicketStates.Processing.
                chipBuilder.AddComponentParameter(2, "IconClass", chip.Item.TicketState.ToString().ToLower() ?? "");
                chipBuilder.AddComponentParameter(3, "Text", _displayHelper.TicketStatesToString(chip.Item.TicketState));
                chipBuilder.AddComponentParameter(4, "IsTabbable", true);
                chipBuilder.AddComponentParameter(5, "OnSelected",
                    EventCallback.Factory.Create<bool>(this, add => _cytavanChipsFilter.OnSelected(_statusFilterResults, add, chip.Item)));
                chipBuilder.CloseComponent();
            }));
            // The capture runs when the filter component is attached, which fills
            // _cytavanChipsFilter for use by the chip callbacks.
            builder.AddComponentReferenceCapture(6, reference =>
                _cytavanChipsFilter = (CytavanChipsFilter<TicketStateChipModel>)reference);
            builder.CloseComponent();
        }

        private void RenderLoading(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "mt-3 pt-13 pb-13 support-container__no-tickets");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
                paper.AddMarkupContent(0,
                    $"<dotlottie-player src=\"/animations/general-loading-animation.json\" background=\"Transparent\" speed=\"1\" style=\"max-width: 35px; margin-top: 10px;\" direction=\"1\" mode=\"normal\" loop autoplay {CssScope}></dotlottie-player>")));
            builder.CloseComponent();
        }

        private void RenderNoTickets(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "px-4 pt-13 pb-15 support-container__no-tickets");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
            {
                // Raw markup draws the headphone icon container; CssScope is added by hand because
                // markup content does not receive it automatically.
                paper.AddMarkupContent(0,
                    $"<div class=\"support-container__no-tickets__icon-container\" {CssScope}><div class=\"support-container__no-tickets__icon-container__headphone-icon\" {CssScope}></div></div>");

                paper.OpenComponent<CytavanPlainText>(1);
                paper.AddComponentParameter(2, "Typo", Typo.h3);
                paper.AddComponentParameter(3, "Class", "d-block mt-12 support-container__subtitle");
                paper.AddComponentParameter(4, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(0, new MarkupString(_localizer["supportoverview_general_text"]))));
                paper.CloseComponent();

                paper.OpenComponent<CytavanPlainText>(5);
                paper.AddComponentParameter(6, "Class", "d-block mt-6 support-container__no-tickets__description");
                paper.AddComponentParameter(7, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(0, new MarkupString(_localizer["supportoverview_general_description_text"]))));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderError(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            // The extra error class on top of the no-tickets styling lets CSS tint this box
            // differently while it shares the same layout.
            builder.AddComponentParameter(2, "Class", "px-4 pt-13 pb-15 support-container__no-tickets error");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.AddMarkupContent(0, $"<div class=\"mr-4 error-icon\" {CssScope}></div>");

                paper.OpenComponent<CytavanPlainText>(1);
                paper.AddComponentParameter(2, "Typo", Typo.h3);
                paper.AddComponentParameter(3, "Class", "d-block mt-12 support-container__subtitle error");
                paper.AddComponentParameter(4, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(0, (string)_localizer["error_msg_ticket_system"])));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderTicket(RenderTreeBuilder builder, TicketOverviewDto ticket)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "mt-3 support-container__ticket");
            // Clicking anywhere on the card opens the detail page. For example, ticket 42 of some
            // type T navigates to "/support/ticket-details/42?ticket_type=T", where the type name
            // comes from ToString.
            builder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                _navigation.NavigateTo($"/support/ticket-details/{ticket.TicketId}?ticket_type={ticket.TicketType.ToString()}")));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(0, "div");
                paper.AddAttribute(1, "class", "support-container__ticket__main-content");
                paper.AddAttribute(2, CssScope);

                paper.OpenElement(3, "div");
                paper.AddAttribute(4, "class", "d-flex flex-row align-center");
                paper.AddAttribute(5, CssScope);

                paper.OpenComponent<CytavanChip>(6);
                // The type chip is disabled and not tabbable, so it only displays the ticket
                // category and cannot be selected.
                paper.AddComponentParameter(7, "Value", new TicketTypeChipModel(ticket.TicketType));
                paper.AddComponentParameter(8, "IconClass", $"{ticket.TicketType}".ToLower() ?? "");
                // The localization key is built from the type name, so each ticket type needs a
                // resource entry named SupportCategory followed by that name.
                paper.AddComponentParameter(9, "Text", (string)_localizer[$"SupportCategory{ticket.TicketType}"]);
                paper.AddComponentParameter(10, "IsDisabled", true);
                paper.AddComponentParameter(11, "IsTabbable", false);
                paper.CloseComponent();

                paper.OpenElement(12, "div");
                paper.AddAttribute(13, "class", $"{ticket.TicketState}".ToLower() + " ml-2 ticket-icon");
                // The status dot's color comes from the same map the filter chips use, so a
                // ticket's dot matches its chip color.
                paper.AddAttribute(14, "style", "background-color: " + _dotColorByTicketStatus[ticket.TicketState] + ";");
                paper.AddAttribute(15, CssScope);
                paper.CloseElement();

                paper.OpenComponent<CytavanPlainText>(16);
                paper.AddComponentParameter(17, "Class", "support-container__ticket__main-content__state");
                paper.AddComponentParameter(18, "ChildContent", (RenderFragment)(state =>
                    state.AddContent(0, _displayHelper.TicketStatesToString(ticket.TicketState))));
                paper.CloseComponent();

                paper.CloseElement();

                paper.OpenComponent<CytavanPlainText>(19);
                paper.AddComponentParameter(20, "Typo", Typo.inherit);
                paper.AddComponentParameter(21, "Class",
                    "d-block mt-4 support-container__ticket__main-content__subject " + (ticket.TicketState == TicketStates.Closed ? "closed" : ""));
                paper.AddComponentParameter(22, "ChildContent", (RenderFragment)(subject =>
                {
                    subject.OpenElement(0, "b");
                    subject.AddAttribute(1, CssScope);
                    subject.AddContent(2, ticket.Subject);
                    subject.CloseElement();
                }));
                paper.CloseComponent();

                paper.CloseElement();

                paper.OpenElement(23, "div");
                paper.AddAttribute(24, "class", "support-container__ticket__date");
                paper.AddAttribute(25, CssScope);

                paper.OpenElement(26, "div");
                paper.AddAttribute(27, "class", "d-flex flex-row align-center support-container__ticket__date__content");
                paper.AddAttribute(28, CssScope);

                paper.OpenComponent<MudIcon>(29);
                paper.AddComponentParameter(30, "Icon", "calendar-icon");
                paper.AddComponentParameter(31, "Size", Size.Small);
                paper.AddComponentParameter(32, "Class", "mr-1");
                paper.CloseComponent();

                paper.OpenComponent<CytavanPlainText>(33);
                paper.AddComponentParameter(34, "ChildContent", (RenderFragment)(date =>
                    date.AddContent(0, ticket.CreationDate.ToShortDateString())));
                paper.CloseComponent();

                paper.CloseElement();
                paper.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
