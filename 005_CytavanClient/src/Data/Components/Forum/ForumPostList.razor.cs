/*
 * Shows one forum thread as a paged list of posts, with a reply form for signed-in users. When the
 * thread id parameter changes, the component clears all per-thread state, loads the thread through
 * the forum service, passes each post's content through the BBCode helper, and wraps each post
 * with its position in the thread. It shows seven posts per page. The render tree is built by
 * hand. The reply button runs CreatePostAsync, which either creates a post or saves an edit chosen
 * earlier through OnEditForumPostClick. On success it reloads the thread and shows the last page;
 * on an error code it opens the overlay whose reference is captured during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.ForumThread;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Extensions;
using Cytavan.Models.Forum;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Forum;

public class ForumPostList : ComponentBase
{
    /// <summary>
    /// The rendered editor replaces this instance through the reference capture in
    /// RenderMessageForm; CreatePostAsync and OnEditForumPostClick then set its content through
    /// that reference.
    /// </summary>
    private CytavanRichTextEditor _richTextEditor = new();
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it is set only after the
    /// first render.
    /// </summary>
    private BannedFromForumOverlay _bannedFromForumOverlay = null!;

    private const string _quoteAnchor = "quote";

    [Parameter] public long ThreadId { get; set; }
    [CascadingParameter(Name = "CurrentUser")] public UserDto? CurrentUser { get; set; }
    [Inject] private NavigationManager _navManager { get; init; } = null!;
    [Inject] private IForumService _forumService { get; init; } = null!;
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;

    /// <summary>
    /// The whole thread as loaded, in service order, while _postsDisplayed holds only the slice for
    /// the current page.
    /// </summary>
    private List<ForumPostViewModel> _posts = new();
    private List<ForumPostViewModel> _postsDisplayed = new();
    private ForumThreadDto? _forumThread;
    private int _threadPageCount = 1;
    private int _threadCurrentPage = 1;

    private ForumPostAddDto _threadPostModel = new();
    private ForumPostDto? _currentQuote;
    private ForumPostEditDto? _editPost;
    /// <summary>
    /// Id of the post being edited, or 0 when the form creates a new post.
    /// </summary>
    private long _postId;

    /// <summary>
    /// Null at first, so the first parameter set always loads; after that it records which thread
    /// the current state belongs to.
    /// </summary>
    private long? _loadedThreadId;
    private bool _isThreadContextInitialized;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Parameters are set again on every parent render, so the thread is reloaded only when the
        // id actually changes.
        if (_loadedThreadId == ThreadId)
            return;

        _loadedThreadId = ThreadId;
        // Reset comes first so that posts, quotes and edits from the previous thread never show
        // while the new one loads; the cleared flag brings back the spinner.
        ResetThreadContext();
        await InitializeThreadContextAsync();
    }

    private void ResetThreadContext()
    {
        _forumThread = null;
        _currentQuote = null;
        _editPost = null;
        _postId = 0;
        _posts = [];
        _postsDisplayed = [];
        _isThreadContextInitialized = false;
        _threadPageCount = 1;
        _threadCurrentPage = 1;
        _threadPostModel = new ForumPostAddDto();
    }

    private async Task InitializeThreadContextAsync()
    {
        // A zero or negative id leaves the reset state in place, so the loading spinner stays up.
        if (ThreadId <= 0)
            return;

        await LoadForumPostsAsync();

        var totalPosts = _forumThread?.PostCount ?? 0;
        // The page count comes from the thread's PostCount, for example 15 posts give ceil(15 /
        // 7.0) = 3. ChangeThreadPage then replaces it with the figure that Pagination returns for
        // the loaded list.
        _threadPageCount = (int)Math.Ceiling(totalPosts / 7.0);

        ChangeThreadPage(_threadCurrentPage);
        _isThreadContextInitialized = true;
        // InvokeAsync runs StateHasChanged on the renderer's dispatcher after the awaits above.
        await InvokeAsync(StateHasChanged);
    }

    private async Task LoadForumPostsAsync()
    {
        var result = await _forumService.GetThreadAsync(ThreadId);

        _forumThread = new ForumThreadDto
        {
            Id = result.Id,
            Subject = result.Subject,
            CreationDate = result.CreationDate,
            PostCount = result.PostCount,
            ViewCount = result.ViewCount,
            IsAnnouncement = result.IsAnnouncement,
            IsSticky = result.IsSticky,
            IsClosed = result.IsClosed,
            Category = result.ForumCategory,
            Creator = result.Creator,
        };

        // Each post's content, and its quote's content, is run through the helper in place before
        // wrapping, so the quote panel and post components receive the converted text.
        result.Posts?.ForEach(p =>
        {
            p.Content = ClientHelpers.DecodeHTMLFromBBCode(p.Content);
            if (p.Quote != null)
            {
                p.Quote.Content = ClientHelpers.DecodeHTMLFromBBCode(p.Quote.Content);
            }
        });

        _posts.Clear();
        _postsDisplayed.Clear();
        // When Posts is null, the comparison with a null count is false and the loop never runs,
        // leaving both lists empty.
        for (var i = 0; i < result.Posts?.Count; i++)
        {
            // The index becomes Number, and Number 0 makes BuildRenderTree use the first-post
            // component.
            _posts.Add(new ForumPostViewModel(result.Posts[i], i));
        }
    }

    private void ChangeThreadPage(int page = 1)
    {
        // Pagination works on the loaded list with seven items per page; its out values replace
        // the stored current page and page count, so these two fields follow whatever page it
        // settles on.
        _postsDisplayed = _posts.Pagination(
                page,
                7,
                _posts.Count,
                out var totalPages,
                out var currentPage)
            .ToList();
        _threadCurrentPage = currentPage;
        _threadPageCount = totalPages;
    }

    private async Task CreatePostAsync()
    {
        // Without content, a loaded thread or a signed-in user, the click does nothing.
        if (!ValidatePostModel() || _forumThread == null || CurrentUser == null)
            return;

        // Edit mode applies only when OnEditForumPostClick set _editPost: the editor text goes
        // into the edit DTO. Otherwise the add model gets the user, the thread and the quoted
        // post's id, or null when no quote is selected.
        if (_editPost != null)
        {
            _editPost.Content = _threadPostModel.Content;
        }
        else
        {
            _threadPostModel.UserId = CurrentUser.Id;
            _threadPostModel.ThreadId = _forumThread.Id;
            _threadPostModel.QuoteId = _currentQuote?.Id;
        }

        // Edits are sent with _postId, the id saved when editing began.
        var result = _editPost != null
            ? await _forumService.EditPostAsync(_postId, _editPost)
            : await _forumService.CreatePostAsync(_forumThread.Id, _threadPostModel);

        if (result.IsComplete)
        {
            // The same tracking action is sent after a successful create and after a successful
            // edit.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryForum, MatomoEventConstants.EventActionCreatedPost);
            await LoadForumPostsAsync();
            var totalPosts = _forumThread?.PostCount ?? 0;
            _threadPageCount = (int)Math.Ceiling(totalPosts / 7.0);
            // After the reload the view jumps to the last page by PostCount, for example page 3
            // for 15 posts, so a new reply shows up.
            _threadCurrentPage = _threadPageCount;
            ChangeThreadPage(_threadCurrentPage);

            // Quote, edit mode and editor text are all cleared, so the next submit creates a new,
            // unquoted post.
            _currentQuote = null;
            _editPost = null;
            _postId = 0;
            _threadPostModel.Content = string.Empty;
            await _richTextEditor.SetContentAsync(string.Empty);
            await InvokeAsync(StateHasChanged);
        }
        else if (result.ErrorCode != null)
        {
            // The service's error code is mapped to a title and message pair, which is shown in
            // the overlay.
            var (errorTitle, errorMessage) = ExceptionHelpers.MapExeptionMessageToFieldname(result.ErrorCode);
            await _bannedFromForumOverlay.OpenAsync(errorTitle, errorMessage);
        }
    }

    private bool ValidatePostModel()
    {
        if (CurrentUser == null)
            return false;

        // Content that is blank, or that equals the editor's ForumConstants.EmptyText value,
        // counts as empty.
        if (string.IsNullOrWhiteSpace(_threadPostModel.Content) || 
            _threadPostModel.Content == ForumConstants.EmptyText)
            return false;

        return true;
    }

    private async Task VoteOnPost(long postId, bool vote)
    {
        if (CurrentUser == null)
            return;

        // No reload follows the vote, so the posts on screen keep the data from the last load.
        await _forumService.VoteOnPostAsync(postId, vote);
    }

    private void OnQuoteClick(ForumPostDto quote)
    {
        // Setting the quote makes RenderMessageForm show the quote panel above the editor, and the
        // next created post carries its id.
        _currentQuote = quote;

        StateHasChanged();
    }

    private async Task OnEditForumPostClick(ForumPostDto editPost)
    {
        // The text is placed in both the model and the editor. The edit DTO holds only the user id
        // until CreatePostAsync copies the content into it.
        _threadPostModel.Content = editPost.Content;
        _editPost = new ForumPostEditDto() { UserId = CurrentUser!.Id };
        await _richTextEditor.SetContentAsync(editPost.Content ?? string.Empty);
        _postId = editPost.Id;

        StateHasChanged();
    }

    private bool EditablePost(DateTime time, long userId)
    {
        // Only the author can edit, and only while the post's creation time is later than the
        // cutoff of TimeToEditPostInHours before now in UTC. A post at exactly the cutoff fails
        // the strict comparison. A post with no creator is passed in as user id 0.
        if (CurrentUser != null && time > DateTime.UtcNow.AddHours(-ForumConstants.TimeToEditPostInHours))
            return userId == CurrentUser.Id;
        
        return false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, so the renderer can match elements across renders
        // when diffing.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "forum-post-list");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "forum-posts-container");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h2);
        builder.AddComponentParameter(6, "Class", "forum-posts-container__page-title");
        // The title is rendered even while loading; with no thread loaded its subject is null and
        // nothing shows.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(0, _forumThread?.Subject)));
        builder.CloseComponent();

        // The spinner shows until InitializeThreadContextAsync finishes, and also when no thread
        // has been loaded.
        if (!_isThreadContextInitialized || _forumThread == null)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "py-13 forum-posts-container__loading");
            builder.OpenComponent<CytavanLoading>(10);
            builder.AddComponentParameter(11, "Size", 35);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "forum-posts-scroll");

            foreach (var post in _postsDisplayed)
            {
                if (post.Number == 0)
                {
                    builder.OpenComponent<CytavanForumFirstPost>(14);
                    builder.AddComponentParameter(15, "Post", post.ForumPost);
                    builder.AddComponentParameter(16, "Thread", _forumThread);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<CytavanForumPost>(17);
                    builder.AddComponentParameter(18, "IsUserAuthorized", CurrentUser != null);
                    builder.AddComponentParameter(19, "Post", post.ForumPost);
                    builder.AddComponentParameter(20, "OnQuoteButtonClicked",
                        EventCallback.Factory.Create<ForumPostDto>(this, OnQuoteClick));
                    // The lambda uses the post from this loop pass and ignores the callback
                    // argument, so each button edits its own post.
                    builder.AddComponentParameter(21, "OnEditButtonClicked",
                        EventCallback.Factory.Create<ForumPostDto>(this, _ => OnEditForumPostClick(post.ForumPost)));
                    builder.AddComponentParameter(22, "Number", post.Number);
                    builder.AddComponentParameter(23, "OnVoteButtonClicked",
                        EventCallback.Factory.Create<bool>(this, vote => VoteOnPost(post.ForumPost.Id, vote)));
                    builder.AddComponentParameter(24, "ThreadIsClosed", _forumThread.IsClosed);
                    builder.AddComponentParameter(25, "IsPostEditable",
                        EditablePost(post.ForumPost.CreationDate, post.ForumPost.Creator?.UserId ?? 0));
                    builder.CloseComponent();
                }
            }

            // An empty span with the _quoteAnchor id, placed between the posts and the form.
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "id", _quoteAnchor);
            builder.CloseElement();

            // Anonymous visitors get neither a form nor a notice; signed-in users get the closed
            // notice instead of the form when the thread is closed.
            if (CurrentUser != null)
            {
                if (_forumThread.IsClosed)
                {
                    builder.OpenComponent<MudPaper>(28);
                    builder.AddComponentParameter(29, "Elevation", 0);
                    builder.AddComponentParameter(30, "Class", "forum-posts-container__message-form-not-auth");
                    builder.AddAttribute(31, "ChildContent", (RenderFragment)RenderClosedThreadNotice);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<MudPaper>(32);
                    builder.AddComponentParameter(33, "Elevation", 0);
                    builder.AddComponentParameter(34, "Class", "forum-posts-container__message-form");
                    builder.AddAttribute(35, "ChildContent", (RenderFragment)RenderMessageForm);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();

            // The pager appears only when there is more than one page; choosing a page calls
            // ChangeThreadPage, which only re-slices the loaded list without reloading.
            if (_threadPageCount > 1)
            {
                builder.OpenComponent<MudPagination>(36);
                builder.AddComponentParameter(37, "Rectangular", true);
                builder.AddComponentParameter(38, "BoundaryCount", 3);
                builder.AddComponentParameter(39, "Selected", _threadCurrentPage);
                builder.AddComponentParameter(40, "MiddleCount", 3);
                builder.AddComponentParameter(41, "Count", _threadPageCount);
                builder.AddComponentParameter(42, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangeThreadPage));
                builder.AddComponentParameter(43, "BeforeIcon", "client-pagination-back-arrow-icon");
                builder.AddComponentParameter(44, "NextIcon", "client-pagination-forward-arrow-icon");
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
        builder.CloseElement();

        // The overlay is outside the loading branch, so it renders in every state and its
        // reference exists once the first render is done.
        builder.OpenComponent<BannedFromForumOverlay>(45);
        builder.AddComponentParameter(46, "ReturnUrl", _navManager.Uri);
        builder.AddComponentReferenceCapture(47, overlay => _bannedFromForumOverlay = (BannedFromForumOverlay)overlay);
        builder.CloseComponent();
    }

    private void RenderClosedThreadNotice(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h3);
        builder.AddComponentParameter(2, "Class", "forum-posts-container__message-form-not-auth-message");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, _localizer["forum_thread_closed_txt"].Value)));
        builder.CloseComponent();
    }

    private void RenderMessageForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<CytavanRichTextEditor>(1);
        builder.AddComponentParameter(2, "FileAttachmentEnabled", false);
        builder.AddComponentParameter(3, "IsChildContentVisible", _currentQuote != null);
        // Links are parsed only when the user's AccountType differs from its type's default value.
        // The null-forgiving operator holds because this fragment renders only inside the
        // CurrentUser != null branch.
        builder.AddComponentParameter(4, "ParseLinks", CurrentUser!.AccountType != default);
        builder.AddComponentParameter(5, "Value", _threadPostModel.Content);
        // Keeps the model in step with the editor, since validation and CreatePostAsync read
        // _threadPostModel.Content and not the editor.
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            _threadPostModel.Content = value;
        }));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderEditorQuote);
        builder.AddComponentReferenceCapture(8, editor => _richTextEditor = (CytavanRichTextEditor)editor);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex flex-row align-center justify-end forum-posts-container__message-form__btns");
        builder.OpenComponent<CytavanButton>(11);
        builder.AddComponentParameter(12, "Text", _localizer["general_comment_btn"].Value);
        builder.AddComponentParameter(13, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(14, "Color", Color.Primary);
        builder.AddComponentParameter(15, "Variant", Variant.Filled);
        builder.AddComponentParameter(16, "Padding", "6px 40px");
        builder.AddComponentParameter(17, "Class", "ml-2");
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreatePostAsync));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderEditorQuote(RenderTreeBuilder builder)
    {
        // With no quote selected the child content is empty, matching IsChildContentVisible being
        // false.
        if (_currentQuote == null)
            return;

        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "forum-posts-container__editor-quote");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderQuoteContent);
        builder.CloseComponent();
    }

    private void RenderQuoteContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "d-flex flex-row align-center justify-space-between");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex flex-row align-center");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "forum-posts-container__editor-quote__calendar-icon");
        builder.CloseElement();

        builder.OpenComponent<CytavanPlainText>(6);
        // The quoted post's date is formatted with the current culture's short date pattern.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(date => date.AddContent(0, _currentQuote!.CreationDate.ToShortDateString())));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Class", "forum-posts-container__editor-quote__creator");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(creator =>
        {
            // A quote with no creator shows just the localized word after a space.
            creator.AddContent(0, _currentQuote!.Creator?.Username);
            creator.AddContent(1, " ");
            creator.AddContent(2, _localizer["forum_post_quote_said_word"].Value);
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudIconButton>(11);
        builder.AddComponentParameter(12, "Icon", "close-svg");
        builder.AddComponentParameter(13, "Class", "forum-posts-container__editor-quote__close-icon");
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            // Closing the panel clears the quote, so a post sent afterwards carries a null
            // QuoteId.
            _currentQuote = null;
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudDivider>(15);
        builder.AddComponentParameter(16, "Class", "mb-4 mt-2");
        builder.CloseComponent();

        if (_currentQuote?.Content != null)
        {
            builder.OpenComponent<CytavanPlainText>(17);
            // Wrapping the content in MarkupString makes Blazor insert it as markup instead of
            // escaped text.
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(0, new MarkupString(_currentQuote!.Content))));
            builder.CloseComponent();
        }
    }
}
