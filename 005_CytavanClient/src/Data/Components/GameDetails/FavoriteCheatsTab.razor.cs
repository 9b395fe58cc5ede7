/*
 * Renders a game-details tab that lists the current user's favorite cheats, or a premium upsell
 * prompt when the user's account type is Free. On each parameter update, OnParametersSet narrows
 * the incoming cheats to visible favorites and the groups that contain them. BuildRenderTree then
 * draws either the prompt or those groups, with each cheat shown as a CytavanClientCheatRow. A
 * description overlay is rendered in both branches, and a reference to it is captured during
 * rendering. ShowCheatDescriptionAsync and CloseDescriptionOverlay share _descriptionCheat with
 * BuildDescriptionBody, and they open or close the captured overlay.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models;
using Cytavan.Models.Cheats;
using Cytavan.Models.Enums;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.GameDetails;

public class FavoriteCheatsTab : ComponentBase
{
    /// <summary>
    /// A valueless attribute added to every element this component emits, including the literal
    /// markup strings below, so that all of them carry the same marker.
    /// </summary>
    private const string ScopeId = "b-yesuxfy9id";

    /// <summary>
    /// Static inner markup for the size toggle button: a wrapper holding four corner arrow spans,
    /// which are hidden from assistive technology.
    /// </summary>
    private const string ToggleIconMarkup =
        "<span class=\"content-size-toggle__icon\" aria-hidden=\"true\" b-yesuxfy9id>" +
        "<span class=\"content-size-toggle__arrow content-size-toggle__arrow--top-left\" b-yesuxfy9id></span>\n" +
        "<span class=\"content-size-toggle__arrow content-size-toggle__arrow--top-right\" b-yesuxfy9id></span>\n" +
        "<span class=\"content-size-toggle__arrow content-size-toggle__arrow--bottom-left\" b-yesuxfy9id></span>\n" +
        "<span class=\"content-size-toggle__arrow content-size-toggle__arrow--bottom-right\" b-yesuxfy9id></span></span>";

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; } = null!;
    [Parameter]
    public IReadOnlyList<CheatGroupSyncDto> CheatGroups { get; set; } = null!;
    [Parameter]
    public IReadOnlyList<CheatRowClientDto> Cheats { get; set; } = null!;
    [Parameter]
    public EventCallback<CheatUpdateType> CheatUpdated { get; set; }
    [Parameter]
    public GameDetailsModel? Game { get; set; }
    [Parameter]
    public TgvSyncDto? Version { get; set; }
    [Parameter]
    public bool ShowCheatTypeIcons { get; set; }
    [Parameter]
    public bool LeftPanelCollapsed { get; set; }
    [Parameter]
    public EventCallback ContentSizeToggle { get; set; }
    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = null!;
    [Inject]
    private IStringLocalizer _localizer { get; init; } = null!;

    /// <summary>
    /// Derived from Cheats and CheatGroups in OnParametersSet. The render methods read these lists
    /// and never modify them.
    /// </summary>
    private List<CheatRowClientDto> _favoriteCheats = [];
    private List<CheatGroupSyncDto> _favoriteGroups = [];
    /// <summary>
    /// The cheat whose description the overlay currently shows. It is null while the overlay is
    /// closed.
    /// </summary>
    private CheatDataDto? _descriptionCheat;
    /// <summary>
    /// Assigned through the reference capture in BuildRenderTree, so it is only set after the first
    /// render.
    /// </summary>
    private CytavanOverlay? _descriptionOverlay;

    /// <summary>
    /// False when no Game was supplied.
    /// </summary>
    private bool _automaticPreparePresent => Game?.IsPrepareAutomatic ?? false;

    /// <summary>
    /// Rebuilds both lists from scratch on every parameter set, so favorites toggled elsewhere show
    /// up or disappear on the next parent render.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Only favorites whose status is above Hidden (free, premium, team) are listed, so this
        // depends on the order of the CheatStatus values.
        _favoriteCheats = [.. Cheats.Where(c => c.CheatData.Status > CheatStatus.Hidden && c.IsFavorite)];
        // With automatic preparation, the ActivateFirstCheatGroupId group is dropped from the
        // favorites, and so its group header is dropped too.
        if (_automaticPreparePresent)
        {
            _favoriteCheats = [..
                _favoriteCheats.Where(c => 
                c.CheatData.CheatGroupId != CheatConstants.ActivateFirstCheatGroupId)];
        }
        // Keeps the order of CheatGroups and includes a group only if at least one remaining
        // favorite belongs to it. For example, favorites in groups 3 and 7 with CheatGroups
        // ordered 7, 3, 5 give the groups 7 and 3.
        _favoriteGroups = [.. CheatGroups.Where(cg => _favoriteCheats.Any(c => c.CheatData.CheatGroupId == cg.Id))];
    }

    /// <summary>
    /// Handler for a cheat row's description request. It relies on the overlay reference having
    /// been captured by an earlier render.
    /// </summary>
    private async Task ShowCheatDescriptionAsync(CheatDataDto cheat)
    {
        // Set before the overlay opens, so that BuildDescriptionBody renders this cheat's name and
        // text.
        _descriptionCheat = cheat;

        await MatomoProviderJs.TrackEvent(_jsRuntime,
            MatomoEventConstants.EventCategoryGameDetails,
            MatomoEventConstants.EventActionReadCheatDescription,
            "Description read for " + _descriptionCheat.CheatName);

        await _descriptionOverlay!.OpenAsync();
    }

    /// <summary>
    /// Closes the overlay first and then clears the cheat. After that, the body's null-conditional
    /// reads give an empty title and an empty description.
    /// </summary>
    private async Task CloseDescriptionOverlay()
    {
        await _descriptionOverlay!.CloseAsync();
        _descriptionCheat = null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Free accounts see only the premium prompt, never the list or the status messages. The
        // overlay below is still rendered for them.
        if (CurrentUser.AccountType == AccountTypes.Free)
        {
            BuildPremiumPrompt(builder);
        }
        else
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "id", "cheat-list-el");
            builder.AddAttribute(22, "class", "cheat-list");
            builder.AddAttribute(23, ScopeId);
            // The toggle uses a region, so its inner sequence numbers start from 0 without
            // clashing with the ones used here.
            AddContentSizeToggle(builder, 24);

            // At most one of these four outcomes is rendered, in priority order: outdated trainer,
            // admin rights, no favorites, then the group list. Each branch has its own sequence
            // number so that the diff can tell them apart.
            if (Game?.HasInvalidDependencies ?? false)
            {
                AddMessagePaper(builder, 25, "error-text", Typo.body1, "trainer_version_outdated");
            }
            else if (Game?.RequiresAdminRights ?? false)
            {
                AddMessagePaper(builder, 26, "error-text", Typo.body1, "admin_rights_required_text");
            }
            else if (!_favoriteCheats.Any())
            {
                AddMessagePaper(builder, 27, "text", Typo.h3, "game_details_no_favorites");
            }
            else
            {
                builder.OpenComponent<MudPaper>(28);
                builder.AddComponentParameter(29, "Class", "cheat-list__paper");
                builder.AddComponentParameter(30, "Elevation", 0);
                // The group list is passed as a fragment and is built by BuildFavoriteGroups when
                // the MudPaper renders its child content.
                builder.AddAttribute(31, "ChildContent", (RenderFragment)BuildFavoriteGroups);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        // The overlay stays in the tree whether or not it is open, so the captured reference stays
        // valid between the open and close calls.
        builder.OpenComponent<CytavanOverlay>(40);
        builder.AddComponentParameter(41, "EnableCloseButton", true);
        builder.AddComponentParameter(42, "Class", "default-overlay");
        builder.AddAttribute(43, "Body", (RenderFragment)BuildDescriptionBody);
        builder.AddComponentReferenceCapture(44, overlay => _descriptionOverlay = (CytavanOverlay)overlay);
        builder.CloseComponent();
    }

    /// <summary>
    /// The prompt is a title and body text from the localizer, followed by a premium button that
    /// links to /pricing. It includes the same size toggle as the list view.
    /// </summary>
    private void BuildPremiumPrompt(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "Class", "favorites-premium-prompt");
        builder.AddAttribute(2, ScopeId);
        AddContentSizeToggle(builder, 3);
        builder.AddMarkupContent(4, "\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "favorites-premium-prompt__text");
        builder.AddAttribute(7, ScopeId);

        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.h3);
        builder.AddComponentParameter(10, "Class", "favorites-premium-prompt__title");
        builder.AddAttribute(11, "ChildContent", TextContent(_localizer["game_details_free_favorite_tab_title"]));
        builder.CloseComponent();

        builder.AddMarkupContent(12, "\n");

        builder.OpenComponent<CytavanPlainText>(13);
        builder.AddComponentParameter(14, "Class", "favorites-premium-prompt__text");
        builder.AddAttribute(15, "ChildContent", TextContent(_localizer["game_details_free_favorite_tab_text"]));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(16, "\n");

        builder.OpenComponent<CytavanButton>(17);
        builder.AddComponentParameter(18, "Text", (string)_localizer["premium_btn"]);
        builder.AddComponentParameter(19, "TextColor", "var(--premium-btn-color)");
        builder.AddComponentParameter(20, "IconClass", "crown-icon");
        builder.AddComponentParameter(21, "IsClient", true);
        builder.AddComponentParameter(22, "Padding", "5px 40px");
        builder.AddComponentParameter(23, "Variant", Variant.Filled);
        builder.AddComponentParameter(24, "Color", Color.Secondary);
        builder.AddComponentParameter(25, "Class", "get-premium-btn heartbeat");
        builder.AddComponentParameter(26, "Href", "/pricing");
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The toggle's class and its localized aria-label switch with LeftPanelCollapsed. Clicks are
    /// forwarded to the parent's ContentSizeToggle callback, with this component as the receiver.
    /// </summary>
    private void AddContentSizeToggle(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "content-size-toggle " + (LeftPanelCollapsed ? "content-size-toggle--collapse" : "content-size-toggle--expand"));
        builder.AddAttribute(3, "aria-label", (string)_localizer[LeftPanelCollapsed ? "home_page_drawer_button_collapse" : "home_page_drawer_button_expand"]);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ContentSizeToggle));
        builder.AddAttribute(5, ScopeId);
        builder.AddMarkupContent(6, ToggleIconMarkup);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws a flat paper that holds one localized message. The region lets callers give a single
    /// sequence number for each message variant.
    /// </summary>
    private void AddMessagePaper(RenderTreeBuilder builder, int sequence, string textClass, Typo typo, string localizationKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "cheat-list__paper top-padded");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<CytavanPlainText>(0);
            paper.AddComponentParameter(1, "Class", textClass);
            paper.AddComponentParameter(2, "Typo", typo);
            paper.AddAttribute(3, "ChildContent", TextContent(_localizer[localizationKey]));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Draws one grid block for each favorite group: a header with the icon and name, followed by
    /// that group's favorite cheats.
    /// </summary>
    private void BuildFavoriteGroups(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cheat-list__group-container");
        builder.AddAttribute(2, ScopeId);

        foreach (var group in _favoriteGroups)
        {
            // Cheats are sorted by SortIndex within each group. OrderBy is stable, so cheats with
            // equal indexes keep their incoming order.
            var groupCheats = _favoriteCheats
                .Where(c => c.CheatData.CheatGroupId == group.Id)
                .OrderBy(c => c.CheatData.SortIndex)
                .ToList();
            // Cheats with a custom value take two rows, and two more rows are added on top. For
            // example, three cheats where one has a custom value give 2 + 1 + 1 + 2 = 6, which
            // yields "grid-row: span 6;".
            var rowSpan = groupCheats.Sum(c => c.HasCustomValue ? 2 : 1) + 2;

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", $"cheat-group-{group.Id}-el");
            builder.AddAttribute(5, "class", "cheat-list__group");
            builder.AddAttribute(6, "style", "grid-row: span " + rowSpan + ";");
            builder.AddAttribute(7, ScopeId);
            // The key pairs the version with the group id. When the version changes, the group
            // elements are recreated instead of reused. Keys must be unique among siblings, and
            // Blazor throws an error on duplicates.
            builder.SetKey((Version?.Id, group.Id));

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "cheat-list__group-header d-flex align-center");
            builder.AddAttribute(10, ScopeId);

            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "cheat-list__group-icon");
            builder.AddAttribute(13, "src", group.IconUri);
            // The icon is drawn as a CSS mask, using the group's icon URI as the mask image.
            builder.AddAttribute(14, "style", "-webkit-mask-image: url(" + group.IconUri + ")");
            builder.AddAttribute(15, ScopeId);
            builder.CloseElement();

            builder.AddMarkupContent(16, "\n");

            builder.OpenComponent<CytavanPlainText>(17);
            builder.AddComponentParameter(18, "Typo", Typo.inherit);
            builder.AddAttribute(19, "ChildContent", TextContent(group.Name));
            builder.CloseComponent();

            builder.CloseElement();

            // Each row is keyed by version and cheat id, so a row keeps its component state across
            // re-renders of the same version.
            foreach (var cheat in groupCheats)
            {
                builder.OpenComponent<CytavanClientCheatRow>(20);
                builder.AddComponentParameter(21, "Cheat", cheat);
                builder.AddComponentParameter(22, "ShowCheatTypeIcons", ShowCheatTypeIcons);
                // Description requests come back to ShowCheatDescriptionAsync in this component.
                // Update notifications are forwarded to the parent's CheatUpdated callback.
                builder.AddComponentParameter(23, "OnShowCheatDescription", EventCallback.Factory.Create<CheatDataDto>(this, ShowCheatDescriptionAsync));
                builder.AddComponentParameter(24, "OnCheatUpdated", EventCallback.Factory.Create<CheatUpdateType>(this, CheatUpdated));
                builder.SetKey((Version?.Id, cheat.CheatData.Id));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Reads _descriptionCheat when it renders. Before any cheat is chosen, or after the overlay is
    /// closed, it shows an empty title and description.
    /// </summary>
    private void BuildDescriptionBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center justify-center");
        builder.AddAttribute(2, ScopeId);
        builder.AddMarkupContent(3, "<div class=\"description-overlay__icon mr-1\" b-yesuxfy9id></div>\n");

        builder.OpenComponent<CytavanPlainText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h3);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(0, "b");
            title.AddAttribute(1, ScopeId);
            title.AddContent(2, _descriptionCheat?.CheatName);
            title.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(7, "\n\n");

        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Class", "d-block mt-5");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
            text.AddContent(0, new MarkupString(_descriptionCheat?.Description ?? ""))));
        builder.CloseComponent();

        builder.AddMarkupContent(11, "\n\n");

        builder.OpenComponent<CytavanButton>(12);
        builder.AddComponentParameter(13, "Text", (string)_localizer["general_ok_button_text"]);
        builder.AddComponentParameter(14, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(15, "Variant", Variant.Filled);
        builder.AddComponentParameter(16, "Color", Color.Primary);
        builder.AddComponentParameter(17, "Class", "mt-6");
        // The OK button closes the overlay through the same path as CloseDescriptionOverlay, which
        // also clears the current cheat.
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDescriptionOverlay));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a plain string as a fragment with a single text node at sequence 0. A null text adds
    /// no visible content.
    /// </summary>
    private static RenderFragment TextContent(string? text) => content => content.AddContent(0, text);
}
