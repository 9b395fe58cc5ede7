/*
 * Shows one forum category's threads as a paged list of five per page. It also has a search box
 * that hands off to the forum search page, and links to start a thread or go back. When parameters
 * are set, it loads the category's threads from the forum service once per category id. It then
 * decodes each last-post preview from BBCode, builds the breadcrumb trail and selects the page
 * given by the pg query value. Rendering is written by hand against RenderTreeBuilder and shows a
 * spinner until that load has finished. After that it shows the page's threads followed by an
 * empty-state panel, a button row, or pagination, depending on the result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.ForumThread;
using Cytavan.Models.Forum;

namespace Cytavan.Client.Pages.ForumPages
{
    [Authorize]
    [Route("/forum/category/{CategoryId:long}/{CategoryName}")]
    public class ForumCategory : ComponentBase
    {
        #region DI
        [Inject]
        IStringLocalizer _localizer { get; init; }

        [Inject]
        NavigationManager _navigationManager { get; init; }

        [Inject]
        IForumService _forumService { get; init; }
        #endregion

        #region Fields
        /// <summary>
        /// Bound two-way to the search input through ValueChanged; it is only read when a search is
        /// submitted.
        /// </summary>
        private string _searchValue = string.Empty;
        /// <summary>
        /// Overwritten by ChangePage from the pagination helper's output; together with the shown
        /// page's item count it decides which of the three footer layouts renders.
        /// </summary>
        private int _pageCount = 1;
        private int _currentPage = 1;
        /// <summary>
        /// Starts empty so the breadcrumbs component has a list to render before the first load
        /// completes.
        /// </summary>
        private List<BreadcrumbItem> _threadsBreadcrumbItems = new();
        /// <summary>
        /// Category id that the current _threads were loaded for; together with
        /// _isContextInitialized it decides whether OnParametersSetAsync loads again.
        /// </summary>
        private long _loadedCategoryId;
        #endregion

        #region Route Parameters
        [Parameter]
        public long CategoryId { get; set; }
        [Parameter]
        public string CategoryName { get; set; }
        /// <summary>
        /// When the pg query key is absent, the int default 0 is supplied and passed straight to
        /// ChangePage.
        /// </summary>
        [Parameter, SupplyParameterFromQuery(Name = "pg")]
        public int PageNumber { get; set; }
        #endregion

        #region Props
        /// <summary>
        /// Full list for the category; _threadsDisplayList holds only the current page's slice of
        /// at most five.
        /// </summary>
        private List<ForumThreadDto> _threads { get; set; }
        private List<ForumThreadDto> _threadsDisplayList { get; set; }
        /// <summary>
        /// Stays false until InitializeContext finishes, and the render tree shows only the spinner
        /// until then, so _threadsDisplayList, still null before the first load, is never
        /// enumerated.
        /// </summary>
        private bool _isContextInitialized { get; set; }
        #endregion

        /// <summary>
        /// Runs on first display and whenever route or query parameters change; moving to a
        /// different category id reloads the threads, breadcrumbs and page.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Data loads once per category. Later parameter sets for the same category, including a
            // new pg query value, leave the loaded list, breadcrumbs and current page as they are.
            if (_isContextInitialized && _loadedCategoryId == CategoryId) return;

            _loadedCategoryId = CategoryId;
            await InitializeContext();
        }

        #region Core Methods
        private void OnSearchClick()
        {
            // The typed text is escaped with Uri.EscapeDataString, so "a b&c" becomes "a%20b%26c"
            // and stays inside the s parameter; a null value is sent as an empty s, and
            // tab=threads is fixed.
            _navigationManager.NavigateTo($"/forum/search?s={Uri.EscapeDataString(_searchValue ?? string.Empty)}&tab=threads");
        }

        private void SearchKeyUp(KeyboardEventArgs args)
        {
            // Only the Enter key submits; every other key is ignored here.
            if (args.Key == "Enter")
            {
                OnSearchClick();
            }
        }
        #endregion

        #region Data Methods
        private async Task InitializeContext()
        {
            // The whole thread list arrives in one call; paging is done on the client by
            // ChangePage, not by the service.
            _threads = await _forumService.GetCategoryAsync(CategoryId);

            // Changes the DTOs in place, so the preview text is converted once per load rather
            // than on every render.
            _threads.ForEach(th =>
            {
                if (th.LastPostDetails != null)
                {
                    // The null-conditional leaves a null decode result as null instead of
                    // throwing; each "<br>" in the decoded HTML becomes a space so the preview
                    // reads as one line.
                    th.LastPostDetails.Text = ClientHelpers.DecodeHTMLFromBBCode(th.LastPostDetails.Text)?.Replace("<br>", " ");
                }
            });

            // Five threads per page, rounded up: 12 threads give 12 / 5 = 2.4, so 3 pages, and 0
            // threads give 0.
            _pageCount = (int)Math.Ceiling(_threads.Count / 5d);

            // Home and forum crumbs link to fixed routes; the last crumb is the current category,
            // disabled with no link, and a null CategoryName shows as empty text.
            _threadsBreadcrumbItems = new List<BreadcrumbItem>
            {
                new BreadcrumbItem(_localizer["breadcrumb_home_lbl"], "/home"),
                new BreadcrumbItem(_localizer["layout_forum_lbl"], "/forum"),
                new BreadcrumbItem(CategoryName ?? string.Empty, null, disabled: true)
            };

            // Must run before the flag is set, because the render reads _threadsDisplayList as
            // soon as _isContextInitialized is true.
            ChangePage(PageNumber);

            _isContextInitialized = true;

            // Requests a render with the loaded list and the selected page.
            StateHasChanged();
        }
        #endregion

        #region UI Changes
        /// <summary>
        /// Called after loading and from the pagination control; the helper gets the full list, the
        /// requested page, a size of 5 and the total count. Its out values replace the page count
        /// and current page, so the control shows the page actually returned. The pg value in the
        /// URL is not updated.
        /// </summary>
        private void ChangePage(int page = 1)
        {
            _threadsDisplayList = GeneralService.Pagination(_threads, page, 5, _threads.Count, out int pageCount, out int currentPage).ToList();
            _pageCount = pageCount;
            _currentPage = currentPage;
        }
        #endregion

        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The game-request category has its own creation page; every other category opens the
            // new-thread form with its id and name in the path.
            string newThreadHref = CategoryId == ForumConstants.GameRequestCategoryId
                ? "/game-requests/new-game-request"
                : $"/forum/newthread/{CategoryId}/{CategoryName}";

            // Sequence numbers are fixed literals tied to each source position, as Blazor's
            // diffing matches frames between renders by them; any added frame needs its own unused
            // number.
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["forum_header_text"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "forum-threads-container");

            builder.OpenComponent<CytavanPlainText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.h2);
            builder.AddComponentParameter(8, "Class", "forum-threads-container__page-title");
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(10, CategoryName)));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(12);
            builder.AddComponentParameter(13, "Items", _threadsBreadcrumbItems);
            builder.AddComponentParameter(14, "Class", "forum-threads-container__hierarchy");
            // Each crumb is rendered as a link to its Href with the text in bold; the separator
            // template below puts a small arrow icon between crumbs.
            builder.AddComponentParameter(15, "ItemTemplate", (RenderFragment<BreadcrumbItem>)(item => itemBuilder =>
            {
                itemBuilder.OpenComponent<MudLink>(16);
                itemBuilder.AddComponentParameter(17, "Href", item.Href);
                itemBuilder.AddComponentParameter(18, "Typo", Typo.subtitle1);
                itemBuilder.AddComponentParameter(19, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.OpenElement(20, "b");
                    linkBuilder.AddContent(22, item.Text);
                    linkBuilder.CloseElement();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.AddComponentParameter(23, "SeparatorTemplate", (RenderFragment)(separatorBuilder =>
            {
                separatorBuilder.OpenComponent<MudIcon>(24);
                separatorBuilder.AddComponentParameter(25, "Icon", "client-breadcrumb-separator-arrow-icon");
                separatorBuilder.AddComponentParameter(26, "Size", Size.Small);
                separatorBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "forum-threads-container__search");

            builder.OpenComponent<ClientSearchBarInput<string>>(31);
            builder.AddComponentParameter(32, "Placeholder", (string)_localizer["forum_thread_search_text"]);
            // The factory ties these callbacks to this component, so it renders again after each
            // one runs.
            builder.AddComponentParameter(33, "OnSearchClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClick));
            builder.AddComponentParameter(34, "MaxLength", ForumConstants.ForumSearchMaxValue);
            builder.AddComponentParameter(35, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, SearchKeyUp));
            builder.AddComponentParameter(36, "Value", _searchValue);
            // Writes the typed text back so the next search click or Enter key uses it.
            builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchValue = value; }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanButton>(39);
            builder.AddComponentParameter(40, "Text", (string)_localizer["forum_new_thread_btn"]);
            builder.AddComponentParameter(41, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(42, "Color", Color.Primary);
            builder.AddComponentParameter(43, "Variant", Variant.Filled);
            builder.AddComponentParameter(44, "IsClient", true);
            builder.AddComponentParameter(45, "IconClass", "plus-icon");
            builder.AddComponentParameter(46, "Href", newThreadHref);
            builder.CloseComponent();

            builder.CloseElement();

            // Until the data has loaded, only a spinner appears below the title, breadcrumbs,
            // search box and new-thread button.
            if (!_isContextInitialized)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "mt-12 py-13 forum-threads-container__loading");
                builder.OpenComponent<CytavanLoading>(50);
                builder.AddComponentParameter(51, "Size", 35);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                foreach (ForumThreadDto thread in _threadsDisplayList)
                {
                    builder.OpenComponent<CytavanForumThread>(52);
                    builder.AddComponentParameter(53, "Thread", thread);
                    // No leading slash, so the link resolves against the app's base URI.
                    builder.AddComponentParameter(54, "Href", $"forum/thread/{thread.Id}");
                    builder.CloseComponent();
                }

                // With no threads on the shown page, an empty-state panel and a back button
                // replace the buttons and pagination.
                if (_threadsDisplayList.Count == 0)
                {
                    builder.OpenComponent<MudPaper>(55);
                    builder.AddComponentParameter(56, "Elevation", 0);
                    builder.AddComponentParameter(57, "Class", "px-4 pt-13 pb-15 forum-threads-container__no-threads");
                    builder.AddComponentParameter(58, "ChildContent", (RenderFragment)(paperBuilder =>
                    {
                        paperBuilder.AddMarkupContent(59, "<div class=\"image-position-container\"><div class=\"image-container\"><div class=\"game-threads-icon\"></div></div></div>");

                        paperBuilder.OpenComponent<CytavanPlainText>(60);
                        paperBuilder.AddComponentParameter(61, "Typo", Typo.h3);
                        paperBuilder.AddComponentParameter(62, "Class", "d-block mt-12 forum-threads-container__no-threads__subtitle");
                        // MarkupString makes the localized text render as HTML instead of escaped
                        // text.
                        paperBuilder.AddComponentParameter(63, "ChildContent", (RenderFragment)(textBuilder =>
                            textBuilder.AddContent(64, new MarkupString(_localizer["forum_no_threads_txt"]))));
                        paperBuilder.CloseComponent();

                        paperBuilder.OpenComponent<CytavanPlainText>(66);
                        paperBuilder.AddComponentParameter(67, "Class", "d-block mt-5 forum-threads-container__no-threads__description");
                        paperBuilder.AddComponentParameter(68, "ChildContent", (RenderFragment)(textBuilder =>
                            textBuilder.AddContent(69, (string)_localizer["forum_no_threads_instruction_text"])));
                        paperBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();

                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "d-flex flex-row justify-end mt-12");
                    builder.OpenComponent<CytavanButton>(73);
                    builder.AddComponentParameter(74, "Text", (string)_localizer["general_back_btn"]);
                    builder.AddComponentParameter(75, "TextColor", "var(--tertiary-btn-color)");
                    builder.AddComponentParameter(76, "Variant", Variant.Outlined);
                    builder.AddComponentParameter(77, "Href", "/forum");
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else if (_pageCount <= 1)
                {
                    // A single page: a second new-thread button and the back button sit side by
                    // side with no pagination.
                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, "class", "forum-threads-container__btns-container mt-12 d-flex gap-4");

                    builder.OpenComponent<CytavanButton>(81);
                    builder.AddComponentParameter(82, "Text", (string)_localizer["forum_new_thread_btn"]);
                    builder.AddComponentParameter(83, "TextColor", "var(--primary-btn-color)");
                    builder.AddComponentParameter(84, "Color", Color.Primary);
                    builder.AddComponentParameter(85, "Variant", Variant.Filled);
                    builder.AddComponentParameter(86, "IsClient", true);
                    builder.AddComponentParameter(87, "IconClass", "plus-icon");
                    builder.AddComponentParameter(88, "Href", newThreadHref);
                    builder.CloseComponent();

                    builder.OpenComponent<CytavanButton>(90);
                    builder.AddComponentParameter(91, "Text", (string)_localizer["general_back_btn"]);
                    builder.AddComponentParameter(92, "TextColor", "var(--tertiary-btn-color)");
                    builder.AddComponentParameter(93, "Variant", Variant.Outlined);
                    builder.AddComponentParameter(94, "Href", "/forum");
                    builder.CloseComponent();

                    builder.CloseElement();
                }
                else
                {
                    // Several pages: a new-thread button, then the pagination control, then a
                    // right-aligned back button.
                    builder.OpenComponent<CytavanButton>(95);
                    builder.AddComponentParameter(96, "Text", (string)_localizer["forum_new_thread_btn"]);
                    builder.AddComponentParameter(97, "TextColor", "var(--primary-btn-color)");
                    builder.AddComponentParameter(98, "Color", Color.Primary);
                    builder.AddComponentParameter(99, "Variant", Variant.Filled);
                    builder.AddComponentParameter(100, "IsClient", true);
                    builder.AddComponentParameter(101, "IconClass", "plus-icon");
                    builder.AddComponentParameter(102, "Href", newThreadHref);
                    builder.AddComponentParameter(103, "Class", "mt-12");
                    builder.CloseComponent();

                    if (_pageCount > 1)
                    {
                        builder.OpenComponent<MudPagination>(104);
                        builder.AddComponentParameter(105, "Rectangular", true);
                        builder.AddComponentParameter(106, "BoundaryCount", 3);
                        builder.AddComponentParameter(107, "Selected", _currentPage);
                        builder.AddComponentParameter(108, "MiddleCount", 3);
                        builder.AddComponentParameter(109, "Count", _pageCount);
                        // Selecting a page calls ChangePage with that number, which recomputes the
                        // slice, and the callback then renders the component again.
                        builder.AddComponentParameter(110, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                        builder.AddComponentParameter(111, "BeforeIcon", "client-pagination-back-arrow-icon");
                        builder.AddComponentParameter(112, "NextIcon", "client-pagination-forward-arrow-icon");
                        builder.CloseComponent();
                    }

                    builder.OpenElement(113, "div");
                    builder.AddAttribute(114, "class", "d-flex flex-row justify-end");
                    builder.OpenComponent<CytavanButton>(116);
                    builder.AddComponentParameter(117, "Text", (string)_localizer["general_back_btn"]);
                    builder.AddComponentParameter(118, "TextColor", "var(--tertiary-btn-color)");
                    builder.AddComponentParameter(119, "Variant", Variant.Outlined);
                    builder.AddComponentParameter(120, "Href", "/forum");
                    builder.AddComponentParameter(121, "Class", "forum-threads-container__back-btn");
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }

            // Closes the forum-threads-container div opened before the title, so every branch
            // above renders inside it.
            builder.CloseElement();
        }
        #endregion
    }
}
