/*
 * Searches the forum for categories that match SearchValue and shows the results 12 to a page as a
 * grid of cards. The first OnParametersSetAsync calls InitializeContext, which fetches the results
 * through IForumService, works out the page count and fills the visible page. It then sets the
 * initialized flag and asks for a re-render. BuildRenderTree reads that shared state and shows one
 * of three views: a loading spinner, a no-results message, or the card grid with optional
 * pagination. Each view ends with a Back button built by BuildBackButton.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Cards;
using Cytavan.Models.Forum;

namespace Cytavan.Client.Data.Components.Forum
{
    /// <summary>
    /// Search results: categories tab.
    /// </summary>
    public class ForumSearchCategoriesTab : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to every element this component builds, so that styles keyed on it
        /// match the rendered markup.
        /// </summary>
        private const string ScopeAttribute = "b-sevg7s4gev";

        /// <summary>
        /// Raw HTML for the empty-result illustration, already carrying the scope attribute because
        /// markup content is inserted as-is.
        /// </summary>
        private const string NoItemsImageMarkup =
            "<div class=\"image-position-container\" b-sevg7s4gev><div class=\"image-container\" b-sevg7s4gev><div class=\"game-threads-icon\" b-sevg7s4gev></div></div></div>";

        /// <summary>
        /// Global search keyword.
        /// </summary>
        [Parameter]
        public string SearchValue { get; set; } = string.Empty;

        [Inject]
        private IForumService _forumService { get; init; } = null!;

        [Inject]
        private IStringLocalizer _localizer { get; init; } = null!;

        /// <summary>
        /// Set only after the first search finishes. Until then the render shows the loading view,
        /// and afterwards it stops any further searches.
        /// </summary>
        private bool _isContextInitialized { get; set; } = false;

        /// <summary>
        /// True when the search returned no categories, which selects the no-results view instead
        /// of the grid.
        /// </summary>
        private bool _noItemsMatch = false;

        /// <summary>
        /// Total pages and selected page, both passed to MudPagination. ChangePage overwrites both
        /// through the out arguments of GeneralService.Pagination.
        /// </summary>
        private int _pageCount = 1;
        private int _currentPage = 1;

        /// <summary>
        /// Full result set from the service. The display list holds only the slice for the current
        /// page.
        /// </summary>
        private List<ForumSearchDto> _categories = new();
        private List<ForumSearchDto> _categoryDisplayList = new();

        /// <summary>
        /// Because of the guard, the search runs once per component instance. Later parameter
        /// updates, including a new SearchValue, keep the first results.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            if (_isContextInitialized)
                return;

            await InitializeContext();
        }

        private async Task InitializeContext()
        {
            // The "categories" argument picks the categories scope of the shared forum search
            // call.
            _categories = await _forumService.SearchForumAsync(SearchValue, "categories");

            _noItemsMatch = _categories.Count == 0;

            // Ceiling of count divided by 12. For example, 25 results give 25/12.0 = 2.08, which
            // rounds up to 3 pages, and 0 results give 0 pages, a case the no-results view covers.
            _pageCount = (int)Math.Ceiling(_categories.Count / 12.0);

            // Loads page 1 into the display list before the flag flips, so the first grid render
            // already has items.
            ChangePage();

            _isContextInitialized = true;

            // Requests a render with the loaded state in place of the loading view.
            StateHasChanged();
        }

        private void ChangePage(int page = 1)
        {
            // Called at start-up with page 1 and by MudPagination's SelectedChanged with the
            // chosen page. The slice, page count and current page all come from
            // GeneralService.Pagination, using a page size of 12 that matches the divisor above.
            _categoryDisplayList = GeneralService.Pagination(_categories, page, 12, _categories.Count, out _pageCount, out _currentPage).ToList();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "forum-categories-tab");
            builder.AddAttribute(2, ScopeAttribute);

            // Sequence numbers stay fixed per source position across all three branches, so the
            // renderer can diff one branch against another correctly.
            if (!_isContextInitialized)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "mt-10 py-13 forum-categories-tab__loading");
                builder.AddAttribute(5, ScopeAttribute);
                builder.OpenComponent<CytavanLoading>(6);
                builder.AddComponentParameter(7, "Size", 35);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (_noItemsMatch)
            {
                builder.OpenComponent<MudPaper>(8);
                builder.AddComponentParameter(9, "Elevation", 0);
                builder.AddComponentParameter(10, "Class", "px-4 pt-13 pb-15 forum-categories-tab__no-items");
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.AddMarkupContent(12, NoItemsImageMarkup);

                    paper.OpenComponent<CytavanPlainText>(13);
                    paper.AddComponentParameter(14, "Class", "d-block mt-12 forum-categories-tab__no-items__subtitle");
                    // The search text is HTML-encoded before it is put into the localized
                    // template. The result is wrapped in MarkupString so the template's own markup
                    // renders while the user's text stays literal.
                    paper.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(16, new MarkupString(_localizer["forum_search_categories_no_results", WebUtility.HtmlEncode(SearchValue)].Value))));
                    paper.CloseComponent();

                    paper.OpenComponent<CytavanPlainText>(17);
                    paper.AddComponentParameter(18, "Class", "d-block mt-5 forum-categories-tab__no-items__description");
                    paper.AddAttribute(19, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(20, _localizer["forum_search_no_results_hint"].Value)));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();

                // The Back button in this branch uses the no-paging style because no pagination is
                // shown here.
                BuildBackButton(builder, 21, "forum-categories-tab__back-btn-no-paging");
            }
            else
            {
                builder.OpenComponent<MudGrid>(22);
                builder.AddComponentParameter(23, "Justify", Justify.Center);
                builder.AddAttribute(24, "ChildContent", (RenderFragment)(grid =>
                {
                    // One responsive grid item per category on the current page: 1 column at xs, 2
                    // at sm, 3 at md and 4 at lg and xl.
                    foreach (var category in _categoryDisplayList)
                    {
                        grid.OpenComponent<MudItem>(25);
                        grid.AddComponentParameter(26, "xs", 12);
                        grid.AddComponentParameter(27, "sm", 6);
                        grid.AddComponentParameter(28, "md", 4);
                        grid.AddComponentParameter(29, "lg", 3);
                        grid.AddComponentParameter(30, "xl", 3);
                        grid.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<CytavanForumGameThreadsCard>(32);
                            item.AddComponentParameter(33, "GameThread", category.Category);
                            // Link built from the category's id and name. If Category is null,
                            // both path segments come out empty.
                            item.AddComponentParameter(34, "Href", $"/forum/category/{category.Category?.Id}/{category.Category?.Name}");
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }));
                builder.CloseComponent();

                // Pagination appears only when there is more than one page. The Back button's CSS
                // class changes with it.
                if (_pageCount > 1)
                {
                    builder.OpenComponent<MudPagination>(35);
                    builder.AddComponentParameter(36, "Rectangular", true);
                    builder.AddComponentParameter(37, "BoundaryCount", 3);
                    builder.AddComponentParameter(38, "Selected", _currentPage);
                    builder.AddComponentParameter(39, "MiddleCount", 3);
                    builder.AddComponentParameter(40, "Count", _pageCount);
                    // Selecting a page calls ChangePage with the new page number, which replaces
                    // the display list. The EventCallback then re-renders this component.
                    builder.AddComponentParameter(41, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                    builder.AddComponentParameter(42, "BeforeIcon", "client-pagination-back-arrow-icon");
                    builder.AddComponentParameter(43, "NextIcon", "client-pagination-forward-arrow-icon");
                    builder.CloseComponent();

                    BuildBackButton(builder, 44, "forum-categories-tab__back-btn");
                }
                else
                {
                    BuildBackButton(builder, 45, "forum-categories-tab__back-btn-no-paging");
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the button in a region, so its inner sequence numbers start again at 0. Callers
        /// only need to pass one outer sequence number that is distinct at each call site (21, 44,
        /// 45).
        /// </summary>
        private void BuildBackButton(RenderTreeBuilder builder, int sequence, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-end");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<CytavanButton>(3);
            builder.AddComponentParameter(4, "Text", _localizer["general_back_btn"].Value);
            builder.AddComponentParameter(5, "TextColor", "var(--tertiary-btn-color)");
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "Href", "/forum");
            builder.AddComponentParameter(8, "Class", cssClass);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
