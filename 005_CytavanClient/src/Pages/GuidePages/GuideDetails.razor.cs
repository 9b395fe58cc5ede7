/*
 * Shows one guide's title, thumbnail, subtitle and chapters, and lets the user switch between
 * chapters. A free account sees only chapter 1 in full; any other chapter shows a blurred preview
 * of chapter 1 with an upgrade prompt. On initialization it asks GuideClientService for the
 * details and falls back to the locally synced data when that returns null. It also reads the
 * guide's game id from the synced data to build a back link, then subscribes to the service's
 * update event and starts a fetch. Each update replaces the guide and its ordered chapter list and
 * triggers a re-render, and Dispose removes the subscription.
 */
using System.Globalization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.Guides;
using Cytavan.Models.User;
using Microsoft.JSInterop;

namespace Cytavan.Client.Pages.GuidePages;

/// <summary>
/// Only authenticated users reach this page, and the long route constraint means only URLs with a
/// numeric id match; that id is bound to GuideId.
/// </summary>
[Authorize]
[Route("/guide-details/{guideId:long}")]
public class GuideDetails : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a bare, valueless attribute to the elements this component opens, and repeated
    /// inside the raw loading markup, so that style rules scoped to that attribute match them.
    /// </summary>
    private const string CssScope = "b-wi1tyk974h";
    /// <summary>
    /// Whitespace text inserted between sibling elements, so the rendered markup keeps the spacing
    /// of the page layout.
    /// </summary>
    private const string LineBreakIndent = "\r\n            ";

    /// <summary>
    /// Cascaded in by name and dereferenced by _userIsFree without a null check, so a user must be
    /// cascaded before the first render.
    /// </summary>
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; }

    [Parameter]
    public long GuideId { get; set; }

    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Inject]
    private SyncDataService _dataService { get; init; }

    [Inject]
    private GuideClientService _guideClientService { get; init; }

    [Inject]
    private IJSRuntime _jsRuntime { get; init; }

    [Inject]
    private NavigationManager _navManager { get; init; }
    
    /// <summary>
    /// Null until a source supplies the guide; while it stays null, only the window title renders.
    /// </summary>
    private GuideDetailsDto _guide;
    /// <summary>
    /// A copy of _guide.GuideChapters sorted by ChapterNumber. The chapter list and the content
    /// lookups read this copy, not the unsorted original.
    /// </summary>
    private List<GuideChapterDto> _guideChapters;
    /// <summary>
    /// Holds a ChapterNumber, not a list index. It starts at 1 so the first chapter is shown on
    /// load.
    /// </summary>
    private int _activeChapter = 1;
    /// <summary>
    /// Stays null when the synced data has no guide with this id, which hides the back-to-game
    /// button.
    /// </summary>
    private long? _gameId { get; set; }

    /// <summary>
    /// Recomputed on each read, so a change in the cascaded user's account type takes effect on the
    /// next render.
    /// </summary>
    private bool _userIsFree => CurrentUser.AccountType == Models.Enums.AccountTypes.Free;
    /// <summary>
    /// Example: a free user on chapter 3 gives false, while a free user on chapter 1 or any
    /// non-free user gives true.
    /// </summary>
    private bool _chapterVisible => !_userIsFree || _activeChapter == 1;
    /// <summary>
    /// True only for non-free users whose active chapter has no Content yet, including when _guide
    /// or its chapters are still null. Free users never get the loading state.
    /// </summary>
    private bool _chapterLoading => !_userIsFree && _guide?.GuideChapters?
            .Where(c => c.ChapterNumber == _activeChapter)
            .Select(c => c.Content)
            .FirstOrDefault() is null;
    
    public void Dispose()
    {
        // Detaches the handler so the service's event no longer calls into this component after it
        // is removed.
        _guideClientService.OnGuideUpdated -= GuideClientService_OnGuideUpdated;
        GC.SuppressFinalize(this);
    }
    
    protected override async Task OnInitializedAsync()
    {
        // Maps the current UI culture to the language id that the service and the stored
        // translations are keyed by.
        var languageId = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);

        _guide = await _guideClientService.GetGuideDetailsAsync(GuideId, languageId);
        
        // The synced data is loaded even when the service returned a guide, because the game id
        // for the back link only comes from here.
        var db = await _dataService.LoadAsync(true);
        // The cast to long? makes FirstOrDefault return null instead of 0 when no stored guide
        // matches.
        var storedGuide = db.Data?.Guides?
            .Where(g => g.Id == GuideId)
            .Select(g => (long?)g.GameId)
            .FirstOrDefault();
        _gameId = storedGuide;
        
        // When the service returns nothing, the guide is built from the synced data instead.
        if (_guide is null)
        {
            // Each text field takes the translation whose LanguageId matches and falls back to the
            // untranslated value when none matches or its field is null. For example, a guide
            // translated only into language 2, viewed with language 3, shows g.Title. The
            // thumbnail URI gets the CDN domain prepended.
            var guideSync = db.Data?.Guides?
                .Where(g => g.Id == GuideId)
                .Select(g => new GuideDetailsDto
                {
                    Title = g.Translations?
                                .Where(gt => gt.LanguageId == languageId)
                                .Select(gt => gt.Title)
                                .FirstOrDefault() ?? g.Title,
                    Subtitle = g.Translations?
                                   .Where(gt => gt.LanguageId == languageId)
                                   .Select(gt => gt.Subtitle)
                                   .FirstOrDefault() ?? g.Subtitle,
                    ThumbnailUri = AzureConstants.PrependCdnDomain(g.ThumbnailUri),
                    GuideChapters = g.GuideChapters?.Select(gc => new GuideChapterDto
                    {
                        ChapterNumber = gc.ChapterNumber,
                        Title = gc.Translations?
                                    .Where(gct => gct.LanguageId == languageId)
                                    .Select(gct => gct.Title)
                                    .FirstOrDefault() ?? gc.Title,
                        Content = gc.Translations?
                                      .Where(gct => gct.LanguageId == languageId)
                                      .Select(gct => gct.Content)
                                      .FirstOrDefault() ?? gc.Content,
                    }).ToList()
                })
                .FirstOrDefault();

            // If the guide is in neither source, _guide stays null and the page renders only its
            // window title.
            if (guideSync is not null)
            {
                _guide = guideSync;
                _guideChapters = _guide.GuideChapters?.OrderBy(gc => gc.ChapterNumber).ToList();
            }
        }
        else
        {
            _guideChapters = _guide.GuideChapters?.OrderBy(gc => gc.ChapterNumber).ToList();
        }
        
        await base.OnInitializedAsync();
        
        // The handler is attached before the fetch starts, so updates raised by that fetch reach
        // this component.
        _guideClientService.OnGuideUpdated += GuideClientService_OnGuideUpdated;
        await _guideClientService.StartFetchingGuideDetails(GuideId);
    }

    private async Task GoToChapter(int chapterNumber)
    {
        // Set before the checks below, because _chapterVisible reads it.
        _activeChapter = chapterNumber;
        
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryCustomContent, MatomoEventConstants.EventActionViewingGuide, MatomoEventConstants.EventNameGuideChapterSwitched, _activeChapter);
        
        // For a free user this fires on every switch to a chapter other than 1, recording that the
        // upgrade blocker was shown.
        if (!_chapterVisible)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryCustomContent, MatomoEventConstants.EventActionViewingGuide, MatomoEventConstants.EventNameGuideBlockerScreenDisplayed, (int)GuideId);
        }
        
        // Calls a page-level JavaScript function that scrolls the content container, which carries
        // this id in the markup below, back to its top.
        await _jsRuntime.InvokeVoidAsync("ScrollToTopOfContainer", "chapter-content-wrapper-id", "instant");

        // The render is requested explicitly after the awaited JavaScript calls.
        StateHasChanged();
    }

    /// <summary>
    /// Replaces the whole guide with the pushed version and re-sorts its chapters. _activeChapter
    /// is kept, so the same chapter number is shown with its new content.
    /// </summary>
    private void GuideClientService_OnGuideUpdated(object? sender, GuideDetailsDto guideDetailsDto)
    {
        _guide = guideDetailsDto;
        _guideChapters = guideDetailsDto.GuideChapters?.OrderBy(gc => gc.ChapterNumber).ToList();
        // The event may be raised outside the renderer's synchronization context, so the render
        // request is marshalled through InvokeAsync. The returned task is not awaited.
        _ = InvokeAsync(StateHasChanged);
    }
    
    /// <summary>
    /// The two premium handlers differ only in the event name tracked, which tells the top button
    /// apart from the blocker button. Both then navigate to the pricing page within the app.
    /// </summary>
    private async Task GetPremiumTopClicked()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryCustomContent, MatomoEventConstants.EventActionViewingGuide, MatomoEventConstants.EventNameTopGetPremiumClicked, (int)GuideId);
        _navManager.NavigateTo("/pricing", forceLoad: false);
    }
    
    private async Task GetPremiumBlockerClicked()
    {
        await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryCustomContent, MatomoEventConstants.EventActionViewingGuide, MatomoEventConstants.EventNameBlockerGetPremiumClicked, (int)GuideId);
        _navManager.NavigateTo("/pricing", forceLoad: false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The window title uses the generic guide label until a guide is available, then the
        // guide's own title.
        if (_guide is null)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_guide_lbl"]} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MauiPageTitle>(2);
            builder.AddComponentParameter(3, "WindowTitle", $"{_guide.Title} - {_localizer["cytavan_lbl"]}");
            builder.CloseComponent();
        }

        // Without chapters, nothing but the window title is rendered.
        if (_guide?.GuideChapters is null)
        {
            return;
        }

        // Sequence numbers are fixed literals per source position, so the renderer can match
        // frames between renders. Inside the chapter loop, every iteration reuses the same
        // numbers.
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "guide-wrapper");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "image-text-wrapper");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "img");
        builder.AddAttribute(11, "class", "thumbnail-image");
        builder.AddAttribute(12, "src", _guide.ThumbnailUri);
        builder.AddAttribute(13, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(14, LineBreakIndent);

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "text-wrapper");
        builder.AddAttribute(17, CssScope);

        builder.OpenComponent<CytavanPlainText>(18);
        builder.AddComponentParameter(19, "Typo", Typo.h2);
        builder.AddComponentParameter(20, "Class", "guide-title");
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, _guide.Title)));
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\r\n                ");

        builder.OpenComponent<CytavanPlainText>(24);
        builder.AddComponentParameter(25, "Typo", Typo.inherit);
        builder.AddComponentParameter(26, "Class", "mt-2");
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddContent(28, _guide.Subtitle)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(29, LineBreakIndent);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "buttons-wrapper");
        builder.AddAttribute(32, CssScope);

        // The top upgrade button is shown to free users only.
        if (_userIsFree)
        {
            builder.OpenComponent<CytavanButton>(33);
            builder.AddComponentParameter(34, "Text", _localizer["premium_btn"].Value);
            builder.AddComponentParameter(35, "TextColor", "var(--premium-btn-color)");
            builder.AddComponentParameter(36, "IconClass", "crown-icon");
            builder.AddComponentParameter(37, "IsClient", true);
            builder.AddComponentParameter(38, "Padding", "5px 40px");
            builder.AddComponentParameter(39, "Variant", Variant.Filled);
            builder.AddComponentParameter(40, "Color", Color.Secondary);
            builder.AddComponentParameter(41, "Class", "get-premium-btn");
            builder.AddComponentParameter(42, "Width", "100%");
            builder.AddComponentParameter(43, "DivClass", "premium-button-wrapper");
            builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetPremiumTopClicked));
            builder.CloseComponent();
        }

        // Links back to the game page only when the synced data gave a game id.
        if (_gameId.HasValue)
        {
            builder.OpenComponent<CytavanButton>(45);
            builder.AddComponentParameter(46, "Variant", Variant.Filled);
            builder.AddComponentParameter(47, "Text", _localizer["game_page_guide_back_btn"].Value);
            builder.AddComponentParameter(48, "Href", $"/game-details/{_gameId}");
            builder.AddComponentParameter(49, "Color", Color.Primary);
            builder.AddComponentParameter(50, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(51, "Width", "100%");
            builder.CloseComponent();
        }

        // Closes buttons-wrapper, then image-text-wrapper.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(52, "\r\n        ");

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "guide-content-wrapper");
        builder.AddAttribute(55, CssScope);

        if (_guideChapters is not null)
        {
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "chapter-titles-wrapper");
            builder.AddAttribute(58, CssScope);

            builder.OpenComponent<CytavanPlainText>(59);
            builder.AddComponentParameter(60, "Typo", Typo.inherit);
            builder.AddComponentParameter(61, "Style", "margin-bottom: 6px;");
            builder.AddAttribute(62, "ChildContent", (RenderFragment)(content => content.AddContent(63, _localizer["guide_chapters_title_txt"].Value)));
            builder.CloseComponent();

            foreach (var chapter in _guideChapters)
            {
                builder.OpenElement(64, "div");
                // Only the chapter whose number equals _activeChapter gets the active class; the
                // others keep just "chapter-title ".
                builder.AddAttribute(65, "class", "chapter-title " + (_activeChapter == chapter.ChapterNumber ? "active" : null));
                // The lambda captures this iteration's chapter, so each title switches to its own
                // chapter number.
                builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToChapter(chapter.ChapterNumber)));
                builder.AddAttribute(67, CssScope);

                builder.OpenComponent<CytavanPlainText>(68);
                builder.AddComponentParameter(69, "Typo", Typo.inherit);
                builder.AddAttribute(70, "ChildContent", (RenderFragment)(content => content.AddContent(71, $"{chapter.ChapterNumber}. {chapter.Title}")));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(72, "\r\n                ");

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "chapter-content-wrapper-scrollable");
            builder.AddAttribute(75, CssScope);

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "id", "chapter-content-wrapper-id");
            // The id here is the target of the scroll call in GoToChapter, and the blurred class
            // is added while the active chapter is hidden.
            builder.AddAttribute(78, "class", "chapter-content-wrapper " + (_chapterVisible ? null : "blurred"));
            builder.AddAttribute(79, CssScope);

            if (_chapterVisible)
            {
                // Shows an animated loading indicator until a later guide update supplies the
                // chapter's content.
                if (_chapterLoading)
                {
                    builder.AddMarkupContent(80, "<div class=\"m-auto mt-10 guide-loading-animation\" b-wi1tyk974h><dotlottie-player src=\"/animations/general-loading-animation.json?v=1\" background=\"Transparent\" speed=\"1\" style=\"max-width: 100px;\" direction=\"1\" mode=\"normal\" loop autoplay b-wi1tyk974h></dotlottie-player></div>");
                }
                else
                {
                    // Falls back to the localized default error header when no chapter has the
                    // active number or its content is null.
                    var activeContent = _guideChapters
                        .Where(gc => gc.ChapterNumber == _activeChapter)
                        .Select(gc => gc.Content)
                        .FirstOrDefault() ?? _localizer[ErrorConstants.DefaultErrorHeader].Value;

                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "chapter-content");
                    builder.AddAttribute(83, CssScope);
                    // Wrapping the content in MarkupString renders it as HTML rather than escaped
                    // text.
                    builder.AddContent(84, new MarkupString(activeContent));
                    builder.CloseElement();
                }
            }
            else
            {
                // A hidden chapter still shows chapter 1's content, which the blurred class covers
                // with the overlay below.
                var previewContent = _guideChapters
                    .Where(gc => gc.ChapterNumber == 1)
                    .Select(gc => gc.Content)
                    .FirstOrDefault() ?? _localizer[ErrorConstants.DefaultErrorHeader].Value;

                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "chapter-content");
                builder.AddAttribute(87, CssScope);
                builder.AddContent(88, new MarkupString(previewContent));
                builder.CloseElement();
            }

            builder.CloseElement();

            // The overlay is placed inside the scrollable wrapper, next to the blurred content,
            // and carries the upgrade text.
            if (!_chapterVisible)
            {
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "blurred-container");
                builder.AddAttribute(91, CssScope);

                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "blurred-container-upgrade-text");
                builder.AddAttribute(94, CssScope);

                builder.OpenComponent<CytavanPlainText>(95);
                builder.AddComponentParameter(96, "Typo", Typo.h2);
                builder.AddAttribute(97, "ChildContent", (RenderFragment)(content => content.AddContent(98, _localizer["guide_upgrade_to_premium_txt"].Value)));
                builder.CloseComponent();

                builder.CloseElement();

                if (_userIsFree)
                {
                    builder.OpenComponent<CytavanButton>(99);
                    builder.AddComponentParameter(100, "Text", _localizer["premium_btn"].Value);
                    builder.AddComponentParameter(101, "TextColor", "var(--premium-btn-color)");
                    builder.AddComponentParameter(102, "IconClass", "crown-icon");
                    builder.AddComponentParameter(103, "IsClient", true);
                    builder.AddComponentParameter(104, "Padding", "5px 40px");
                    builder.AddComponentParameter(105, "Variant", Variant.Filled);
                    builder.AddComponentParameter(106, "Color", Color.Secondary);
                    builder.AddComponentParameter(107, "Class", "get-premium-btn");
                    builder.AddComponentParameter(108, "DivClass", "premium-button-wrapper");
                    builder.AddComponentParameter(109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetPremiumBlockerClicked));
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }

            // Closes the scrollable wrapper; the last two closes end guide-content-wrapper and
            // guide-wrapper.
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
