/*
 * Renders a forum category as one clickable anchor card: an icon and bold name, then either a
 * preview of the category's latest thread or a localized empty-state message. All markup is built
 * by hand from the GeneralThread parameter, with Href as the link target. The injected localizer
 * supplies the alt text and the empty message, and the date helper formats the thread's creation
 * date.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Forum;

namespace Cytavan.FrontendComponents.Components.Cards;

public class CytavanForumGeneralCard : ComponentBase
{
    /// <summary>
    /// Defaults to an empty DTO so the render code can read its members before a value is supplied.
    /// Its LastThreadDetails decides which of the two lower sections is drawn.
    /// </summary>
    [Parameter]
    public ForumCategoryDto GeneralThread { get; init; } = new ForumCategoryDto();

    [Parameter]
    public string Href { get; init; } = string.Empty;
    
    [Inject]
    private IStringLocalizer<CytavanForumGameThreadsCard> _localizer { get; init; }

    [Inject]
    private DatePresentationHelper _datePresentationHelper { get; set; }

    /// <summary>
    /// Each branch below uses its own range of sequence numbers, so the diff can tell the thread
    /// preview and the empty state apart when LastThreadDetails switches between set and null.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "d-block px-4 py-7 forum-general-card");
        builder.AddAttribute(2, "href", Href);
        // The whole card is one anchor, so the category name serves as the link's accessible
        // label.
        builder.AddAttribute(3, "aria-label", GeneralThread.Name);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex flex-row align-center");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-icon d-flex justify-center align-center");
        builder.OpenComponent<MudImage>(8);
        builder.AddComponentParameter(9, "Src", GeneralThread.ImageUri);
        // A null name is replaced by an empty string before it is passed as the format argument of
        // the localized alt text.
        builder.AddComponentParameter(10, "Alt", (string)_localizer["forum_category_general_symbol_alt_txt", GeneralThread.Name ?? string.Empty]);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenComponent<CytavanPlainText>(11);
        builder.AddComponentParameter(12, "Typo", Typo.h4);
        builder.AddComponentParameter(13, "Class", "ml-3 general-card-title");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(15, "b");
            title.AddContent(16, GeneralThread.Name);
            title.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        if (GeneralThread.LastThreadDetails != null)
        {
            // This wrapper holds the divider, the creator row and the subject, and is closed only
            // after the subject text.
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "forum-general-card-desktop");
            builder.OpenComponent<MudDivider>(19);
            builder.AddComponentParameter(20, "Class", "mt-5");
            builder.CloseComponent();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex flex-row align-center mt-5");
            builder.OpenComponent<UserAvatar>(23);
            builder.AddComponentParameter(24, "AvatarUri", GeneralThread.LastThreadDetails.CreatorAvatarUri);
            builder.AddComponentParameter(25, "AvatarFrameUri", GeneralThread.LastThreadDetails.CreatorFrameUri);
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(26);
            builder.AddComponentParameter(27, "Class", "ml-4 text-gray d-block");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(creator =>
            {
                // If the creation date is missing, this fragment adds nothing, so neither the
                // username nor the date appears, although the avatar still does.
                if (GeneralThread.LastThreadDetails.CreationDate.HasValue)
                {
                    creator.OpenElement(29, "b");
                    creator.AddContent(30, GeneralThread.LastThreadDetails.Username);
                    creator.CloseElement();
                    creator.AddMarkupContent(31, "<br>");
                    // With no helper injected, the ?. yields null and no date text follows the
                    // line break.
                    creator.AddContent(32, _datePresentationHelper?.ToLastSeenString(GeneralThread.LastThreadDetails.CreationDate.Value));
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<CytavanPlainText>(33);
            builder.AddComponentParameter(34, "Class", "mt-3 d-block");
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(subject =>
            {
                subject.AddContent(36, GeneralThread.LastThreadDetails.Subject);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // The empty state has no wrapper div, so the divider and message sit directly inside
            // the anchor.
            builder.OpenComponent<MudDivider>(37);
            builder.AddComponentParameter(38, "Class", "mt-5");
            builder.CloseComponent();
            builder.OpenComponent<CytavanPlainText>(39);
            builder.AddComponentParameter(40, "Class", "forum-game-threads-card__empty-card-text");
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(empty =>
            {
                // The localized text is wrapped in MarkupString, so any HTML it contains is
                // rendered as markup rather than escaped.
                empty.AddContent(42, new MarkupString((string)_localizer["forum_no_threads_txt"]));
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
