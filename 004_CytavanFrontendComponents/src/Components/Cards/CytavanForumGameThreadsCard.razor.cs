/*
 * Code-behind for a forum card that holds a game's forum category and a link target, with a
 * localizer and a date helper injected. It has no logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Forum;

namespace Cytavan.FrontendComponents.Components.Cards;

public partial class CytavanForumGameThreadsCard
{
    [Parameter]
    public ForumCategoryDto GameThread { get; init; } = new();
    [Parameter]
    public string Href { get; init; } = string.Empty;

    [Inject]
    private IStringLocalizer<CytavanForumGameThreadsCard> _localizer { get; init; }

    [Inject]
    private DatePresentationHelper _datePresentationHelper { get; set; }
}
