/*
 * Searches the forum once for threads matching SearchValue and shows the results five per page.
 * InitializeContext loads the results, turns each last-post preview from BBCode into HTML with
 * line breaks flattened, and then calls ChangePage, which fills _threadDisplayList and the pager
 * fields that BuildRenderTree reads. The render tree is written by hand. It shows a loading
 * indicator, then either an empty-result panel or the thread list with optional pagination, and
 * the last two end with a back button to /forum.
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

namespace Cytavan.Client.Data.Components.Forum;

public class ForumSearchThreadsTab : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each element this class creates itself, so the scoped
    /// stylesheet rules match them; elements inside child components do not get it from here.
    /// </summary>
    private const string CssScope = "b-562bwcneit";

    [Parameter]
    public string SearchValue { get; set; } = string.Empty;
    
    private int _pageCount = 1;
    private int _currentPage = 1;

    private bool _isContextInitialized { get; set; }
    private bool _noItemsMatch;

    private List<ForumSearchDto> _threads = [];
    private List<ForumSearchDto> _threadDisplayList = [];
    
    [Inject]
    private IForumService _forumService { get; init; } = null!;
    
    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;
    
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // The search runs only once, so a SearchValue that changes after the first load does not
        // trigger another query.
        if (_isContextInitialized)
            return;
        
        await InitializeContext();
    }

    private async Task InitializeContext()
    {
        _threads = await _forumService.SearchForumAsync(SearchValue, "threads");
        _noItemsMatch = _threads.Count == 0;
        // Edits the returned DTOs in place; a null preview text stays null because of the
        // null-conditional Replace.
        _threads.ForEach(th => th.Thread.LastPostDetails.Text = ClientHelpers.DecodeHTMLFromBBCode(th.Thread.LastPostDetails.Text)?.Replace("<br>", " "));
        // For example, 12 results give Ceiling(12 / 5.0) = 3 pages and 0 results give 0;
        // ChangePage then overwrites this with the helper's own count.
        _pageCount = (int)Math.Ceiling(_threads.Count / (double)5);
        ChangePage(1);
        
        _isContextInitialized = true;
        // Needed so the loading branch is replaced by the results once the async load finishes.
        StateHasChanged();
    }

    private void ChangePage(int page = 1)
    {
        // Both out values replace the fields, so the pager always shows the page and count that
        // Pagination settled on, not the requested ones.
        _threadDisplayList = GeneralService.Pagination(_threads, page, 5, _threads.Count, out int pageCount, out int currentPage).ToList();
        _pageCount = pageCount;
        _currentPage = currentPage;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "forum-threads-tab");
        builder.AddAttribute(2, CssScope);

        // Exactly one of three states renders: still loading, loaded with no matches, or loaded
        // with results.
        if (!_isContextInitialized)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mt-12 py-13 forum-threads-tab__loading");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<CytavanLoading>(6);
            builder.AddComponentParameter(7, "Size", 35);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (_noItemsMatch)
        {
            builder.OpenComponent<MudPaper>(8);
            builder.AddComponentParameter(9, "Elevation", 0);
            builder.AddComponentParameter(10, "Class", "px-4 pt-13 pb-16 forum-threads-tab__no-items");
            // The method group is converted to a RenderFragment, so the panel body is built by
            // RenderNoItemsContent with its own sequence numbers.
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderNoItemsContent);
            builder.CloseComponent();

            RenderBackButton(builder, 12, "forum-threads-tab__back-btn-no-paging");
        }
        else
        {
            // Every thread reuses sequence 13 and sets no key, so the diff matches components by
            // position between pages.
            foreach (var thread in _threadDisplayList)
            {
                builder.OpenComponent<CytavanForumThread>(13);
                builder.AddComponentParameter(14, "Thread", thread.Thread);
                // A null Thread still yields a link, ending in "/forum/thread/".
                builder.AddComponentParameter(15, "Href", $"/forum/thread/{thread.Thread?.Id}");
                builder.AddComponentParameter(16, "DisplayCategoryLink", true);
                builder.AddComponentParameter(17, "ThreadHierarchy", (RenderFragment)(hierarchyBuilder =>
                {
                    hierarchyBuilder.OpenElement(0, "a");
                    hierarchyBuilder.AddAttribute(1, "href", $"/forum/category/{thread.Thread?.Category?.Id}/{thread.Thread?.Category?.Name}");
                    hierarchyBuilder.AddAttribute(2, "class", "forum-thread-container__thread__hierarchy");
                    hierarchyBuilder.AddAttribute(3, CssScope);
                    hierarchyBuilder.OpenComponent<CytavanPlainText>(4);
                    hierarchyBuilder.AddComponentParameter(5, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddContent(0, thread.Thread?.Category?.Name)));
                    hierarchyBuilder.CloseComponent();
                    hierarchyBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // With a single page, neither the pager nor the paged button class appears; the back
            // button uses the no-paging class instead.
            if (_pageCount > 1)
            {
                builder.OpenComponent<MudPagination>(18);
                builder.AddComponentParameter(19, "Rectangular", true);
                builder.AddComponentParameter(20, "BoundaryCount", 3);
                builder.AddComponentParameter(21, "Selected", _currentPage);
                builder.AddComponentParameter(22, "MiddleCount", 3);
                builder.AddComponentParameter(23, "Count", _pageCount);
                // Selecting a page calls ChangePage; because the callback's receiver is this
                // component, it re-renders afterwards.
                builder.AddComponentParameter(24, "SelectedChanged", EventCallback.Factory.Create<int>(this, ChangePage));
                builder.AddComponentParameter(25, "BeforeIcon", "client-pagination-back-arrow-icon");
                builder.AddComponentParameter(26, "NextIcon", "client-pagination-forward-arrow-icon");
                builder.CloseComponent();

                RenderBackButton(builder, 27, "forum-threads-tab__back-btn");
            }
            else
            {
                RenderBackButton(builder, 28, "forum-threads-tab__back-btn-no-paging");
            }
        }

        builder.CloseElement();
    }

    private void RenderNoItemsContent(RenderTreeBuilder builder)
    {
        // Static markup for the empty-result illustration, with the scope attribute written inline
        // because raw markup gets no attributes added.
        builder.AddMarkupContent(0, $"<div class=\"image-position-container\" {CssScope}><div class=\"image-container\" {CssScope}><div class=\"game-threads-icon\" {CssScope}></div></div></div>");

        builder.OpenComponent<CytavanPlainText>(1);
        builder.AddComponentParameter(2, "Class", "d-block mt-12 forum-threads-tab__no-items__subtitle");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(0, new MarkupString(_localizer["forum_search_threads_no_results", WebUtility.HtmlEncode(SearchValue)]))));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Class", "d-block mt-5 forum-threads-tab__no-items__description");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(0, (string)_localizer["forum_search_no_results_hint"])));
        builder.CloseComponent();
    }

    private void RenderBackButton(RenderTreeBuilder builder, int sequence, string buttonClass)
    {
        // The region restarts sequence numbering at 0, so the three call sites (12, 27, 28) can
        // share this body without sequence clashes.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-row justify-end");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<CytavanButton>(3);
        builder.AddComponentParameter(4, "Text", (string)_localizer["general_back_btn"]);
        builder.AddComponentParameter(5, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Href", "/forum");
        builder.AddComponentParameter(8, "Class", buttonClass);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
