/*
 * Renders a game request card that forwards voting to its parent and opens an info overlay on a
 * click or on Enter. The overlay and the vote widget get the same GameRequest and User, plus
 * callbacks that relay to OnVoteClick and OnRemoveVoteClick, so a vote from either place reaches
 * the parent the same way. The overlay instance is captured by reference while rendering. The
 * wrapper's keydown handler and the info area's click handler then open that captured overlay.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.FrontendComponents.Components.Statuses;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.FrontendComponents.Components.Cards;

public class CytavanGameRequestCard : ComponentBase
{
    [Parameter]
    public GameRequestDto GameRequest { get; set; }

    [Parameter]
    public UserDto User { get; init; }

    [Parameter]
    public EventCallback<int> OnVoteClick { get; init; }

    [Parameter]
    public EventCallback OnRemoveVoteClick { get; init; }

    [Parameter]
    public bool LazyLoad { get; init; }

    [Parameter]
    public bool IsClient { get; init; }

    [Inject]
    private IStringLocalizer _localizer { get; init; }

    /// <summary>
    /// Starts as a standalone instance and is replaced through the reference capture once the
    /// overlay is rendered. The open handlers call whatever instance the field holds at that
    /// moment.
    /// </summary>
    private GameRequestInfoOverlay _infoOverlay = new GameRequestInfoOverlay();

    /// <summary>
    /// Passes the vote amount from the overlay or the vote widget to the parent unchanged.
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
    /// Only Enter and NumpadEnter open the overlay, and every other key is ignored.
    /// </summary>
    private async void InfoOverlayOpenAsync(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
            await _infoOverlay.OpenAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "game-request-card-wrapper");
        // A tabindex of 0 puts the wrapper in the tab order, which lets it receive the keydown
        // events handled above.
        builder.AddAttribute(2, "tabindex", "0");
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, InfoOverlayOpenAsync));

        // The overlay is rendered even when GameRequest is null, unlike the info area below.
        builder.OpenComponent<GameRequestInfoOverlay>(4);
        builder.AddComponentParameter(5, "GameRequest", GameRequest);
        builder.AddComponentParameter(6, "User", User);
        builder.AddComponentParameter(7, "OnVoteClick", EventCallback.Factory.Create<int>(this, VoteAsync));
        builder.AddComponentParameter(8, "OnRemoveVoteClick", EventCallback.Factory.Create(this, RemoveVoteAsync));
        builder.AddComponentReferenceCapture(9, overlay => _infoOverlay = (GameRequestInfoOverlay)overlay);
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "game-request-card");
        // Without a request, the cover, title and status are skipped, but the vote widget still
        // renders and receives a null GameRequest.
        if (GameRequest != null)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "game-request-card__info-wrapper");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _infoOverlay.OpenAsync()));

            builder.OpenComponent<MudImage>(15);
            // Lazy mode leaves Src empty and puts the cover URI in data-src with the class "lazy".
            // Otherwise Src gets the URI and the other two are empty strings.
            builder.AddComponentParameter(16, "Src", LazyLoad ? "" : GameRequest.CoverUri);
            builder.AddComponentParameter(17, "data-src", LazyLoad ? GameRequest.CoverUri : "");
            builder.AddComponentParameter(18, "Class", LazyLoad ? "lazy" : "");
            // The int? casts make the boxed values match MudImage's nullable Width and Height
            // parameters.
            builder.AddComponentParameter(19, "Width", (int?)220);
            builder.AddComponentParameter(20, "Height", (int?)103);
            builder.AddComponentParameter(21, "Alt", (string)_localizer["game_card_img_alt", GameRequest.GameTitle ?? string.Empty]);
            builder.CloseComponent();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "game-request-card__info-wrapper__text-content");
            // Client mode shows the same title in body2 typography instead of h4.
            if (IsClient)
            {
                builder.OpenComponent<CytavanPlainText>(24);
                builder.AddComponentParameter(25, "Typo", Typo.body2);
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(27, GameRequest.GameTitle);
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<CytavanPlainText>(28);
                builder.AddComponentParameter(29, "Typo", Typo.h4);
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(31, GameRequest.GameTitle);
                }));
                builder.CloseComponent();
            }
            // Shows the request's current state, with its hint enabled.
            builder.OpenComponent<RequestStatus>(32);
            builder.AddComponentParameter(33, "ShowHint", true);
            builder.AddComponentParameter(34, "Status", GameRequest.RequestState);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenComponent<GameRequestVote>(35);
        builder.AddComponentParameter(36, "GameRequest", GameRequest);
        builder.AddComponentParameter(37, "User", User);
        builder.AddComponentParameter(38, "OnVoteClick", EventCallback.Factory.Create<int>(this, VoteAsync));
        builder.AddComponentParameter(39, "OnRemoveVoteClick", EventCallback.Factory.Create(this, RemoveVoteAsync));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
