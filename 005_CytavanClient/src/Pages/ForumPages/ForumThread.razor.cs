/*
 * Renders one forum thread as a routed Blazor page: it loads the thread and all of its posts,
 * shows them seven per page, and lets a signed-in user vote on, quote, edit or add posts.
 * OnParametersSetAsync calls InitializeContext, which runs LoadForumPostsAsync to fill _posts and
 * then ChangePage to slice _postsDisplayed for the current page. BuildRenderTree draws the page
 * from those fields and wires the child components' callbacks back into the handlers here. Editing
 * and quoting only set shared state (_editPost, _postId, _currentQuote, Model), which
 * CreatePostAsync reads when the comment button is pressed. After a successful post or edit, the
 * page forces a full reload.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Abstractions;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.ForumThread;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Forum;
using Cytavan.Models.User;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Pages.ForumPages
{
    [Authorize]
    [Route("/forum/thread/{ThreadId:long}/{CurrentPage:int?}")]
    public class ForumThread : ComponentBase
    {
        /// <summary>
        /// All posts of the thread, wrapped with their zero-based position; the position decides
        /// which post is rendered as the opening post.
        /// </summary>
        private ICollection<ForumPostViewModel> _posts { get; set; } = new List<ForumPostViewModel>();
        /// <summary>
        /// The slice of _posts shown on the current page, rebuilt by ChangePage.
        /// </summary>
        private ICollection<ForumPostViewModel> _postsDisplayed { get; set; } = new List<ForumPostViewModel>();
        /// <summary>
        /// Replaced by the live editor through the reference capture in BuildRenderTree, so
        /// OnEditClick reaches the rendered editor once the form has been drawn.
        /// </summary>
        private CytavanRichTextEditor _richTextEditor = new();

        /// <summary>
        /// Used as the element id of an empty span placed after the posts, so the page can be
        /// scrolled to that position.
        /// </summary>
        private const string _quoteAnchor = "quote";
        private string _searchValue = string.Empty;
        private int _pageCount = 1;
        private int _currentPage = 1;
        /// <summary>
        /// Id of the post being edited, set by OnEditClick and sent to EditPostAsync.
        /// </summary>
        private long _postId;

        private List<BreadcrumbItem> _threadsBreadcrumbItems = new();
        private ForumThreadDto _forumThread;
        private BannedFromForumOverlay _bannedFromForumOverlay;
        public ForumPostAddDto Model { get; set; } = new();

        private ForumThreadPostListDto _forumThreadWithPosts;
        /// <summary>
        /// Post chosen for quoting; while non-null, the editor shows a quote panel and a new post
        /// carries its id as QuoteId.
        /// </summary>
        private ForumPostDto? _currentQuote;
        /// <summary>
        /// When non-null, CreatePostAsync edits the post in _postId instead of creating a new one.
        /// </summary>
        private ForumPostEditDto? _editPost = null;

        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private NavigationManager _navigationManager { get; init; }

        [Inject]
        private IForumService _forumService { get; init; }

        [Inject]
        private IJSRuntime _jsRuntime { get; init; }

        [Parameter]
        public long ThreadId { get; set; }

        [Parameter]
        public int? CurrentPage { get; set; }

        [CascadingParameter(Name = "CurrentUser")]
        public UserDto? CurrentUser { get; set; }

        /// <summary>
        /// Set once InitializeContext has finished; until then the render shows a loading indicator
        /// in place of the posts.
        /// </summary>
        private bool _isContextInitialized { get; set; } = false;

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The optional route segment defaults to page 1, and _currentPage is updated before
            // the early return below.
            _currentPage = CurrentPage ?? 1;

            // Reloads only on first load or when the route points to another thread, so a
            // parameter change for the same thread does not fetch the thread again.
            if (_isContextInitialized && _forumThread?.Id == ThreadId)
                return;

            await InitializeContext();
        }

        private async Task CreatePostAsync()
        {
            // Returns without any message when there is no user or the content is blank or equal
            // to ForumConstants.EmptyText.
            if (!ValidateModel())
                return;

            IServiceResult<ForumPostDto> response;

            if (_editPost is not null)
            {
                // Only the content is copied into the edit DTO; OnEditClick has already set the
                // user id.
                _editPost.Content = Model?.Content;
                response = await _forumService.EditPostAsync(_postId, _editPost);
            }
            else
            {
                // A new post takes the author, thread and optional quote from the page state;
                // Model is the same object the editor writes its content into.
                Model.UserId = CurrentUser.Id;
                Model.ThreadId = _forumThread.Id;
                Model.QuoteId = _currentQuote?.Id;
                response = await _forumService.CreatePostAsync(_forumThread.Id, Model);
            }

            if (response.IsComplete)
            {
                // A Matomo event is recorded after either a successful edit or a successful new
                // post.
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryForum, MatomoEventConstants.EventActionCreatedPost);

                // This check runs after either path. With seven posts per page, a count that is a
                // multiple of 7 means the new post starts a new page: with 14 posts and _pageCount
                // 2, the new 15th post lands on page 3, so that page is opened.
                if (_posts.Count % 7 == 0)
                {
                    _pageCount++;
                }

                // forceLoad true reloads the whole app at that URL, so the new post is fetched
                // again rather than added to _posts locally.
                _navigationManager.NavigateTo($"forum/thread/{_forumThread.Id}/{_pageCount}", true);
            }
            else if (response.ErrorCode is not null)
            {
                // Maps the service error code to a location and property pair, which the overlay
                // then shows; when the call fails without an error code, nothing is shown.
                var (location, property) = ExceptionHelpers.MapExeptionMessageToFieldname(response.ErrorCode);
                await _bannedFromForumOverlay.OpenAsync(location, property);
            }
        }

        private bool ValidateModel()
        {
            // A missing user makes the model invalid even when content is present.
            var isModelValid = CurrentUser is not null;

            // Blank content or content equal to ForumConstants.EmptyText fails first; otherwise
            // the result is the user check above.
            return string.IsNullOrWhiteSpace(Model.Content) || Model.Content == ForumConstants.EmptyText
                ? false : isModelValid;
        }

        private async Task VoteOnPost(long postId, bool vote)
        {
            // Votes need a signed-in user; the result is not read and the post list is not
            // refreshed afterwards.
            if (CurrentUser is null)
                return;

            await _forumService.VoteOnPostAsync(postId, vote);
        }

        private async Task LoadForumPostsAsync()
        {
            // The whole thread comes back in one call, with every post, and paging is done on the
            // client.
            _forumThreadWithPosts = await _forumService.GetThreadAsync(ThreadId);
            // Copies the header fields into a ForumThreadDto for the breadcrumbs, the opening post
            // component and the closed-thread check.
            _forumThread = new()
            {
                Id = _forumThreadWithPosts.Id,
                Subject = _forumThreadWithPosts.Subject,
                CreationDate = _forumThreadWithPosts.CreationDate,
                PostCount = _forumThreadWithPosts.PostCount,
                ViewCount = _forumThreadWithPosts.ViewCount,
                IsAnnouncement = _forumThreadWithPosts.IsAnnouncement,
                IsSticky = _forumThreadWithPosts.IsSticky,
                IsClosed = _forumThreadWithPosts.IsClosed,
                Category = _forumThreadWithPosts.ForumCategory,
                Creator = _forumThreadWithPosts.Creator
            };

            // Each post and its quote, if any, is rewritten in place from BBCode to HTML, because
            // the render shows quote content as raw markup.
            _forumThreadWithPosts.Posts?.ForEach(p =>
            {
                p.Content = ClientHelpers.DecodeHTMLFromBBCode(p.Content);

                if (p.Quote is not null)
                    p.Quote.Content = ClientHelpers.DecodeHTMLFromBBCode(p.Quote?.Content);
            });

            // Both lists are cleared so a reload for another thread does not mix in old posts.
            _posts.Clear();
            _postsDisplayed.Clear();

            // When Posts is null, the lifted comparison with a null count is false, so no posts
            // are added.
            for (var i = 0; i < _forumThreadWithPosts.Posts?.Count; i++)
            {
                // The index i becomes the post number; index 0 is drawn as the opening post.
                _posts.Add(new ForumPostViewModel(_forumThreadWithPosts.Posts[i], i));
            }
        }

        private void OnQuoteClick(ForumPostDto quote)
        {
            _currentQuote = quote;
            // Re-renders so the editor shows the quote panel for the chosen post.
            StateHasChanged();
        }

        private async Task OnEditClick(ForumPostDto editPost)
        {
            // The post's content goes into Model and into the editor, so saving unchanged text
            // keeps the same content.
            Model.Content = editPost.Content;
            // Setting _editPost switches CreatePostAsync to the edit path until the page reloads.
            _editPost = new ForumPostEditDto() { UserId = CurrentUser.Id };
            // A null post content is passed to the editor as an empty string.
            await _richTextEditor.SetContentAsync(editPost.Content ?? "");
            _postId = editPost.Id;
            StateHasChanged();
        }

        /// <summary>
        /// The search text is URL-escaped; a null value becomes empty, and the search opens on the
        /// posts tab without a full reload.
        /// </summary>
        private void OnSearchClick() => _navigationManager.NavigateTo("/forum/search?s=" + Uri.EscapeDataString(_searchValue ?? string.Empty) + "&tab=posts", false);

        private void SearchKeyUp(KeyboardEventArgs args)
        {
            // Only the Enter key starts a search; other keys only update the bound value.
            if (args.Key != "Enter")
                return;

            OnSearchClick();
        }

        private async Task InitializeContext()
        {
            // _forumThread is set by this call, so it must run before PostCount and Category are
            // read below.
            await LoadForumPostsAsync();

            var numberOfPosts = _forumThread.PostCount;
            // Page count from the server's post count: 15 posts gives ceil(15 / 7) = 3. ChangePage
            // below replaces this value with the count returned by Pagination.
            _pageCount = (int)Math.Ceiling(numberOfPosts / 7d);

            // Home and forum links, the category link built from its id and name, and the thread
            // subject as the last, disabled item without a link.
            _threadsBreadcrumbItems = new List<BreadcrumbItem>()
            {
                new(_localizer["breadcrumb_home_lbl"], "/home", false),
                new(_localizer["layout_forum_lbl"], "/forum", false),
                new(_forumThread.Category?.Name ?? string.Empty, $"/forum/category/{_forumThread.Category?.Id}/{_forumThread.Category?.Name}", false),
                new(_forumThread.Subject ?? string.Empty, null, true)
            };

            // Slices the posts for the page taken from the route.
            ChangePage(_currentPage);

            _isContextInitialized = true;
            // Needed because this runs from a lifecycle method and the loading state must be
            // swapped for the posts.
            StateHasChanged();
        }

        /// <summary>
        /// Also used as the pagination control's SelectedChanged callback, so moving between pages
        /// only re-slices the posts already loaded.
        /// </summary>
        private void ChangePage(int page = 1)
        {
            // Seven posts per page; Pagination also returns the page count and the current page it
            // used, and both are stored so the pagination control matches the slice.
            _postsDisplayed = GeneralService.Pagination(_posts, page, 7, _posts.Count, out var pages, out var currentPage).ToList();
            _currentPage = currentPage;
            _pageCount = pages;
        }

        /// <summary>
        /// A post is editable only by its author, while it is younger than
        /// ForumConstants.TimeToEditPostInHours hours compared with UtcNow. With no user, the id
        /// comparison against null is false.
        /// </summary>
        private bool EditablePost(DateTime time, long userId) => time > DateTime.UtcNow.AddHours(-ForumConstants.TimeToEditPostInHours) && userId == CurrentUser?.Id;
        /// <summary>
        /// Returns to the category listing at the page number carried in the thread DTO, without a
        /// full reload.
        /// </summary>
        public void BackBtnClick() => _navigationManager.NavigateTo($"/forum/category/{_forumThread.Category?.Id}/{_forumThread.Category?.Name}?pg={_forumThreadWithPosts?.PageNumber}", false);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants, so Blazor's diff can match each element across
            // renders; a new element needs its own unused number.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "forum-posts-container");

            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.h2);
            builder.AddComponentParameter(4, "Class", "forum-posts-container__page-title");
            // The subject is null until the thread loads, so the title renders empty at first.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(6, _forumThread?.Subject)));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddComponentParameter(8, "Items", _threadsBreadcrumbItems);
            builder.AddComponentParameter(9, "Class", "forum-posts-container__hierarchy");
            // Each breadcrumb is rendered as a bold link; the last item has a null Href.
            builder.AddAttribute(10, "ItemTemplate", (RenderFragment<BreadcrumbItem>)(item => itemBuilder =>
            {
                itemBuilder.OpenComponent<MudLink>(11);
                itemBuilder.AddComponentParameter(12, "Href", item.Href);
                itemBuilder.AddComponentParameter(13, "Typo", Typo.subtitle1);
                itemBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    linkBuilder.OpenElement(15, "b");
                    linkBuilder.AddContent(16, item.Text);
                    linkBuilder.CloseElement();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.AddAttribute(17, "SeparatorTemplate", (RenderFragment)(separatorBuilder =>
            {
                separatorBuilder.OpenComponent<MudIcon>(18);
                separatorBuilder.AddComponentParameter(19, "Icon", "client-breadcrumb-separator-arrow-icon");
                separatorBuilder.AddComponentParameter(20, "Size", Size.Small);
                separatorBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The search bar is drawn before the loading check, so it is usable while the thread
            // loads.
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "forum-posts-container__search");
            builder.OpenComponent<ClientSearchBarInput<string>>(23);
            builder.AddComponentParameter(24, "Placeholder", (string)_localizer["forum_post_search_text"]);
            builder.AddComponentParameter(25, "OnSearchClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClick));
            builder.AddComponentParameter(26, "MaxLength", ForumConstants.ForumSearchMaxValue);
            builder.AddComponentParameter(27, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, SearchKeyUp));
            builder.AddComponentParameter(28, "Value", _searchValue);
            // Two-way binding: typed text is stored in _searchValue, which OnSearchClick reads.
            builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchValue = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Shows a loading indicator until InitializeContext has run and the thread is set.
            if (!_isContextInitialized || _forumThread is null)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "mt-12 py-13 forum-posts-container__loading");
                builder.OpenComponent<CytavanLoading>(32);
                builder.AddComponentParameter(33, "Size", 35);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                foreach (var post in _postsDisplayed)
                {
                    // Only the post at position 0 of the thread gets the opening post component,
                    // without vote, quote or edit callbacks.
                    if (post.Number == 0)
                    {
                        builder.OpenComponent<CytavanForumFirstPost>(34);
                        builder.AddComponentParameter(35, "Post", post.ForumPost);
                        builder.AddComponentParameter(36, "Thread", _forumThread);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<CytavanForumPost>(37);
                        builder.AddComponentParameter(38, "IsUserAuthorized", CurrentUser is not null);
                        builder.AddComponentParameter(39, "Post", post.ForumPost);
                        builder.AddComponentParameter(40, "OnQuoteButtonClicked", EventCallback.Factory.Create<ForumPostDto>(this, OnQuoteClick));
                        // The callback ignores its argument and edits the post captured by this
                        // loop iteration.
                        builder.AddComponentParameter(41, "OnEditButtonClicked", EventCallback.Factory.Create<ForumPostDto>(this, _ => OnEditClick(post.ForumPost)));
                        builder.AddComponentParameter(42, "Number", post.Number);
                        // The vote callback passes the post id with the vote value to VoteOnPost.
                        builder.AddComponentParameter(43, "OnVoteButtonClicked", EventCallback.Factory.Create<bool>(this, vote => VoteOnPost(post.ForumPost.Id, vote)));
                        builder.AddComponentParameter(44, "ThreadIsClosed", _forumThread.IsClosed);
                        // A post without a creator is checked against user id 0.
                        builder.AddComponentParameter(45, "IsPostEditable", EditablePost(post.ForumPost.CreationDate, post.ForumPost.Creator?.UserId ?? 0L));
                        builder.CloseComponent();
                    }
                }

                builder.OpenElement(46, "span");
                builder.AddAttribute(47, "id", _quoteAnchor);
                builder.CloseElement();

                // The pagination control is hidden when everything fits on one page.
                if (_pageCount > 1)
                {
                    builder.OpenComponent<MudPagination>(48);
                    builder.AddComponentParameter(49, "Rectangular", true);
                    builder.AddComponentParameter(50, "BoundaryCount", 3);
                    builder.AddComponentParameter(51, "Selected", _currentPage);
                    builder.AddComponentParameter(52, "MiddleCount", 3);
                    builder.AddComponentParameter(53, "Count", _pageCount);
                    builder.AddComponentParameter(54, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                    builder.AddComponentParameter(55, "BeforeIcon", "client-pagination-back-arrow-icon");
                    builder.AddComponentParameter(56, "NextIcon", "client-pagination-forward-arrow-icon");
                    builder.CloseComponent();
                }

                // Anonymous visitors get no reply form; signed-in users get either the closed
                // notice or the editor.
                if (CurrentUser is not null)
                {
                    // A closed thread shows a message and a back button in place of the editor.
                    if (_forumThread.IsClosed)
                    {
                        builder.OpenComponent<MudPaper>(57);
                        builder.AddComponentParameter(58, "Elevation", 0);
                        builder.AddComponentParameter(59, "Class", "forum-posts-container__message-form-not-auth");
                        builder.AddAttribute(60, "ChildContent", (RenderFragment)(closedBuilder =>
                        {
                            closedBuilder.OpenComponent<CytavanPlainText>(61);
                            closedBuilder.AddComponentParameter(62, "Typo", Typo.h3);
                            closedBuilder.AddComponentParameter(63, "Class", "forum-posts-container__message-form-not-auth__message");
                            closedBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(65, (string)_localizer["forum_thread_closed_txt"])));
                            closedBuilder.CloseComponent();

                            closedBuilder.OpenElement(66, "div");
                            closedBuilder.AddAttribute(67, "class", "d-flex flex-row align-center justify-center mb-2 forum-posts-container__message-form-not-auth__btns");
                            closedBuilder.OpenComponent<CytavanButton>(68);
                            closedBuilder.AddComponentParameter(69, "Text", (string)_localizer["general_back_btn"]);
                            closedBuilder.AddComponentParameter(70, "TextColor", "var(--tertiary-btn-color)");
                            closedBuilder.AddComponentParameter(71, "Variant", Variant.Outlined);
                            closedBuilder.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackBtnClick));
                            closedBuilder.AddComponentParameter(73, "Class", "mr-2");
                            closedBuilder.CloseComponent();
                            closedBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<MudPaper>(74);
                        builder.AddComponentParameter(75, "Elevation", 0);
                        builder.AddComponentParameter(76, "Class", "forum-posts-container__message-form");
                        builder.AddAttribute(77, "ChildContent", (RenderFragment)(formBuilder =>
                        {
                            formBuilder.OpenElement(78, "div");

                            formBuilder.OpenComponent<UserAvatar>(79);
                            formBuilder.AddComponentParameter(80, "AvatarUri", CurrentUser.AvatarUri);
                            formBuilder.AddComponentParameter(81, "AvatarFrameUri", CurrentUser.AvatarFrameUri);
                            formBuilder.AddComponentParameter(82, "SizeInPixels", 60d);
                            formBuilder.AddComponentParameter(83, "Class", "forum-posts-container__desktop-item mr-8");
                            formBuilder.CloseComponent();

                            formBuilder.OpenComponent<CytavanRichTextEditor>(84);
                            formBuilder.AddComponentParameter(85, "FileAttachmentEnabled", false);
                            formBuilder.AddComponentParameter(86, "IsChildContentVisible", _currentQuote is not null);
                            // Links are parsed only for users whose account type is not the
                            // default value.
                            formBuilder.AddComponentParameter(87, "ParseLinks", CurrentUser.AccountType != default);
                            formBuilder.AddComponentParameter(88, "Value", Model.Content);
                            formBuilder.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Content = value));
                            // The editor's child content is the quote panel; it renders nothing
                            // when no quote is selected.
                            formBuilder.AddAttribute(90, "ChildContent", (RenderFragment)(editorBuilder =>
                            {
                                if (_currentQuote is null)
                                    return;

                                editorBuilder.OpenComponent<MudPaper>(91);
                                editorBuilder.AddComponentParameter(92, "Elevation", 0);
                                editorBuilder.AddComponentParameter(93, "Class", "forum-posts-container__editor-quote");
                                editorBuilder.AddAttribute(94, "ChildContent", (RenderFragment)(quoteBuilder =>
                                {
                                    quoteBuilder.OpenElement(95, "a");
                                    quoteBuilder.AddAttribute(96, "class", "d-flex flex-row align-center justify-space-between");

                                    quoteBuilder.OpenElement(97, "div");
                                    quoteBuilder.AddAttribute(98, "class", "d-flex flex-row align-center");

                                    quoteBuilder.OpenElement(99, "div");
                                    quoteBuilder.AddAttribute(100, "class", "forum-posts-container__editor-quote__calendar-icon");
                                    quoteBuilder.CloseElement();

                                    quoteBuilder.OpenComponent<CytavanPlainText>(101);
                                    // The quote header shows the quoted post's date in short
                                    // format and its author's name.
                                    quoteBuilder.AddAttribute(102, "ChildContent", (RenderFragment)(dateBuilder => dateBuilder.AddContent(103, _currentQuote.CreationDate.ToShortDateString())));
                                    quoteBuilder.CloseComponent();

                                    quoteBuilder.OpenComponent<CytavanPlainText>(104);
                                    quoteBuilder.AddComponentParameter(105, "Class", "forum-posts-container__editor-quote__creator");
                                    quoteBuilder.AddAttribute(106, "ChildContent", (RenderFragment)(creatorBuilder =>
                                    {
                                        creatorBuilder.AddContent(107, _currentQuote.Creator?.Username);
                                        creatorBuilder.AddContent(108, " ");
                                        creatorBuilder.AddContent(109, (string)_localizer["forum_post_quote_said_word"]);
                                    }));
                                    quoteBuilder.CloseComponent();

                                    quoteBuilder.CloseElement();

                                    quoteBuilder.OpenComponent<MudIconButton>(110);
                                    quoteBuilder.AddComponentParameter(111, "Icon", "close-svg");
                                    quoteBuilder.AddComponentParameter(112, "Class", "forum-posts-container__editor-quote__close-icon");
                                    // Clearing the quote hides the panel and also drops QuoteId
                                    // from the next new post; the EventCallback triggers the
                                    // re-render.
                                    quoteBuilder.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _currentQuote = null; }));
                                    quoteBuilder.CloseComponent();

                                    quoteBuilder.CloseElement();

                                    quoteBuilder.OpenComponent<MudDivider>(114);
                                    quoteBuilder.AddComponentParameter(115, "Class", "mb-4 mt-2");
                                    quoteBuilder.CloseComponent();

                                    if (_currentQuote.Content is not null)
                                    {
                                        quoteBuilder.OpenComponent<CytavanPlainText>(116);
                                        // The quote content was decoded to HTML in
                                        // LoadForumPostsAsync and is written as raw markup.
                                        quoteBuilder.AddAttribute(117, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(118, (MarkupString)_currentQuote.Content)));
                                        quoteBuilder.CloseComponent();
                                    }
                                }));
                                editorBuilder.CloseComponent();
                            }));
                            // Captures the rendered editor into _richTextEditor so OnEditClick can
                            // set its content.
                            formBuilder.AddComponentReferenceCapture(119, value => _richTextEditor = (CytavanRichTextEditor)value);
                            formBuilder.CloseComponent();

                            formBuilder.CloseElement();

                            formBuilder.OpenElement(120, "div");
                            formBuilder.AddAttribute(121, "class", "d-flex flex-row align-center justify-end forum-posts-container__message-form__btns");

                            formBuilder.OpenComponent<CytavanButton>(122);
                            formBuilder.AddComponentParameter(123, "Text", (string)_localizer["general_back_btn"]);
                            formBuilder.AddComponentParameter(124, "TextColor", "var(--tertiary-btn-color)");
                            formBuilder.AddComponentParameter(125, "Variant", Variant.Outlined);
                            formBuilder.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackBtnClick));
                            formBuilder.AddComponentParameter(127, "Class", "mr-2");
                            formBuilder.CloseComponent();

                            formBuilder.OpenComponent<CytavanButton>(128);
                            formBuilder.AddComponentParameter(129, "Text", (string)_localizer["general_comment_btn"]);
                            formBuilder.AddComponentParameter(130, "TextColor", "var(--primary-btn-color)");
                            formBuilder.AddComponentParameter(131, "Color", Color.Primary);
                            formBuilder.AddComponentParameter(132, "Variant", Variant.Filled);
                            formBuilder.AddComponentParameter(133, "Padding", "6px 40px");
                            formBuilder.AddComponentParameter(134, "Class", "ml-2");
                            // Both creating and saving an edit go through CreatePostAsync, which
                            // picks the path from _editPost.
                            formBuilder.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreatePostAsync));
                            formBuilder.CloseComponent();

                            formBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
            }

            builder.CloseElement();

            // The overlay is rendered on every pass, outside the container, so its captured
            // reference exists when CreatePostAsync needs it for an error.
            builder.OpenComponent<BannedFromForumOverlay>(136);
            // The current URL is passed so the overlay can return to this page.
            builder.AddComponentParameter(137, "ReturnUrl", _navigationManager.Uri);
            builder.AddComponentReferenceCapture(138, value => _bannedFromForumOverlay = (BannedFromForumOverlay)value);
            builder.CloseComponent();
        }
    }
}
