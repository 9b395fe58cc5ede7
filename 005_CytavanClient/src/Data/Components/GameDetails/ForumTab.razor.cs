/*
 * Shows a game's forum for one category as a tab. It loads the category's threads from the forum
 * service, shows them five per page, and switches between the thread list, a new-thread form and a
 * single thread's posts. A parameter change triggers a reload only when CategoryId differs from
 * the last loaded one, and a flag hides the list until that load finishes. The navigation methods
 * change _state and ask for a render. BuildRenderTree always draws the control bar, then picks one
 * body from _state. Creating a thread reloads the list before opening that thread's posts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Forum;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.ForumThread;
using Cytavan.Models.Forum;
using Cytavan.Models.Extensions;

namespace Cytavan.Client.Data.Components.GameDetails;

public class ForumTab : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each element this component renders. The same token is
    /// also written literally inside the size toggle's icon markup, so both must change together.
    /// </summary>
    private const string ScopeAttribute = "b-530yq50u5b";

    /// <summary>
    /// False while InitializeForumAsync runs after a category change; until it is true again,
    /// BuildRenderTree shows neither the list nor the empty block.
    /// </summary>
    private bool _isContextInitialized;
    /// <summary>
    /// The category last loaded. It starts null, so the first parameter set always loads, because
    /// CategoryId is a non-nullable long.
    /// </summary>
    private long? _lastCategoryId;

    [Inject]
    private IForumService _forumService { get; init; } = null!;

    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    [Parameter]
    public long CategoryId { get; set; }

    [Parameter]
    public bool LeftPanelCollapsed { get; set; }

    [Parameter]
    public EventCallback ContentSizeToggle { get; set; }

    /// <summary>
    /// Selects which body BuildRenderTree renders below the control bar.
    /// </summary>
    private ForumDisplayState _state = ForumDisplayState.Threads;
    private int _currentPage = 1;
    private int _pageCount = 1;
    /// <summary>
    /// The thread whose posts are shown in the Posts state; set by GoToPost.
    /// </summary>
    private long? _threadId;
    /// <summary>
    /// The full list for the category; _threadsDisplayList holds only the current page's slice of
    /// it.
    /// </summary>
    private List<ForumThreadDto> _threads = [];
    private List<ForumThreadDto> _threadsDisplayList = [];

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Parent re-renders can pass the same CategoryId again; skipping them avoids refetching
        // the threads and resetting to page one.
        if (_lastCategoryId == CategoryId)
            return;

        _lastCategoryId = CategoryId;
        _isContextInitialized = false;

        await InitializeForumAsync();

        _isContextInitialized = true;
    }

    private async Task InitializeForumAsync()
    {
        // Zero or negative ids are not fetched. The list is emptied and ChangePage still runs, so
        // the page slice and counts reset.
        if (CategoryId <= 0)
        {
            _threads = [];
            await ChangePage();
            return;
        }

        _threads = await _forumService.GetCategoryAsync(CategoryId);

        // Each last-post preview is converted from BBCode to HTML, and its line breaks become
        // spaces so it reads as one line. Threads without last-post details are left unchanged.
        _threads.ForEach(forumThread =>
        {
            if (forumThread.LastPostDetails != null)
                forumThread.LastPostDetails.Text = forumThread.LastPostDetails.Text.DecodeHTMLFromBBCode()?.Replace("<br>", " ");
        });

        // Five threads per page, rounding up: 12 threads give 12 / 5.0 = 2.4, so 3 pages.
        // ChangePage then sets _pageCount again from the pagination result.
        _pageCount = (int)Math.Ceiling(_threads.Count / 5.0);

        // Called without an argument this goes to page 1, so a reload always starts on the first
        // page.
        await ChangePage();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Takes a 1-based page number. It is used both for reloads and as the MudPagination
    /// SelectedChanged handler. Its page size of 5 must match the divisor used in
    /// InitializeForumAsync.
    /// </summary>
    private async Task ChangePage(int page = 1)
    {
        _threadsDisplayList = _threads
            .Pagination(
                pageNumber: page,
                pageSize: 5,
                rowCount: _threads.Count,
                pageCount: out int totalPages,
                currentPage: out int currentPage)
            .ToList();

        // The counts reported by the pagination helper replace the stored ones, so the pager
        // matches what was actually sliced.
        _pageCount = totalPages;
        _currentPage = currentPage;

        await InvokeAsync(StateHasChanged);
    }

    private async Task GoToNewThread()
    {
        _state = ForumDisplayState.NewThread;
        await InvokeAsync(StateHasChanged);
    }

    private async Task BackToForumList()
    {
        _state = ForumDisplayState.Threads;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Reloads first so the new thread is in the list when the user goes back, then opens its
    /// posts.
    /// </summary>
    private async Task HandleThreadCreatedAsync(long threadId)
    {
        await InitializeForumAsync();
        await GoToPost(threadId);
    }

    private async Task GoToPost(long threadId)
    {
        // Set before the state so the Posts branch in BuildRenderTree finds a thread id.
        _threadId = threadId;
        _state = ForumDisplayState.Posts;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match elements between renders; the
    /// thread loop reuses the same numbers for every item. The control bar is drawn in every state.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "forum-header-root");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "forum-controls-bar");
        builder.AddAttribute(5, ScopeAttribute);

        builder.OpenComponent<CytavanButton>(6);
        builder.AddComponentParameter(7, "Class", "forum-controls-bar__back-btn");
        builder.AddComponentParameter(8, "IconClass", "forum-controls-bar__back-icon");
        builder.AddComponentParameter(9, "Variant", Variant.Outlined);
        builder.AddComponentParameter(10, "Padding", "8px");
        builder.AddComponentParameter(11, "IsClient", true);
        // The back button only leads somewhere outside the thread list, so it is disabled there.
        builder.AddComponentParameter(12, "Disabled", _state == ForumDisplayState.Threads);
        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToForumList));
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n        ");

        builder.OpenComponent<CytavanButton>(15);
        builder.AddComponentParameter(16, "Text", (string)_localizer["forum_new_thread_btn"]);
        builder.AddComponentParameter(17, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(18, "Color", Color.Primary);
        builder.AddComponentParameter(19, "Variant", Variant.Filled);
        builder.AddComponentParameter(20, "IsClient", true);
        builder.AddComponentParameter(21, "IconClass", "plus-icon");
        builder.AddComponentParameter(22, "DivClass", "game-page-btn-container");
        builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToNewThread));
        builder.CloseComponent();
        builder.AddMarkupContent(24, "\r\n        ");

        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "type", "button");
        // The class and aria label follow LeftPanelCollapsed, while the click only forwards to the
        // parent's ContentSizeToggle callback.
        builder.AddAttribute(27, "class", "content-size-toggle content-size-toggle--inline " + (LeftPanelCollapsed ? "content-size-toggle--collapse" : "content-size-toggle--expand"));
        builder.AddAttribute(28, "aria-label", (string)_localizer[LeftPanelCollapsed ? "home_page_drawer_button_collapse" : "home_page_drawer_button_expand"]);
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ContentSizeToggle));
        builder.AddAttribute(30, ScopeAttribute);
        builder.AddMarkupContent(31, "<span class=\"content-size-toggle__icon\" aria-hidden=\"true\" b-530yq50u5b><span class=\"content-size-toggle__arrow content-size-toggle__arrow--top-left\" b-530yq50u5b></span>\r\n                <span class=\"content-size-toggle__arrow content-size-toggle__arrow--top-right\" b-530yq50u5b></span>\r\n                <span class=\"content-size-toggle__arrow content-size-toggle__arrow--bottom-left\" b-530yq50u5b></span>\r\n                <span class=\"content-size-toggle__arrow content-size-toggle__arrow--bottom-right\" b-530yq50u5b></span></span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // The new-thread form replaces the list. When the form reports a created id,
        // HandleThreadCreatedAsync reloads the list and opens that thread.
        if (_state == ForumDisplayState.NewThread)
        {
            builder.OpenComponent<ForumCreateThread>(32);
            builder.AddComponentParameter(33, "CategoryId", CategoryId);
            builder.AddComponentParameter(34, "OnThreadCreated", EventCallback.Factory.Create<long>(this, HandleThreadCreatedAsync));
            builder.CloseComponent();
            return;
        }

        // The Posts state without a thread id falls through and shows the list instead.
        if (_state == ForumDisplayState.Posts && _threadId.HasValue)
        {
            builder.OpenComponent<ForumPostList>(35);
            builder.AddComponentParameter(36, "ThreadId", _threadId.Value);
            builder.CloseComponent();
            return;
        }

        // During a category load only the control bar is shown, so neither the empty block nor
        // stale threads appear before the fetch ends.
        if (!_isContextInitialized)
            return;

        // An empty current page shows the localized empty-state block; this includes a category id
        // of zero or below. Its strings are wrapped in MarkupString and so are rendered as HTML.
        if (_threadsDisplayList.Count == 0)
        {
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "forum-empty-block-wrapper");
            builder.AddAttribute(39, ScopeAttribute);
            builder.OpenComponent<MudPaper>(40);
            builder.AddComponentParameter(41, "Elevation", 0);
            builder.AddComponentParameter(42, "Class", "game-details-empty-block");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<CytavanPlainText>(44);
                paperBuilder.AddComponentParameter(45, "Typo", Typo.h3);
                paperBuilder.AddComponentParameter(46, "Class", "game-details-empty-block__title");
                paperBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(48, new MarkupString(_localizer["forum_no_threads_txt"]));
                }));
                paperBuilder.CloseComponent();
                paperBuilder.AddMarkupContent(49, "\r\n                ");
                paperBuilder.OpenComponent<CytavanPlainText>(50);
                paperBuilder.AddComponentParameter(51, "Class", "game-details-empty-block__text");
                paperBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(53, new MarkupString(_localizer["forum_no_threads_instruction_text"]));
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        foreach (var forumThread in _threadsDisplayList)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "forum-thread-item-wrapper");
            builder.AddAttribute(56, ScopeAttribute);
            builder.OpenComponent<CytavanForumThread>(57);
            builder.AddComponentParameter(58, "Thread", forumThread);
            // The lambda captures this iteration's thread, so each item opens its own posts.
            builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create(this, () => GoToPost(forumThread.Id)));
            builder.AddComponentParameter(60, "MaskLink", true);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The pager appears only when there is more than one page; picking a page calls ChangePage
        // with that number.
        if (_pageCount > 1)
        {
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "forum-pagination");
            builder.AddAttribute(63, ScopeAttribute);
            builder.OpenComponent<MudPagination>(64);
            builder.AddComponentParameter(65, "Rectangular", true);
            builder.AddComponentParameter(66, "BoundaryCount", 3);
            builder.AddComponentParameter(67, "Selected", _currentPage);
            builder.AddComponentParameter(68, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
            builder.AddComponentParameter(69, "MiddleCount", 3);
            builder.AddComponentParameter(70, "Count", _pageCount);
            builder.AddComponentParameter(71, "BeforeIcon", "client-pagination-back-arrow-icon");
            builder.AddComponentParameter(72, "NextIcon", "client-pagination-forward-arrow-icon");
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
