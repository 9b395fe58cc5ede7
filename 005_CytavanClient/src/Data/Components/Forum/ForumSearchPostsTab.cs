/*
 * Searches the forum for posts that match SearchValue and lists them 7 to a page. Each post is
 * shown with a breadcrumb to its category and thread, and voting goes through IForumService. On
 * the first OnParametersSetAsync, InitializeContext fetches the posts and rewrites each post's
 * content, and any quote's content, in place with ClientHelpers.DecodeHTMLFromBBCode. It then
 * fills the visible page and flips the initialized flag. BuildRenderTree reads that state to show
 * a loading spinner, a no-results message, or the posts with optional pagination. A Back button
 * built by BuildBackButton follows each view.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.ForumThread;
using Cytavan.Models.Forum;

namespace Cytavan.Client.Data.Components.Forum
{
    /// <summary>
    /// Search results: posts tab.
    /// </summary>
    public class ForumSearchPostsTab : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to each element built here, so that styles keyed on it match the
        /// rendered markup.
        /// </summary>
        private const string ScopeAttribute = "b-ylsw6xqfuf";

        /// <summary>
        /// Raw HTML for the empty-result illustration, already carrying the scope attribute because
        /// markup content is inserted as-is.
        /// </summary>
        private const string NoItemsImageMarkup =
            "<div class=\"image-position-container\" b-ylsw6xqfuf><div class=\"image-container\" b-ylsw6xqfuf><div class=\"game-threads-icon\" b-ylsw6xqfuf></div></div></div>";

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
        /// Set only after the first search completes. It switches the render away from the loading
        /// view and stops any further searches.
        /// </summary>
        private bool _isContextInitialized { get; set; } = false;

        /// <summary>
        /// True when the search returned no posts, which selects the no-results view.
        /// </summary>
        private bool _noItemsMatch = false;

        /// <summary>
        /// Total pages and selected page for MudPagination. Both are overwritten by ChangePage
        /// through GeneralService.Pagination's out arguments.
        /// </summary>
        private int _pageCount = 1;
        private int _currentPage = 1;

        /// <summary>
        /// All fetched posts, already decoded. The display list holds only the current page's slice
        /// of them.
        /// </summary>
        private List<ForumSearchDto> _posts = new();
        private List<ForumSearchDto> _postDisplayList = new();

        /// <summary>
        /// The search runs once per instance. A later change to SearchValue does not trigger a new
        /// search.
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
            // The "posts" argument selects the posts scope of the shared forum search.
            _posts = await _forumService.SearchForumAsync(SearchValue, "posts");

            _noItemsMatch = _posts.Count == 0;

            // Runs before paging, so every post on every page is decoded exactly once. A null
            // Quote is skipped, and only its Content is rewritten when present.
            _posts.ForEach(tp =>
            {
                tp.Post.Content = ClientHelpers.DecodeHTMLFromBBCode(tp.Post.Content);

                if (tp.Post.Quote != null)
                    tp.Post.Quote.Content = ClientHelpers.DecodeHTMLFromBBCode(tp.Post.Quote.Content);
            });

            // Ceiling of count divided by 7. For example, 15 posts give 15/7.0 = 2.14, which
            // rounds up to 3 pages, and 0 posts give 0 pages, a case the no-results view handles.
            _pageCount = (int)Math.Ceiling(_posts.Count / 7.0);

            // Fills page 1 before the flag flips, so the first populated render already has posts.
            ChangePage();

            _isContextInitialized = true;

            StateHasChanged();
        }

        private void ChangePage(int page = 1)
        {
            // Used at start-up with page 1 and by MudPagination's SelectedChanged. The page size 7
            // must match the divisor used for _pageCount.
            _postDisplayList = GeneralService.Pagination(_posts, page, 7, _posts.Count, out _pageCount, out _currentPage).ToList();
        }

        /// <summary>
        /// Forwards the vote to the service and awaits it. The local post list is not changed here.
        /// </summary>
        private async Task VoteOnPost(long postId, bool vote)
        {
            await _forumService.VoteOnPostAsync(postId, vote);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "forum-posts-tab");
            builder.AddAttribute(2, ScopeAttribute);

            // Sequence numbers are fixed per source position in every branch, so diffing between
            // branches stays consistent.
            if (!_isContextInitialized)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "mt-12 py-13 forum-posts-tab__loading");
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
                builder.AddComponentParameter(10, "Class", "px-4 pt-13 pb-15 forum-posts-tab__no-items");
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.AddMarkupContent(12, NoItemsImageMarkup);

                    paper.OpenComponent<CytavanPlainText>(13);
                    paper.AddComponentParameter(14, "Class", "d-block mt-12 forum-posts-tab__no-items__subtitle");
                    paper.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(16, new MarkupString(_localizer["forum_search_posts_no_results", WebUtility.HtmlEncode(SearchValue)].Value))));
                    paper.CloseComponent();

                    paper.OpenComponent<CytavanPlainText>(17);
                    paper.AddComponentParameter(18, "Class", "d-block mt-5 forum-posts-tab__no-items__description");
                    paper.AddAttribute(19, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(20, _localizer["forum_search_no_results_hint"].Value)));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();

                BuildBackButton(builder, 21, "forum-posts-tab__back-btn-no-paging");
            }
            else
            {
                // Each post on the current page becomes a CytavanForumPost with its own hierarchy
                // fragment. All of them reuse the same sequence numbers, as a loop requires.
                foreach (var post in _postDisplayList)
                {
                    builder.OpenComponent<CytavanForumPost>(22);
                    // Each foreach iteration has its own `post` variable, so every callback votes
                    // on the post it was rendered for.
                    builder.AddComponentParameter(23, "OnVoteButtonClicked", EventCallback.Factory.Create<bool>(this, vote => VoteOnPost(post.Post.Id, vote)));
                    builder.AddComponentParameter(24, "IsQuoteHidden", true);
                    builder.AddComponentParameter(25, "IsUserAuthorized", true);
                    builder.AddComponentParameter(26, "Post", post.Post);
                    builder.AddComponentParameter(27, "Number", 0);
                    builder.AddComponentParameter(28, "DisplayHierarchy", true);
                    // Breadcrumb of the form "category > thread". The first link goes to the
                    // post's category page and the second to its thread. Missing Thread or
                    // Category values give empty text and empty path segments.
                    builder.AddAttribute(29, "PostHierarchy", (RenderFragment)(hierarchy =>
                    {
                        hierarchy.OpenElement(30, "div");
                        hierarchy.AddAttribute(31, "class", "forum-post-container__post__hierarchy");
                        hierarchy.AddAttribute(32, ScopeAttribute);

                        hierarchy.OpenElement(33, "a");
                        hierarchy.AddAttribute(34, "href", $"/forum/category/{post.Post.Thread?.Category?.Id}/{post.Post.Thread?.Category?.Name}");
                        hierarchy.AddAttribute(35, ScopeAttribute);
                        hierarchy.OpenComponent<CytavanPlainText>(36);
                        hierarchy.AddAttribute(37, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(38, post.Post?.Thread?.Category?.Name)));
                        hierarchy.CloseComponent();
                        hierarchy.CloseElement();

                        // The spaces around the separator are added as separate markup, so the " >
                        // " text stays apart from both links.
                        hierarchy.AddMarkupContent(39, " ");
                        hierarchy.OpenComponent<CytavanPlainText>(40);
                        hierarchy.AddAttribute(41, "ChildContent", (RenderFragment)(text =>
                            text.AddMarkupContent(42, " > ")));
                        hierarchy.CloseComponent();
                        hierarchy.AddMarkupContent(43, " ");

                        hierarchy.OpenElement(44, "a");
                        hierarchy.AddAttribute(45, "href", $"/forum/thread/{post.Post?.Thread?.Id}");
                        hierarchy.AddAttribute(46, ScopeAttribute);
                        hierarchy.OpenComponent<CytavanPlainText>(47);
                        hierarchy.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                            text.AddContent(49, post.Post?.Thread?.Subject)));
                        hierarchy.CloseComponent();
                        hierarchy.CloseElement();

                        hierarchy.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                // Pagination and the paged Back-button style appear only when there are at least 2
                // pages.
                if (_pageCount > 1)
                {
                    builder.OpenComponent<MudPagination>(50);
                    builder.AddComponentParameter(51, "Rectangular", true);
                    builder.AddComponentParameter(52, "BoundaryCount", 3);
                    builder.AddComponentParameter(53, "Selected", _currentPage);
                    builder.AddComponentParameter(54, "MiddleCount", 3);
                    builder.AddComponentParameter(55, "Count", _pageCount);
                    // Selecting a page calls ChangePage, which swaps the display list. The
                    // EventCallback then re-renders the component.
                    builder.AddComponentParameter(56, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                    builder.AddComponentParameter(57, "BeforeIcon", "client-pagination-back-arrow-icon");
                    builder.AddComponentParameter(58, "NextIcon", "client-pagination-forward-arrow-icon");
                    builder.CloseComponent();

                    BuildBackButton(builder, 59, "forum-posts-tab__back-btn");
                }
                else
                {
                    BuildBackButton(builder, 60, "forum-posts-tab__back-btn-no-paging");
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The region restarts inner sequence numbers at 0. Each caller therefore passes its own
        /// outer number (21, 59, 60) and the CSS class for the layout it sits under.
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
