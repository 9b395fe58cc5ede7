/*
 * Renders the forum search page from two query parameters: the search text and the result tab. On
 * first load it sends an unknown tab to the categories tab, flags a search text that is too short,
 * builds the breadcrumbs and reports the search to Matomo. The search bar edits a private copy of
 * the text. Clicking search or pressing Enter reloads the page with that text in the query string.
 * The result component chosen by the tab receives only SearchValue, so typing alone never changes
 * the results shown.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Forum;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.FrontendComponents.Components;

namespace Cytavan.Client.Pages.ForumPages;

[Authorize]
[Route("/forum/search")]
public class ForumSearch : ComponentBase
{
    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private NavigationManager _navManager { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;

    [SupplyParameterFromQuery(Name = "s")]
    [Parameter]
    public string? SearchValue { get; set; }

    [SupplyParameterFromQuery(Name = "tab")]
    [Parameter]
    public string? Tab { get; init; }

    private string _currentSearchValue = string.Empty;
    private const string CurrentTabClass = "forum-search-container__tabs-switcher__current-tab";
    /// <summary>
    /// Set once, during initialization. When false, the requirements message is rendered in place
    /// of any results tab.
    /// </summary>
    private bool _isSearchValueCorrect = true;

    private List<BreadcrumbItem> _forumSearchBreadcrumbItems = [];

    /// <summary>
    /// Used in every link this page builds, so characters such as '&amp;' or '#' in the query stay
    /// inside the s parameter. For example, "a&amp;b" becomes "a%26b".
    /// </summary>
    private string EscapedSearchValue => Uri.EscapeDataString(SearchValue ?? string.Empty);

    /// <summary>
    /// Query parameters are already bound when this runs, so SearchValue and Tab hold the values
    /// from the URL.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (!CheckIfTabExists())
        {
            // Forces a full reload and keeps the current search text. The return below skips the
            // length check and the Matomo event for the rejected URL.
            _navManager.NavigateTo($"/forum/search?s={EscapedSearchValue}&tab=categories", true, false);
            return;
        }

        // The lifted comparison is false when SearchValue is null, so a page opened without s
        // still counts as valid and shows the results tab. The length is measured here without
        // trimming.
        if (SearchValue?.Length < ForumConstants.ForumSearchMinValue)
        {
            _isSearchValueCorrect = false;
        }

        // The search bar starts with the text from the URL. Later edits change only this field,
        // not SearchValue.
        _currentSearchValue = SearchValue ?? string.Empty;

        // The last crumb has no link and is passed as disabled, so it reads as the current page.
        _forumSearchBreadcrumbItems =
        [
            new BreadcrumbItem("Home", "/home"),
            new BreadcrumbItem("Forum", "/forum"),
            new BreadcrumbItem("Forum search results", null, true)
        ];

        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryForum, MatomoEventConstants.EventActionForumSearch,
        MatomoEventConstants.EventNameGetForumSearch(_currentSearchValue));
    }

    /// <summary>
    /// Trims only to measure the length, so a text made only of spaces is ignored. The untrimmed
    /// text is what gets sent.
    /// </summary>
    private void OnSearchClick()
    {
        if (_currentSearchValue.Trim().Length < ForumConstants.ForumSearchMinValue)
        {
            return;
        }

        // SearchValue is updated first because EscapedSearchValue reads it when the URL is built
        // on the next line.
        SearchValue = _currentSearchValue;
        // Keeps the current tab, with a missing tab becoming "all". The forced reload runs
        // OnInitializedAsync again, which checks the length and tracks the search again.
        _navManager.NavigateTo($"/forum/search?s={EscapedSearchValue}&tab={Tab ?? "all"}", true);
    }

    private void SearchKeyUp(KeyboardEventArgs args)
    {
        // Only the Enter key starts a search. Other keys just pass through the ValueChanged
        // binding.
        if (args.Key == "Enter")
        {
            OnSearchClick();
        }
    }

    private bool CheckIfTabExists()
    {
        // Contains uses ordinal, case-sensitive matching, so "Posts" is rejected and redirected.
        string[] tabs = ["all", "categories", "threads", "posts"];
        
        // A missing tab is accepted and means the "all" tab.
        if (Tab is not null && !tabs.Contains(Tab))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so the diff can match frames between renders.
    /// Each branch below uses its own numbers for that reason.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", "Forum search results");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "forum-search-container");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h2);
        builder.AddComponentParameter(6, "Class", "forum-search-container__page-title");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, "Forum search results")));
        builder.CloseComponent();

        builder.OpenComponent<MudBreadcrumbs>(8);
        builder.AddComponentParameter(9, "Items", _forumSearchBreadcrumbItems);
        builder.AddComponentParameter(10, "Class", "forum-search-container__hierarchy");
        builder.AddComponentParameter(11, "ItemTemplate", (RenderFragment<BreadcrumbItem>)(item => itemBuilder =>
        {
            itemBuilder.OpenComponent<MudLink>(0);
            itemBuilder.AddComponentParameter(1, "Href", item.Href);
            itemBuilder.AddComponentParameter(2, "Typo", Typo.subtitle1);
            itemBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)(linkBuilder =>
            {
                linkBuilder.OpenElement(0, "b");
                linkBuilder.AddContent(1, item.Text);
                linkBuilder.CloseElement();
            }));
            itemBuilder.CloseComponent();
        }));
        builder.AddComponentParameter(12, "SeparatorTemplate", (RenderFragment)(separatorBuilder =>
        {
            separatorBuilder.OpenComponent<MudIcon>(0);
            separatorBuilder.AddComponentParameter(1, "Icon", "client-breadcrumb-separator-arrow-icon");
            separatorBuilder.AddComponentParameter(2, "Size", Size.Small);
            separatorBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "forum-search-container__search");
        builder.OpenComponent<ClientSearchBarInput<string>>(15);
        builder.AddComponentParameter(16, "Placeholder", _localizer["forum_search_text"].Value);
        builder.AddComponentParameter(17, "OnSearchClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClick));
        builder.AddComponentParameter(18, "MaxLength", ForumConstants.ForumSearchMaxValue);
        builder.AddComponentParameter(19, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, SearchKeyUp));
        builder.AddComponentParameter(20, "Value", _currentSearchValue);
        // Stores typed text in the private copy only. SearchValue and the results change only
        // through OnSearchClick.
        builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _currentSearchValue = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudPaper>(22);
        builder.AddComponentParameter(23, "Elevation", 0);
        builder.AddComponentParameter(24, "Class", "pa-2 forum-search-container__tabs-switcher");
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudGrid>(0);
            paperBuilder.AddComponentParameter(1, "Spacing", 1);
            paperBuilder.AddComponentParameter(2, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                // The "all" link leaves out the tab parameter. It is marked current when the tab
                // is missing or is "all", which matches the else branch below.
                BuildTabLink(gridBuilder, 0, $"/forum/search?s={EscapedSearchValue}", Tab is null || Tab == "all", "forum_all_lbl");
                BuildTabLink(gridBuilder, 1, $"/forum/search?s={EscapedSearchValue}&tab=categories", Tab == "categories", "forum_categories_lbl");
                BuildTabLink(gridBuilder, 2, $"/forum/search?s={EscapedSearchValue}&tab=threads", Tab == "threads", "forumSearch_threads_header");
                BuildTabLink(gridBuilder, 3, $"/forum/search?s={EscapedSearchValue}&tab=posts", Tab == "posts", "forumSearch_posts_header");
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Any tab other than the three named ones falls through to the "all" results. Unknown
        // values were already redirected during initialization.
        if (_isSearchValueCorrect)
        {
            if (Tab == "categories")
            {
                // The sequences go up by two because BuildResultsTab also uses sequence + 1 for
                // its parameter. So 26/27, 28/29, 30/31 and 32/33 never overlap.
                BuildResultsTab<ForumSearchCategoriesTab>(builder, 26);
            }
            else if (Tab == "threads")
            {
                BuildResultsTab<ForumSearchThreadsTab>(builder, 28);
            }
            else if (Tab == "posts")
            {
                BuildResultsTab<ForumSearchPostsTab>(builder, 30);
            }
            else
            {
                BuildResultsTab<ForumSearchAllTab>(builder, 32);
            }
        }
        else
        {
            builder.OpenComponent<MudPaper>(34);
            builder.AddComponentParameter(35, "Elevation", 0);
            builder.AddComponentParameter(36, "Class", "px-4 forum-search-container__invalid-search");
            builder.AddComponentParameter(37, "ChildContent", (RenderFragment)(invalidBuilder =>
            {
                invalidBuilder.AddMarkupContent(0, "<div class=\"image-position-container\"><div class=\"image-container\"><div class=\"game-threads-icon\"></div></div></div>");
                invalidBuilder.OpenComponent<CytavanPlainText>(1);
                invalidBuilder.AddComponentParameter(2, "Class", "d-block mt-12");
                // Wrapped in MarkupString, so HTML in the localized text is rendered as markup
                // instead of plain text.
                invalidBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(0, new MarkupString(_localizer["forumSearch_requirements_text"].Value))));
                invalidBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Each call opens a region, so the inner sequence numbers can start again at 0 in all four tab
    /// links without clashing.
    /// </summary>
    private void BuildTabLink(RenderTreeBuilder builder, int sequence, string href, bool isCurrent, string labelKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddComponentParameter(2, "md", 3);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenElement(0, "a");
            itemBuilder.AddAttribute(1, "href", href);
            itemBuilder.OpenComponent<CytavanPlainText>(2);
            // Only the current tab gets the highlight class. The other tabs pass an empty class.
            itemBuilder.AddComponentParameter(3, "Class", isCurrent ? CurrentTabClass : string.Empty);
            itemBuilder.AddComponentParameter(4, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenElement(0, "b");
                textBuilder.AddContent(1, _localizer[labelKey].Value);
                textBuilder.CloseElement();
            }));
            itemBuilder.CloseComponent();
            itemBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Needs two sequence numbers: the component at sequence and its only parameter at sequence +
    /// 1. The tab gets the committed SearchValue, not the text still being edited.
    /// </summary>
    private void BuildResultsTab<TTab>(RenderTreeBuilder builder, int sequence) where TTab : IComponent
    {
        builder.OpenComponent<TTab>(sequence);
        builder.AddComponentParameter(sequence + 1, "SearchValue", SearchValue);
        builder.CloseComponent();
    }
}
