/*
 * Renders a detail overlay for one game request: its cover, title, vote count and status, a voting
 * section when a user is given, a description and a close button. The parent calls OpenAsync and
 * CloseAsync, which act on the CytavanOverlay instance captured during rendering. BuildRenderTree
 * passes BuildBody to that overlay as its Body fragment. BuildBody then builds the smaller
 * fragments from BuildVotesStats, BuildStatusStats, BuildDescription and Bold. Vote and
 * remove-vote clicks from the embedded GameRequestVote are passed unchanged to the parent's
 * callbacks, so this component keeps no voting state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components.Statuses;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.FrontendComponents.Components.Overlays;

public class GameRequestInfoOverlay : ComponentBase
{
    [Inject] private EnumDisplayHelper _enumDisplayHelper { get; init; } = default!;
    [Inject] private IStringLocalizer _localizer { get; init; } = default!;

    [Parameter] public GameRequestDto GameRequest { get; set; } = default!;
    [Parameter] public UserDto? User { get; init; }
    [Parameter] public EventCallback<int> OnVoteClick { get; init; }
    [Parameter] public EventCallback OnRemoveVoteClick { get; init; }

    /// <summary>
    /// Starts as a placeholder instance. The reference capture in BuildRenderTree replaces it with
    /// the rendered overlay, so OpenAsync and CloseAsync reach the visible overlay only after the
    /// first render.
    /// </summary>
    private CytavanOverlay _overlay = new();

    /// <summary>
    /// Open and close only call the captured overlay and then ask for a re-render of this
    /// component; what opening and closing do is decided inside CytavanOverlay.
    /// </summary>
    public async Task OpenAsync()
    {
        await _overlay.OpenAsync();
        StateHasChanged();
    }

    public async Task CloseAsync()
    {
        await _overlay.CloseAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Passes the amount chosen in GameRequestVote straight to the parent. The callbacks in
    /// BuildBody are created with this component as receiver, so each completed call also
    /// re-renders this component.
    /// </summary>
    private async Task VoteAsync(int amount)
    {
        await OnVoteClick.InvokeAsync(amount);
    }

    private async Task RemoveVoteAsync()
    {
        await OnRemoveVoteClick.InvokeAsync();
    }

    /// <summary>
    /// Returns false when no start date is set. A start date one hour after the current UTC time
    /// gives true, and one in the past gives false. BuildDescription uses the result to choose the
    /// wording of the state explanation.
    /// </summary>
    private bool VotingStartsInFuture() =>
        GameRequest.VotingStartDate.HasValue && GameRequest.VotingStartDate.Value > DateTime.UtcNow;

    /// <summary>
    /// The sequence numbers here and in each fragment method are fixed literals that restart at 0
    /// in every fragment. The renderer diffs by them, so each one must stay constant for its call
    /// site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "game-request-info-overlay");
        builder.OpenComponent<CytavanOverlay>(2);
        builder.AddComponentParameter(3, "EnableCloseButton", true);
        // BuildBody is passed as a method group cast to RenderFragment. The body is therefore
        // rebuilt from the current GameRequest and User each time the overlay renders it.
        builder.AddAttribute(4, "Body", (RenderFragment)BuildBody);
        builder.AddComponentReferenceCapture(5, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "game-request-info-overlay__content");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "game-request-info-overlay__content__game-info");
        builder.OpenComponent<MudImage>(4);
        builder.AddComponentParameter(5, "Src", GameRequest.CoverUri);
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex flex-column justify-space-between");
        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.h4);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, GameRequest.GameTitle)));
        builder.CloseComponent();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "stats-wrapper");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "game-request-info-overlay__content__game-info__stats");
        // Requests in the NotPossible state show no vote count, only the status stack below.
        if (GameRequest.RequestState != GameRequestStates.NotPossible)
        {
            builder.OpenComponent<MudStack>(15);
            builder.AddComponentParameter(16, "Spacing", 6);
            builder.AddComponentParameter(17, "Row", true);
            builder.AddComponentParameter(18, "AlignItems", (AlignItems?)AlignItems.Center);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)BuildVotesStats);
            builder.CloseComponent();
        }
        builder.OpenComponent<MudStack>(20);
        builder.AddComponentParameter(21, "Row", true);
        builder.AddComponentParameter(22, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildStatusStats);
        builder.CloseComponent();
        // These four calls close, in order, the stats div, stats-wrapper, the flex column and the
        // game-info div. The content div opened first stays open until the user block is finished.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Without a user, the divider, the remaining-points box and the voting control are all
        // left out.
        if (User != null)
        {
            builder.OpenComponent<MudDivider>(24);
            builder.AddComponentParameter(25, "Class", "my-8 divider-mobile");
            builder.CloseComponent();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "game-request-info-overlay__content__votes-info");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "game-request-info-overlay__content__votes-info__count");
            builder.OpenComponent<CytavanPlainText>(30);
            builder.AddAttribute(31, "ChildContent", Bold((string)_localizer["game_request_votes"]));
            builder.CloseComponent();

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "game-request-info-overlay__content__votes-info__box");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "vote-icon");
            builder.CloseElement();
            builder.OpenComponent<CytavanPlainText>(36);
            // With zero remaining points the number switches to the error color: 0 gives
            // var(--error-color), and 3 gives var(--primary-color).
            builder.AddComponentParameter(37, "Style",
                "color: " + (User.GameRequestPoints == 0 ? "var(--error-color)" : "var(--primary-color)") + "; line-height: normal;");
            builder.AddAttribute(38, "ChildContent", Bold(User.GameRequestPoints));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<GameRequestVote>(39);
            builder.AddComponentParameter(40, "GameRequest", GameRequest);
            builder.AddComponentParameter(41, "User", User);
            // Both callbacks go back through VoteAsync and RemoveVoteAsync, which pass them on to
            // this component's own parameters.
            builder.AddComponentParameter(42, "OnVoteClick", EventCallback.Factory.Create<int>(this, VoteAsync));
            builder.AddComponentParameter(43, "OnRemoveVoteClick", EventCallback.Factory.Create(this, RemoveVoteAsync));
            builder.AddComponentParameter(44, "IsOverlay", true);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenComponent<MudDivider>(45);
        builder.AddComponentParameter(46, "Class", "my-8");
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(47);
        builder.AddComponentParameter(48, "Elevation", 0);
        builder.AddComponentParameter(49, "Class", "game-request-info-overlay__description");
        builder.AddAttribute(50, "ChildContent", (RenderFragment)BuildDescription);
        builder.CloseComponent();

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "game-request-info-overlay__btn");
        builder.OpenComponent<CytavanButton>(53);
        builder.AddComponentParameter(54, "Text", (string)_localizer["general_close_btn_txt"]);
        builder.AddComponentParameter(55, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(56, "Variant", Variant.Outlined);
        // The close button calls CloseAsync, the same path a parent uses.
        builder.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildVotesStats(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Style", "text-transform: uppercase;");
        builder.AddComponentParameter(2, "Typo", Typo.inherit);
        builder.AddAttribute(3, "ChildContent", Bold((string)_localizer["game_request_info_overlay_votes_txt"]));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "votes-stats d-flex align-center");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "vote-icon");
        builder.CloseElement();
        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.inherit);
        builder.AddAttribute(10, "ChildContent", Bold(GameRequest.VotesCount));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildStatusStats(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.inherit);
        builder.AddComponentParameter(2, "Style", "text-transform: uppercase;");
        builder.AddAttribute(3, "ChildContent", Bold((string)_localizer["game_request_info_overlay_status_txt"]));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "status-stats d-flex align-center");
        builder.OpenComponent<RequestStatus>(6);
        // The state is shown twice: as the RequestStatus badge and as the text that
        // EnumDisplayHelper produces next to it.
        builder.AddComponentParameter(7, "Status", GameRequest.RequestState);
        builder.AddComponentParameter(8, "IsOverlay", true);
        builder.CloseComponent();
        builder.OpenComponent<CytavanPlainText>(9);
        builder.AddComponentParameter(10, "Typo", Typo.inherit);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, _enumDisplayHelper.GameRequestStatesToString(GameRequest.RequestState))));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one paragraph. A NotPossible request with both a reason and a title shows the reason
    /// text and returns early. Any other request with a title, including NotPossible without a
    /// reason, shows the state explanation. Without a title nothing is rendered.
    /// </summary>
    private void BuildDescription(RenderTreeBuilder builder)
    {
        if (GameRequest.RequestReason.HasValue && GameRequest.RequestState == GameRequestStates.NotPossible && GameRequest.GameTitle != null)
        {
            builder.OpenComponent<CytavanPlainText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                content.AddContent(0, _enumDisplayHelper.GameRequestReasonsToString(GameRequest.RequestReason.Value, GameRequest.GameTitle))));
            builder.CloseComponent();
            return;
        }

        if (GameRequest.GameTitle != null)
        {
            // Uses sequences 2 and 3 instead of reusing 0 and 1, so the two branches stay separate
            // frames when the chosen branch changes between renders.
            builder.OpenComponent<CytavanPlainText>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                content.AddContent(0, _enumDisplayHelper.GameRequestStatesToExplanationString(GameRequest.RequestState, GameRequest.GameTitle, VotingStartsInFuture()))));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps any value in a b element. AddContent with an object renders its string form, so both
    /// localized strings and the point and vote counts go through this helper. It is static because
    /// it captures only the value.
    /// </summary>
    private static RenderFragment Bold(object? value) => builder =>
    {
        builder.OpenElement(0, "b");
        builder.AddContent(1, value);
        builder.CloseElement();
    };
}
