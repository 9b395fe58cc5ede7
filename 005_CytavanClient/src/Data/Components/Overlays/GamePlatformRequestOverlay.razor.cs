/*
 * Renders an overlay where a user votes on which platforms a game should be requested for, and
 * lists platforms whose requests were declined. Parameter changes to the game, the user or the
 * supported platform set trigger InitializePlatformsAsync, which loads platform metadata and the
 * server's vote info. RefreshGamePlatformsAsync then merges that vote info with placeholder rows
 * for default platforms the game lacks, and splits the result into active and declined lists.
 * ToggleVote sends a vote or a vote removal, rebuilds the rows from the server's reply and adjusts
 * the vote counters, including GameRequestPoints on the passed-in UserDto. OpenAsync decides
 * whether the premium upsell replaces the voting view, and the render tree is built by hand from
 * these fields.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Overlays
{
    public class GamePlatformRequestOverlay : OverlayComponent
    {
        /// <summary>
        /// Added as a valueless attribute to every element and raw markup span this component
        /// emits, including those produced by BoldText, so all of them carry the same marker.
        /// </summary>
        private const string ScopeAttribute = "b-z49h28r5s2";

        /// <summary>
        /// Every row built by the last refresh: server vote entries first, then placeholders for
        /// missing default platforms.
        /// </summary>
        private readonly List<PlatformRequestOption> _platforms = new();
        /// <summary>
        /// Snapshot of SupportedPlatformIds from the last initialization, compared by
        /// OnParametersSetAsync to detect a changed platform scope.
        /// </summary>
        private readonly HashSet<long> _initializedSupportedPlatformIds = new();
        /// <summary>
        /// Ids of declined platforms whose decline reason is currently expanded. Cleared on open
        /// and on re-initialization, so every panel starts collapsed.
        /// </summary>
        private readonly HashSet<long> _expandedDeclineReasonPlatformIds = new();
        private List<PlatformRequestOption> _activePlatforms = new();
        private List<PlatformRequestOption> _declinedPlatforms = new();
        /// <summary>
        /// Platform metadata keyed by platform id. Refresh looks up every row's id here with the
        /// indexer, so an id absent from the metadata throws KeyNotFoundException.
        /// </summary>
        private Dictionary<long, GamePlatformDto> _platformMetadata = new();
        /// <summary>
        /// Default request platforms the game does not support and that have no server request yet.
        /// Refresh removes entries as server vote info arrives for them, and only re-initialization
        /// adds them back.
        /// </summary>
        private List<GamePlatforms> _missingPlatforms = new();
        private long _initializedGameId;
        private long _initializedUserId;
        /// <summary>
        /// Starting vote budget: a premium user's GameRequestPoints, otherwise the fixed maximum
        /// constant.
        /// </summary>
        private int _initialRemainingVotes;
        /// <summary>
        /// Votes the user can still cast in this overlay. ToggleVote lowers it on a successful vote
        /// and raises it on a successful removal. IsVoteButtonDisabled blocks new votes when it
        /// reaches 0.
        /// </summary>
        private int _remainingVotes;
        /// <summary>
        /// When true, BuildBody shows only the upsell section instead of the vote list.
        /// </summary>
        private bool _isUpsellVisible;

        [Inject]
        private EnumDisplayHelper _enumDisplayHelper { get; init; } = default!;

        [Inject]
        private IGamePlatformClientService _gamePlatformService { get; init; } = default!;

        [Inject]
        private IGamePlatformRequestService _gamePlatformRequestService { get; init; } = default!;

        [Inject]
        private IStringLocalizer<GamePlatformRequestOverlay> _localizer { get; init; } = default!;

        [Inject]
        private NavigationManager _navigationManager { get; init; } = default!;

        /// <summary>
        /// Largest vote count among active rows, never below 1, used as the 100% mark of the
        /// progress bars. For counts 0, 3 and 6 it is 6. With no active rows DefaultIfEmpty gives
        /// 1, and with all counts 0 Math.Max gives 1, so GetVoteProgressWidth never divides by
        /// zero.
        /// </summary>
        private int _maximumVoteCount => Math.Max(
            1,
            _activePlatforms.Select(platform => platform.VoteCount).DefaultIfEmpty(1).Max());

        [Parameter, EditorRequired]
        public long GameId { get; set; }

        [Parameter, EditorRequired]
        public IReadOnlyCollection<long> SupportedPlatformIds { get; set; } = Array.Empty<long>();

        [Parameter, EditorRequired]
        public UserDto User { get; set; } = default!;

        /// <summary>
        /// Reloads data only when the game id, the user id or the set of supported platforms
        /// differs from the last initialization, so ordinary re-renders of the parent do not repeat
        /// the service calls.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // SetEquals ignores order and duplicates, so [1, 2] and [2, 1, 1] count as the same
            // scope.
            var hasChangedPlatformScope = !_initializedSupportedPlatformIds.SetEquals(SupportedPlatformIds);

            // The stored ids start at 0 and the stored set starts empty, so the first call
            // initializes unless GameId and User.Id are both 0 and no platforms are supported.
            if (_initializedGameId == GameId &&
                _initializedUserId == User.Id &&
                !hasChangedPlatformScope)
            {
                return;
            }

            await InitializePlatformsAsync();
        }

        /// <summary>
        /// Shows the overlay. A free account lands on the upsell first, and every open starts with
        /// all decline reasons collapsed.
        /// </summary>
        public async Task OpenAsync()
        {
            _isUpsellVisible = User.AccountType == AccountTypes.Free;
            _expandedDeclineReasonPlatformIds.Clear();
            await base.OpenAsync();
        }

        /// <summary>
        /// Records the current game, user and platform scope before any await, then rebuilds all
        /// derived state. Platform metadata must be loaded before RefreshGamePlatformsAsync,
        /// because the refresh reads names and icons from it.
        /// </summary>
        private async Task InitializePlatformsAsync()
        {
            _initializedGameId = GameId;
            _initializedUserId = User.Id;

            _initializedSupportedPlatformIds.Clear();
            _initializedSupportedPlatformIds.UnionWith(SupportedPlatformIds);

            _platforms.Clear();
            _expandedDeclineReasonPlatformIds.Clear();
            _isUpsellVisible = false;
            // Premium users vote with their own remaining points. Every other account type gets
            // the maximum constant, but IsVoteButtonDisabled still blocks voting for non-premium
            // users.
            _initialRemainingVotes = User.AccountType == AccountTypes.Premium
                ? User.GameRequestPoints
                : GameRequestConstants.MaximumGameRequestPoints;
            _remainingVotes = _initialRemainingVotes;

            var platformDetails = await _gamePlatformService.GetAsync();

            // ToDictionary throws if the service returns two entries with the same Id.
            _platformMetadata = platformDetails.ToDictionary(
                platform => platform.Id);

            // Candidate placeholders are the default request platforms that the game does not
            // already support. Example: defaults {A, B, C} with support for B leaves [A, C].
            _missingPlatforms = GamePlatformRequestConstants.DefaultRequestPlatforms
                .Where(platform => !_initializedSupportedPlatformIds.Contains((long)platform))
                .ToList();

            var voteInfoList = await _gamePlatformRequestService.GetGamePlatformRequestVoteInfo(GameId);

            await RefreshGamePlatformsAsync(voteInfoList);
        }

        /// <summary>
        /// Casts a vote when the row allows one, otherwise removes the user's vote. It re-checks
        /// IsVoteButtonDisabled first, so a premium-only, requested-state row with an available
        /// action is the only case that reaches the service.
        /// </summary>
        private async Task ToggleVote(PlatformRequestOption platform)
        {
            if (IsVoteButtonDisabled(platform))
            {
                return;
            }

            // UserCanVote takes precedence, so a row reporting both flags is treated as a new
            // vote.
            if (platform.UserCanVote)
            {
                var voteInfoList = await _gamePlatformRequestService.VoteOnGamePlatformRequestAsync(
                    GameId,
                    platform.PlatformId);

                // An empty reply is treated as a failed vote. Rows and counters stay unchanged, so
                // local counts move only together with a server-confirmed refresh.
                if (voteInfoList.Count != 0)
                {
                    await RefreshGamePlatformsAsync(voteInfoList);
                    // Mutates the shared UserDto so the caller sees the spent point. The local
                    // counter moves in step with it.
                    User.GameRequestPoints -= 1;
                    _remainingVotes -= 1;
                }
            }
            else if (platform.CanRemoveVote)
            {
                // Removal needs a server request id. Placeholder rows are created with a null id,
                // so they never reach the removal call.
                if (platform.GamePlatformRequestId.HasValue)
                {
                    var voteInfoList = await _gamePlatformRequestService.RemoveVoteOnGamePlatformRequestAsync(
                        GameId,
                        platform.GamePlatformRequestId.Value);

                    if (voteInfoList.Count != 0)
                    {
                        await RefreshGamePlatformsAsync(voteInfoList);
                        User.GameRequestPoints += 1;
                        _remainingVotes += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every row from the given vote info and re-derives the active and declined
        /// lists. Each call starts from an empty _platforms, so rows never accumulate across votes.
        /// </summary>
        private async Task RefreshGamePlatformsAsync(List<GamePlatformRequestVoteInfoDto> voteInfoList)
        {
            _platforms.Clear();

            foreach (var vote in voteInfoList)
            {
                // A platform that now has a server entry stops being a placeholder. The removal is
                // permanent for this initialization, so if a later reply omits that platform, it
                // disappears from the list.
                _missingPlatforms.Remove((GamePlatforms)vote.PlatformId);

                _platforms.Add(
                    new PlatformRequestOption
                    {
                        GamePlatformRequestId = vote.GamePlatformRequestId,
                        PlatformId = vote.PlatformId,
                        VoteCount = vote.VoteCount,
                        Name = _platformMetadata[vote.PlatformId].Name ?? ((GamePlatforms)vote.PlatformId).ToString(),
                        IconUri = _platformMetadata[vote.PlatformId].IconUri,
                        RequestState = vote.RequestState,
                        CanRemoveVote = vote.UserCanRemoveVote,
                        UserCanVote = vote.UserCanVote,
                        DeclineReason = vote.RequestDeclineReason
                    });
            }

            // Placeholders look like fresh requested platforms with zero votes that the user may
            // vote on, so a first vote creates the server request.
            foreach (var platform in _missingPlatforms)
            {
                _platforms.Add(
                    new PlatformRequestOption
                    {
                        GamePlatformRequestId = null,
                        PlatformId = (long)platform,
                        VoteCount = 0,
                        Name = _platformMetadata[(long)platform].Name ?? platform.ToString(),
                        IconUri = _platformMetadata[(long)platform].IconUri,
                        RequestState = GamePlatformRequestStates.Requested,
                        UserCanVote = true
                    });
            }

            // Active rows are Requested or InProgress. Declined rows go to their own list, and any
            // other state appears in neither list, so it is not rendered.
            _activePlatforms = _platforms
                .Where(platform => platform.RequestState is GamePlatformRequestStates.Requested or GamePlatformRequestStates.InProgress)
                .ToList();

            _declinedPlatforms = _platforms
                .Where(platform => platform.RequestState == GamePlatformRequestStates.Declined)
                .ToList();
        }

        /// <summary>
        /// HashSet.Add returns false when the id is already present, so a single call flips the
        /// state. Clicking platform 4 twice expands its reason and then collapses it.
        /// </summary>
        private void ToggleDeclineReason(long platformId)
        {
            if (!_expandedDeclineReasonPlatformIds.Add(platformId))
            {
                _expandedDeclineReasonPlatformIds.Remove(platformId);
            }
        }

        /// <summary>
        /// A button is always disabled unless the row is in Requested state and the user is
        /// premium, so InProgress rows stay read-only. Otherwise it is enabled when a vote can be
        /// cast with votes left, or when a vote can be removed. Example: UserCanVote true, 0 votes
        /// remaining and CanRemoveVote false gives disabled.
        /// </summary>
        private bool IsVoteButtonDisabled(PlatformRequestOption platform)
        {
            if (platform.RequestState != GamePlatformRequestStates.Requested ||
                User.AccountType != AccountTypes.Premium)
            {
                return true;
            }

            return !((platform.UserCanVote && _remainingVotes > 0) || platform.CanRemoveVote);
        }

        /// <summary>
        /// Picks one of four tooltips: can vote, cannot vote (for example no votes left or not
        /// premium), remove vote, or already voted when removal is not allowed either.
        /// </summary>
        private string GetVoteTooltipText(PlatformRequestOption platform)
        {
            if (platform.UserCanVote)
            {
                return IsVoteButtonDisabled(platform)
                    ? _localizer["game_platform_request_tooltip_cannotvote"]
                    : _localizer["game_platform_request_tooltip_canvote"];
            }

            return IsVoteButtonDisabled(platform)
                ? _localizer["game_platform_request_tooltip_alreadyvoted"]
                : _localizer["game_platform_request_tooltip_removevote"];
        }

        /// <summary>
        /// Bar width relative to _maximumVoteCount. Example: 2 votes against a maximum of 3 gives
        /// 66.666…, formatted as "66.7%". The invariant culture keeps a dot as the decimal
        /// separator, which CSS requires.
        /// </summary>
        private string GetVoteProgressWidth(PlatformRequestOption platform)
        {
            var widthPercentage = (double)platform.VoteCount / _maximumVoteCount * 100;
            return string.Create(CultureInfo.InvariantCulture, $"{widthPercentage:0.#}%");
        }

        /// <summary>
        /// Closes the overlay before navigating away to the pricing page.
        /// </summary>
        private async Task NavigateToPricingAsync()
        {
            await CloseAsync();
            _navigationManager.NavigateTo("/pricing");
        }

        /// <summary>
        /// Runs whenever the inner overlay reports it closed, including through its close button,
        /// so the upsell flag is cleared on every close path.
        /// </summary>
        private void HandleOverlayClosed()
        {
            _isUpsellVisible = false;
        }

        /// <summary>
        /// Hand-built render tree. The sequence numbers are fixed constants that Blazor's diffing
        /// uses to match frames between renders, so each call site must keep a stable and unique
        /// number within its fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "game-platform-request-overlay-wrapper");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<CytavanOverlay>(3);
            builder.AddComponentParameter(4, "EnableCloseButton", true);
            builder.AddComponentParameter(5, "Class", "game-platform-request-overlay z-100");
            builder.AddComponentParameter(6, "OnOverlayClose", EventCallback.Factory.Create(this, HandleOverlayClosed));
            // Passing BuildBody as a RenderFragment lets the body re-render from the current
            // fields on every render of this component.
            builder.AddAttribute(7, "Body", (RenderFragment)BuildBody);
            // Keeps the rendered CytavanOverlay instance in _overlay.
            builder.AddComponentReferenceCapture(208, value => _overlay = (CytavanOverlay)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Either the upsell alone, or the title, the remaining-vote badge, one row per active
        /// platform and, when any exist, the declined section.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            if (_isUpsellVisible)
            {
                BuildUpsell(builder);
                return;
            }

            builder.OpenElement(54, "section");
            builder.AddAttribute(55, "class", "game-platform-request-overlay__content");
            builder.AddAttribute(56, ScopeAttribute);

            builder.OpenComponent<CytavanPlainText>(57);
            builder.AddComponentParameter(58, "Typo", Typo.h3);
            builder.AddComponentParameter(59, "Class", "game-platform-request-overlay__title");
            builder.AddAttribute(60, "ChildContent", BoldText(61, _localizer["game_platform_request_overlay_title"].Value));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(65);
            builder.AddComponentParameter(66, "Class", "game-platform-request-overlay__description");
            builder.AddAttribute(67, "ChildContent", (RenderFragment)(content =>
                content.AddContent(68, _localizer["game_platform_request_overlay_description"].Value)));
            builder.CloseComponent();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "game-platform-request-overlay__votes-remaining");
            builder.AddAttribute(72, ScopeAttribute);
            builder.OpenComponent<CytavanPlainText>(73);
            builder.AddComponentParameter(74, "Class", "game-platform-request-overlay__votes-remaining-label");
            builder.AddAttribute(75, "ChildContent", BoldText(76, _localizer["game_platform_request_votes_remaining"].Value));
            builder.CloseComponent();
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "game-platform-request-overlay__votes-badge");
            // The localized label is formatted with the current vote count, so screen readers get
            // the number together with its wording.
            builder.AddAttribute(82, "aria-label", _localizer["game_platform_request_votes_remaining_aria", _remainingVotes].Value);
            builder.AddAttribute(83, ScopeAttribute);
            builder.AddMarkupContent(84, $"<span class=\"game-platform-request-overlay__votes-badge-hexagon\" aria-hidden=\"true\" {ScopeAttribute}></span>");
            builder.OpenElement(85, "span");
            builder.AddAttribute(86, "class", "game-platform-request-overlay__votes-badge-value");
            builder.AddAttribute(87, ScopeAttribute);
            builder.AddContent(88, _remainingVotes);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "game-platform-request-overlay__platforms");
            builder.AddAttribute(92, ScopeAttribute);
            // Rows render in _activePlatforms order: server entries first, then placeholders.
            foreach (var platform in _activePlatforms)
            {
                BuildPlatformRow(builder, platform);
            }
            builder.CloseElement();

            if (_declinedPlatforms.Count > 0)
            {
                BuildUnavailablePlatforms(builder);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Upsell with a close button and a button that goes to pricing. The BoldText calls at 15
        /// and 26 use three sequence numbers each, and the next free numbers follow after that.
        /// </summary>
        private void BuildUpsell(RenderTreeBuilder builder)
        {
            builder.OpenElement(8, "section");
            builder.AddAttribute(9, "class", "game-platform-request-overlay__upsell");
            builder.AddAttribute(10, ScopeAttribute);

            builder.OpenComponent<CytavanPlainText>(11);
            builder.AddComponentParameter(12, "Typo", Typo.h3);
            builder.AddComponentParameter(13, "Class", "game-platform-request-overlay__title");
            builder.AddAttribute(14, "ChildContent", BoldText(15, _localizer["game_platform_request_upsell_title"].Value));
            builder.CloseComponent();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "game-platform-request-overlay__premium-heading");
            builder.AddAttribute(21, ScopeAttribute);
            builder.AddMarkupContent(22, $"<span class=\"game-platform-request-overlay__premium-heading-icon\" aria-hidden=\"true\" {ScopeAttribute}></span>");
            builder.OpenComponent<CytavanPlainText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.h3);
            builder.AddAttribute(25, "ChildContent", BoldText(26, _localizer["game_platform_request_upsell_heading"].Value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<CytavanPlainText>(30);
            builder.AddComponentParameter(31, "Class", "game-platform-request-overlay__upsell-description");
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(content =>
                content.AddContent(33, _localizer["game_platform_request_upsell_description"].Value)));
            builder.CloseComponent();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "game-platform-request-overlay__upsell-actions");
            builder.AddAttribute(37, ScopeAttribute);

            // "Maybe later" only closes the overlay. HandleOverlayClosed then resets the upsell
            // flag.
            builder.OpenComponent<CytavanButton>(38);
            builder.AddComponentParameter(39, "Text", _localizer["game_platform_request_upsell_maybe_later"].Value);
            builder.AddComponentParameter(40, "TextColor", "var(--tertiary-btn-color)");
            builder.AddComponentParameter(41, "Variant", Variant.Outlined);
            builder.AddComponentParameter(42, "Width", "100%");
            builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.CloseComponent();

            builder.OpenComponent<CytavanButton>(45);
            builder.AddComponentParameter(46, "Text", _localizer["game_platform_request_upsell_get_premium"].Value);
            builder.AddComponentParameter(47, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(48, "IsClient", true);
            builder.AddComponentParameter(49, "IconClass", "game-platform-request-overlay__cart-icon");
            builder.AddComponentParameter(50, "Color", Color.Primary);
            builder.AddComponentParameter(51, "Variant", Variant.Filled);
            builder.AddComponentParameter(52, "Width", "100%");
            builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToPricingAsync));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// One active platform: icon, name, an in-progress marker, a progress bar scaled to
        /// _maximumVoteCount, the vote button with its tooltip, and the vote total.
        /// </summary>
        private void BuildPlatformRow(RenderTreeBuilder builder, PlatformRequestOption platform)
        {
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "game-platform-request-overlay__platform-row");
            builder.AddAttribute(95, ScopeAttribute);

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "game-platform-request-overlay__platform-icon");
            // The icon is drawn through a CSS mask from IconUri, so the element's own styling
            // supplies the color.
            builder.AddAttribute(98, "style", $"mask-image: url({platform.IconUri}); -webkit-mask-image: url({platform.IconUri});");
            builder.AddAttribute(99, "role", "img");
            builder.AddAttribute(100, "aria-label", platform.Name);
            builder.AddAttribute(101, ScopeAttribute);
            builder.CloseElement();

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "game-platform-request-overlay__platform-summary");
            builder.AddAttribute(105, ScopeAttribute);
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "game-platform-request-overlay__platform-heading");
            builder.AddAttribute(108, ScopeAttribute);
            builder.OpenComponent<CytavanPlainText>(109);
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(content => content.AddContent(111, platform.Name)));
            builder.CloseComponent();
            // In-progress rows show a marker. IsVoteButtonDisabled keeps their buttons disabled.
            if (platform.RequestState == GamePlatformRequestStates.InProgress)
            {
                builder.OpenElement(112, "span");
                builder.AddAttribute(113, "class", "game-platform-request-overlay__in-progress");
                builder.AddAttribute(114, ScopeAttribute);
                builder.OpenElement(115, "i");
                builder.AddAttribute(116, ScopeAttribute);
                builder.AddContent(117, _localizer["game_platform_request_in_progress"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "game-platform-request-overlay__vote-progress");
            builder.AddAttribute(121, "role", "progressbar");
            builder.AddAttribute(122, "aria-label", _localizer["game_platform_request_vote_total_aria", platform.Name, platform.VoteCount].Value);
            builder.AddAttribute(123, "aria-valuemin", "0");
            builder.AddAttribute(124, "aria-valuemax", _maximumVoteCount);
            builder.AddAttribute(125, "aria-valuenow", platform.VoteCount);
            builder.AddAttribute(126, ScopeAttribute);
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "game-platform-request-overlay__vote-progress-fill");
            builder.AddAttribute(129, "style", "width: " + GetVoteProgressWidth(platform));
            builder.AddAttribute(130, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<MudTooltip>(132);
            builder.AddComponentParameter(133, "Placement", Placement.Left);
            builder.AddComponentParameter(134, "Text", GetVoteTooltipText(platform));
            builder.AddAttribute(135, "ChildContent", (RenderFragment)(content =>
            {
                // A row the user can no longer vote on is shown as voted. This flag drives the
                // is-voted class, aria-pressed and the choice of aria label.
                var hasVoted = !platform.UserCanVote;

                content.OpenElement(136, "button");
                content.AddAttribute(137, "type", "button");
                // When the flag is false, null is concatenated as an empty string, leaving only
                // the base class.
                content.AddAttribute(138, "class", "game-platform-request-overlay__vote-button " + (hasVoted ? "is-voted" : null));
                // Blazor omits a boolean attribute whose value is false, so an enabled button
                // carries no disabled attribute.
                content.AddAttribute(139, "disabled", IsVoteButtonDisabled(platform));
                content.AddAttribute(140, "aria-label", hasVoted
                    ? _localizer["game_platform_request_remove_vote_aria", platform.Name].Value
                    : _localizer["game_platform_request_cast_vote_aria", platform.Name].Value);
                content.AddAttribute(141, "aria-pressed", hasVoted);
                // The lambda captures this row's option, so each button toggles its own platform.
                content.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleVote(platform)));
                content.AddAttribute(143, ScopeAttribute);
                content.AddMarkupContent(144,
                    $"<span class=\"game-platform-request-overlay__vote-button-hexagon\" aria-hidden=\"true\" {ScopeAttribute}></span>" +
                    $"<span class=\"game-platform-request-overlay__vote-button-icon\" aria-hidden=\"true\" {ScopeAttribute}></span>");
                content.AddMarkupContent(145,
                    $"<span class=\"game-platform-request-overlay__vote-button-premium\" aria-hidden=\"true\" {ScopeAttribute}>" +
                    $"<span class=\"game-platform-request-overlay__vote-button-premium-background\" {ScopeAttribute}></span>" +
                    $"<span class=\"game-platform-request-overlay__vote-button-premium-icon\" {ScopeAttribute}></span></span>");
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(147);
            builder.AddComponentParameter(148, "Class", "game-platform-request-overlay__vote-total");
            // BoldText reserves sequences 150 to 152 here.
            builder.AddAttribute(149, "ChildContent", BoldText(150, platform.VoteCount));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Declined platforms, each with a trigger that expands a collapsible decline reason.
        /// </summary>
        private void BuildUnavailablePlatforms(RenderTreeBuilder builder)
        {
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "game-platform-request-overlay__unavailable");
            builder.AddAttribute(155, ScopeAttribute);
            builder.OpenComponent<CytavanPlainText>(156);
            builder.AddComponentParameter(157, "Typo", Typo.h5);
            builder.AddComponentParameter(158, "Class", "game-platform-request-overlay__unavailable-title");
            builder.AddAttribute(159, "ChildContent", BoldText(160, _localizer["game_platform_request_unavailable_title"].Value));
            builder.CloseComponent();

            foreach (var platform in _declinedPlatforms)
            {
                var isDeclineReasonExpanded = _expandedDeclineReasonPlatformIds.Contains(platform.PlatformId);
                // Combines game and platform ids so that the id linked by aria-controls is unique
                // for each declined row in the page.
                var declineDetailsId = "game-platform-request-decline-" + GameId + "-" + platform.PlatformId;

                builder.OpenElement(163, "div");
                builder.AddAttribute(164, "class", "game-platform-request-overlay__unavailable-platform " + (isDeclineReasonExpanded ? "is-expanded" : null));
                builder.AddAttribute(165, ScopeAttribute);
                // Keys each row by platform id, so Blazor matches rows by platform rather than by
                // position when the declined list changes.
                builder.SetKey(platform.PlatformId);

                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "class", "game-platform-request-overlay__unavailable-row");
                builder.AddAttribute(168, ScopeAttribute);
                builder.OpenElement(169, "div");
                builder.AddAttribute(170, "class", "game-platform-request-overlay__platform-icon");
                builder.AddAttribute(171, "style", $"mask-image: url({platform.IconUri}); -webkit-mask-image: url({platform.IconUri});");
                builder.AddAttribute(172, "role", "img");
                builder.AddAttribute(173, "aria-label", platform.Name);
                builder.AddAttribute(174, ScopeAttribute);
                builder.CloseElement();
                builder.OpenComponent<CytavanPlainText>(176);
                builder.AddAttribute(177, "ChildContent", (RenderFragment)(content => content.AddContent(178, platform.Name)));
                builder.CloseComponent();
                builder.OpenElement(180, "button");
                builder.AddAttribute(181, "type", "button");
                builder.AddAttribute(182, "class", "game-platform-request-overlay__decline-trigger");
                // bool.ToString yields "True" or "False", and ARIA expects lowercase values.
                builder.AddAttribute(183, "aria-expanded", isDeclineReasonExpanded.ToString().ToLowerInvariant());
                builder.AddAttribute(184, "aria-controls", declineDetailsId);
                builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDeclineReason(platform.PlatformId)));
                builder.AddAttribute(186, ScopeAttribute);
                builder.AddMarkupContent(187, $"<span class=\"game-platform-request-overlay__decline-icon\" aria-hidden=\"true\" {ScopeAttribute}></span>");
                builder.OpenElement(188, "i");
                builder.AddAttribute(189, ScopeAttribute);
                builder.AddContent(190, _localizer["game_platform_request_not_possible_title"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(191, $"<span class=\"game-platform-request-overlay__decline-chevron\" aria-hidden=\"true\" {ScopeAttribute}></span>");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(193, "div");
                builder.AddAttribute(194, "id", declineDetailsId);
                builder.AddAttribute(195, "class", "game-platform-request-overlay__decline-details");
                builder.AddAttribute(196, ScopeAttribute);
                builder.OpenComponent<MudCollapse>(197);
                builder.AddComponentParameter(198, "Expanded", isDeclineReasonExpanded);
                // Collapsed panels render no content, so the reason text is built only while
                // expanded.
                builder.AddAttribute(199, "ChildContent", (RenderFragment)(content =>
                {
                    if (!isDeclineReasonExpanded)
                    {
                        return;
                    }

                    content.OpenElement(200, "div");
                    content.AddAttribute(201, "class", "game-platform-request-overlay__decline-reason");
                    content.AddAttribute(202, ScopeAttribute);
                    content.OpenComponent<CytavanPlainText>(203);
                    content.AddAttribute(204, "ChildContent", (RenderFragment)(reason =>
                    {
                        reason.OpenElement(205, "i");
                        reason.AddAttribute(206, ScopeAttribute);
                        // The decline reason enum is turned into display text by the injected
                        // helper.
                        reason.AddContent(207, _enumDisplayHelper.GamePlatformRequestDeclinedReasonsToString(platform.DeclineReason));
                        reason.CloseElement();
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps text in a scoped b element. It uses sequence, sequence + 1 and sequence + 2, so
        /// callers must leave those three numbers free within the enclosing fragment.
        /// </summary>
        private static RenderFragment BoldText(int sequence, object? text) => builder =>
        {
            builder.OpenElement(sequence, "b");
            builder.AddAttribute(sequence + 1, ScopeAttribute);
            builder.AddContent(sequence + 2, text);
            builder.CloseElement();
        };
    }
}
