/*
 * Renders the authorized forum landing page with a title, a search bar and, once data has loaded,
 * two grids of category cards. On the first parameter set it fetches all categories from the forum
 * service, splits them into general categories and up to eight other ones, then sets a flag so
 * later parameter updates skip the fetch. Until that flag is set, a loading spinner takes the
 * place of the grids. Searching moves to the search page, passing the typed text as an escaped
 * query value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Cards;
using Cytavan.Models.Forum;

namespace Cytavan.Client.Pages.ForumPages;

[Authorize]
[Route("/forum")]
public class ForumOverview : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Inject]
    private NavigationManager _navigationManager { get; init; }

    [Inject]
    private IForumService _forumService { get; init; }

    private string _searchValue = string.Empty;

    /// <summary>
    /// Guards the one-time fetch, because OnParametersSetAsync can run many times for the same
    /// instance. It also picks between the spinner and the grids while rendering.
    /// </summary>
    private bool _isContextInitialized { get; set; } = false;

    /// <summary>
    /// Both lists start empty and are replaced by InitializeContext; they are drawn only after the
    /// flag is true.
    /// </summary>
    private List<ForumCategoryDto> _gameCategories = [];
    private List<ForumCategoryDto> _generalCategories = [];

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (_isContextInitialized)
            return;

        await InitializeContext();
    }

    private void OnSearchClick()
    {
        // The text is percent-escaped so characters such as & or # cannot break the query string;
        // for example "a&b" becomes "a%26b". A null value is sent as an empty string. The two
        // false arguments mean no forced page reload and a new history entry instead of replacing
        // the current one.
        _navigationManager.NavigateTo($"/forum/search?s={Uri.EscapeDataString(_searchValue ?? string.Empty)}&tab=categories", false, false);
    }

    private void SearchKeyUp(KeyboardEventArgs args)
    {
        // Only Enter starts a search; other keys are ignored, while the text itself is kept
        // current through ValueChanged.
        if (args.Key == "Enter")
            OnSearchClick();
    }

    private async Task InitializeContext()
    {
        List<ForumCategoryDto> categories = await _forumService.GetForumOverviewAsync();

        // Non-general categories are capped at the first eight in the order the service returns
        // them, so with twelve of them only eight cards appear. General categories are not capped.
        _gameCategories = [.. categories.Where(fc => !fc.IsGeneralCategory).Take(8)];
        _generalCategories = [.. categories.Where(fc => fc.IsGeneralCategory)];

        // The flag is set only after both lists are assigned. If the service call throws, the flag
        // stays false, the spinner remains, and the next parameter set tries the fetch again.
        _isContextInitialized = true;

        // Asks for a render so the grids replace the spinner.
        StateHasChanged();
    }

    /// <summary>
    /// Each sequence number is a fixed literal tied to its place in this method, so the renderer
    /// can match frames between renders; they must not be computed or reordered at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["forum_header_text"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "forum-container");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h2);
        builder.AddComponentParameter(6, "Class", "forum-container__page-title");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(8, (string)_localizer["forum_header_text"])));
        builder.CloseComponent();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "forum-container__search");
        builder.OpenComponent<ClientSearchBarInput<string>>(11);
        builder.AddComponentParameter(12, "Placeholder", (string)_localizer["forum_search_text"]);
        builder.AddComponentParameter(13, "OnSearchClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClick));
        builder.AddComponentParameter(14, "MaxLength", ForumConstants.ForumSearchMaxValue);
        builder.AddComponentParameter(15, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, SearchKeyUp));
        builder.AddComponentParameter(16, "Value", _searchValue);
        // The callback only stores the text; the next render passes it back in through Value,
        // which closes the two-way binding.
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            _searchValue = value;
        }));
        builder.CloseComponent();
        builder.CloseElement();

        if (!_isContextInitialized)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "mt-12 py-13 forum-container__loading");
            builder.OpenComponent<CytavanLoading>(20);
            builder.AddComponentParameter(21, "Size", 35);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<CytavanPlainText>(22);
            builder.AddComponentParameter(23, "Typo", Typo.h3);
            builder.AddComponentParameter(24, "Class", "forum-container__subtitle");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(26, (string)_localizer["forum_general_lbl"])));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(27);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                // One item per general category. With xs set to 3 on MudBlazor's twelve-column
                // grid, each row holds four cards.
                foreach (ForumCategoryDto category in _generalCategories)
                {
                    gridBuilder.OpenComponent<MudItem>(29);
                    gridBuilder.AddComponentParameter(30, "xs", 3);
                    gridBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<CytavanForumGeneralCard>(32);
                        itemBuilder.AddComponentParameter(33, "GeneralThread", category);
                        // The link carries both the category id and its name as path segments.
                        itemBuilder.AddComponentParameter(34, "Href", $"/forum/category/{category.Id}/{category.Name}");
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(35);
            builder.AddComponentParameter(36, "Typo", Typo.h3);
            builder.AddComponentParameter(37, "Class", "forum-container__subtitle");
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(39, (string)_localizer["forum_latest_threats_lbl"])));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(40);
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                // Same layout for the capped list, so at most two rows of four cards.
                foreach (ForumCategoryDto category in _gameCategories)
                {
                    gridBuilder.OpenComponent<MudItem>(42);
                    gridBuilder.AddComponentParameter(43, "xs", 3);
                    gridBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<CytavanForumGameThreadsCard>(45);
                        itemBuilder.AddComponentParameter(46, "GameThread", category);
                        itemBuilder.AddComponentParameter(47, "Href", $"/forum/category/{category.Id}/{category.Name}");
                        itemBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        // Closes the outer forum-container div, which wraps both the loading branch and the loaded
        // branch.
        builder.CloseElement();
    }
}
