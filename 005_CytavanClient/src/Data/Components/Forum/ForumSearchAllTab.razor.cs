/*
 * Runs one forum search for SearchValue with the "all" scope the first time parameters are set,
 * and splits the results into categories, threads and posts. Before paging, thread last-post text,
 * post content and quote content are converted from BBCode through ClientHelpers. Each list is
 * then paged through GeneralService.Pagination to fill its display list. The _isContextInitialized
 * flag makes every later parameter set skip the search. Votes on posts are passed straight to the
 * forum service.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Enums;
using Cytavan.Models.Forum;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Data.Components.Forum
{

    /// <summary>
    /// Tab to display the general results of a forum search
    /// </summary>
    public partial class ForumSearchAllTab : ComponentBase
    {
        #region Parameters/injections
        [Parameter]
        public string SearchValue { get; set; } = string.Empty;

        [Inject]
        private IForumService _forumService { get; init; }
        [Inject]
        private IStringLocalizer _localizer { get; init; }
        #endregion

        #region Internal fields
        private List<ForumSearchDto> _categories = new();
        private List<ForumSearchDto> _categoryDisplayList = new();
        private int _categoriesCount = 0;
        private List<ForumSearchDto> _threads = new();
        private List<ForumSearchDto> _threadDisplayList = new();
        private int _threadsCount = 0;
        private List<ForumSearchDto> _posts = new();
        private List<ForumSearchDto> _postDisplayList = new();
        private int _postsCount = 0;
        private bool _isContextInitialized { get; set; } = false;
        #endregion


        #region Overrides
        /// <summary>
        /// When the parameters get set, initialize the context
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The flag is never reset, so a new SearchValue from the parent does not start another
            // search.
            if (_isContextInitialized == true)
                return;

            await InitializeContext();
        }
        #endregion


        #region Private methods
        private async Task InitializeContext()
        {
            // All three lists come from this one result set; an item whose ResultType is none of
            // the three appears in no list.
            var results = await _forumService.SearchForumAsync(SearchValue, "all");

            _categories = results
                .Where((r) => r.ResultType == ForumSearchResultType.Category)
                .ToList();
            _threads = results
                .Where((r) => r.ResultType == ForumSearchResultType.Thread)
                .ToList();
            _posts = results
                .Where((r) => r.ResultType == ForumSearchResultType.Post)
                .ToList();

            // These are totals over every match, taken before paging trims the display lists.
            _categoriesCount = _categories.Count;
            _threadsCount = _threads.Count;
            _postsCount = _posts.Count;

            _threads.ForEach((th) =>
            {
                if (th.Thread?.LastPostDetails is not null)
                {
                    // The null-conditional Replace leaves Text null if decoding returns null;
                    // "<br>" becomes a space so the preview reads as one line.
                    th.Thread.LastPostDetails.Text = ClientHelpers.DecodeHTMLFromBBCode(th.Thread.LastPostDetails.Text)?.Replace("<br>", " ");
                }
            });
            _posts.ForEach((tp) =>
            {
                if (tp.Post is not null)
                {
                    tp.Post.Content = ClientHelpers.DecodeHTMLFromBBCode(tp.Post.Content);
                }
                // The quote is checked on its own because a post can exist without one.
                if (tp.Post?.Quote is not null)
                {
                    tp.Post.Quote.Content = ClientHelpers.DecodeHTMLFromBBCode(tp.Post.Quote.Content);
                }
            });

            ChangePage(1);

            _isContextInitialized = true;
            StateHasChanged();
        }

        private void ChangePage(int page = 1)
        {
            // The same page number and a size argument of 4 are used for all three lists, so they
            // always move together.
            _categoryDisplayList = GeneralService.Pagination(_categories, page, 4, _categories.Count, out _, out _)
                .ToList();

            _threadDisplayList = GeneralService.Pagination(_threads, page, 4, _threads.Count, out _, out _)
                .ToList();

            _postDisplayList = GeneralService.Pagination(_posts, page, 4, _posts.Count, out _, out _)
                .ToList();
        }
        #endregion

        #region Interactions
        private async Task VoteOnPost(long postId, bool vote)
        {
            // Only the service is called; the displayed post data here is left as it is.
            await _forumService.VoteOnPostAsync(postId, vote);
        }
        #endregion
    }
}
