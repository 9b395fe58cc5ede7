/*
 * Renders the skin settings tab: a preview of the selected skin, with a buy button when it is
 * locked and has a price, a skin list grouped by tier that can be filtered by tier and by unlocked
 * state, and a payment error overlay when ErrorCodeString is set. InitializeData loads the user
 * profile on every initialization, but it loads the skins and prices only once, guarded by
 * IsContextInitialized. Clicking a skin runs OnSkinSelected, which updates _selectedSkin and the
 * view model and notifies the parent. IsModified then compares the model against the stored
 * profile. SaveChangesAsync writes the chosen skin into the profile, saves it and reports a
 * changed skin to analytics, while DiscardChanges restores the model and the selection from the
 * profile.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Payment;
using Cytavan.Models.Skins;

namespace Cytavan.Client.Data.Components.Settings.Application;

/// <summary>
/// Settings tab built entirely in C# through BuildRenderTree; it supplies IsContextModified,
/// SaveChangesAsync and DiscardChanges to its SettingsEditTabComponent base.
/// </summary>
public class SkinTab : SettingsEditTabComponent
{
    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private NavigationManager _navigationManager { get; init; } = null!;
    [Inject] private Cytavan.Client.Services.UserProfileStorageService _profileService { get; init; } = null!;
    [Inject] private Cytavan.Client.Services.Interfaces.IAccountBasicInfoClientService _accountBasicInfoClientService { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    [Inject] private IPaymentService _paymentService { get; init; } = null!;
    /// <summary>
    /// A non-empty value makes BuildRenderTree emit the payment error overlay and makes the first
    /// render open it. The value is matched against PaymentSystemError full names, and each overlay
    /// button handler sets it back to null.
    /// </summary>
    [Parameter] public string ErrorCodeString { get; set; } = null!;
    /// <summary>
    /// Internal name to preselect on initialization instead of the profile's skin; it must match a
    /// loaded skin or the First call in InitializeData throws.
    /// </summary>
    [Parameter] public string? DefaultSelectedSkin { get; set; }
    /// <summary>
    /// Invoked on every skin selection, including the one made during initialization, so the parent
    /// can re-read IsContextModified.
    /// </summary>
    [Parameter] public EventCallback OnModifiedStateChanged { get; set; }

    /// <summary>
    /// Assigned only by the component reference capture in BuildRenderTree, which runs only while
    /// ErrorCodeString is non-empty.
    /// </summary>
    private Cytavan.FrontendComponents.Components.CytavanOverlay _paymentErrorOverlay = null!;
    private Cytavan.Client.Data.Objects.UserProfile _userProfile = null!;
    /// <summary>
    /// Skins grouped by TierLevel in ascending key order; both the skin list and the tier dropdown
    /// iterate these groups.
    /// </summary>
    private List<IGrouping<int, UserSkinDto>> _skinGroups = [];
    private UserSkinDto _selectedSkin = null!;
    /// <summary>
    /// The profile's skin at initialization; it is set only in InitializeData, so later saves do
    /// not change it.
    /// </summary>
    private UserSkinDto _currentSkin = null!;
    /// <summary>
    /// Stays null when the pricing overview or its SkinPrices list is null; the buy button checks
    /// for this before using it.
    /// </summary>
    private List<SkinPriceDto> _skinPrices = null!;
    private SkinsPricingOverviewDto _skinPricesDto = null!;
    private string _currencySymbol = null!;

    public override bool IsContextModified => IsModified();
    private Data.Objects.ViewModel.SkinTabViewModel _model { get; set; } = new();
    private bool _showOnlyUnlockedSkins { get; set; }
    /// <summary>
    /// Tier filter value, where 0 means all tiers, matching the first dropdown item in
    /// RenderTierFilterItems.
    /// </summary>
    private int _showSelectedSkinTiers { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await InitializeData();

    }

    /// <summary>
    /// The overlay reference exists only after a render has emitted it, so opening happens here on
    /// the first render rather than during initialization.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender
        && !string.IsNullOrEmpty(ErrorCodeString))
        {
            await _paymentErrorOverlay.OpenAsync();
            StateHasChanged();
        }
    }

    public override async Task<bool> SaveChangesAsync()
    {

        // Returns false and saves nothing when IsModified reports no change, for example when the
        // selected skin is still locked.
        if (IsContextModified == false)
        {
            return false;
        }

        // The model name is copied into the loaded profile object before the whole profile is
        // saved.
        _userProfile.AppSettings.SkinInternalName = _model.SkinInternalName;

        await _profileService.SaveAsync(_userProfile);

        // Analytics fire only when the saved skin differs by Id from _currentSkin, the skin loaded
        // at initialization.
        if (_selectedSkin.Id != _currentSkin.Id)
        {
            // Records the new skin name as a custom dimension, then sends an event naming both
            // skins, e.g. "Change Skin from a to b".
            await MatomoProviderJs.SetCustomDimension(
                    _jsRuntime,
                    MatomoCustomDimensions.Skin,
                    _model.SkinInternalName
               );
            await MatomoProviderJs.TrackEvent(
                _jsRuntime,
                MatomoEventConstants.EventCategoryApplicationSettings,
                MatomoEventConstants.EventActionChangeInterfaceSetting,
                $"Change Skin from {_currentSkin.InternalName} to {_model.SkinInternalName}"
            );
        }

        return true;
    }

    public override void DiscardChanges()
    {

        // Before InitializeData has loaded the profile there is nothing to restore, so the call
        // does nothing.
        if (_userProfile is not null)
        {
            _model = new()
            {
                SkinInternalName = _userProfile.AppSettings.SkinInternalName
            };

            // Re-selects the profile's skin across all tier groups without invoking
            // OnModifiedStateChanged; First throws if that name is missing from the loaded skins.
            _selectedSkin = _skinGroups
            .SelectMany(grp => grp)
            .First(s => s.InternalName == _model.SkinInternalName);
        }
    }

    private async Task InitializeData()
    {
        // The profile is reloaded on every initialization, even when the skin data below is
        // already loaded.
        _userProfile = await _profileService.LoadAsync(true);

        // The flag is set before the awaits below, so a later call finds it true even while
        // loading is still in progress, and skins and prices are fetched only once.
        if (!IsContextInitialized)
        {
            IsContextInitialized = true;

            _model = new()
            {
                SkinInternalName = _userProfile.AppSettings.SkinInternalName
            };

            var skins = await _accountBasicInfoClientService.GetSkinsAsync();

            // Example: skins with tiers 3, 1, 1 give two groups, key 1 with two skins and then key
            // 3 with one.
            _skinGroups = skins
            .GroupBy(s => s.TierLevel)
            .OrderBy(grp => grp.Key)
            .ToList();

            // First throws if the profile's skin name is not among the loaded skins.
            _currentSkin = skins.First(s => s.InternalName == _userProfile.AppSettings.SkinInternalName);
            // Selecting through OnSkinSelected also sets the model name. When DefaultSelectedSkin
            // differs from the profile's skin and is unlocked, the tab therefore starts out
            // modified.
            OnSkinSelected(skins.First(s => s.InternalName == (DefaultSelectedSkin ?? _userProfile.AppSettings.SkinInternalName)));

            _skinPricesDto = await _paymentService.GetSkinsPricingOverviewAsync();

            // If either the overview or its price list is null, _skinPrices and _currencySymbol
            // stay null and no buy button is shown.
            if (_skinPricesDto is not null && _skinPricesDto.SkinPrices is not null)
            {
                _skinPrices = _skinPricesDto.SkinPrices;
                _currencySymbol = _skinPricesDto?.CurrencySymbol!;
            }
        }
    }

    /// <summary>
    /// The tab counts as modified only when the chosen name differs from the profile and the
    /// selected skin is unlocked, so a locked skin can be previewed but never saved.
    /// </summary>
    private bool IsModified()
    {
        if (!IsContextInitialized)
        {
            return false;
        }

        return _model.SkinInternalName != _userProfile.AppSettings.SkinInternalName
            && _selectedSkin.IsUnlocked;
    }

    /// <summary>
    /// Called by each skin's click handler in RenderSkinList and once from InitializeData. The
    /// parent callback is invoked after both fields are updated so that IsModified sees the new
    /// state.
    /// </summary>
    private void OnSkinSelected(UserSkinDto skin)
    {
        _selectedSkin = skin;
        _model.SkinInternalName = skin.InternalName;

        OnModifiedStateChanged.InvokeAsync();
    }

    /// <summary>
    /// Only changes the flag; the EventCallback created with this as receiver triggers the
    /// re-render that applies the filter in RenderSkinList.
    /// </summary>
    private void FilterSkins(bool showOnlyUnlocked)
    {
        _showOnlyUnlockedSkins = showOnlyUnlocked;
    }

    /// <summary>
    /// Clearing ErrorCodeString keeps the overlay out of the next render, in addition to closing
    /// it.
    /// </summary>
    async void ClosePaymentErrorOverlay()
    {
        ErrorCodeString = null!;
        await _paymentErrorOverlay.CloseAsync();
    }

    /// <summary>
    /// Clears the error so the overlay is not rendered again, then navigates to the new-ticket
    /// page.
    /// </summary>
    void OnOpenTicketClick()
    {
        ErrorCodeString = null!;
        _navigationManager.NavigateTo($"/support/new-ticket");
    }

    async void OnOkClick()
    {
        ErrorCodeString = null!;
        await _paymentErrorOverlay.CloseAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed per call site, and each helper render method uses its own range
    /// (100, 120, 200, 300, 400) so that they never collide with these.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "skin-tab-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "skin-tab-container__section");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "skin-tab-container__field");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "skin-tab-container__field-content");

        // _selectedSkin is null until InitializeData has loaded the skins (a render can come between
        // its awaits). The preview and the skin list are skipped until then because both read the
        // loaded skin data.
        if (_selectedSkin is not null)
        {
            builder.OpenComponent<MudGrid>(8);
            builder.AddComponentParameter(9, "Spacing", 0);
            builder.AddComponentParameter(10, "Justify", Justify.FlexEnd);
            builder.AddComponentParameter(11, "Class", "mud-width-full");
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)RenderSelectedSkinPreview);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "skin-tab-container__section");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "skin-tab-container__section-header");

        builder.OpenComponent<CytavanPlainText>(17);
        builder.AddComponentParameter(18, "Class", "skin-tab-container__section-title");
        builder.CloseComponent();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "right-side__how-to");

        builder.OpenComponent<CytavanDropdown<int>>(21);
        builder.AddComponentParameter(22, "IsClient", true);
        builder.AddComponentParameter(23, "Class", "right-side__how-to__filter_dropdown");
        // The dropdown is bound by hand: Value supplies _showSelectedSkinTiers and ValueChanged
        // writes the chosen tier back, which re-renders the filtered list.
        builder.AddComponentParameter(24, "Value", _showSelectedSkinTiers);
        builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _showSelectedSkinTiers = value; }));
        builder.AddComponentParameter(26, "ChildContent", (RenderFragment)RenderTierFilterItems);
        builder.CloseComponent();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "d-flex gap-2 right-side__how-to__filter");

        builder.OpenComponent<MudLink>(29);
        // Exactly one of the two filter links gets the "active" class, depending on
        // _showOnlyUnlockedSkins.
        builder.AddComponentParameter(30, "Class", _showOnlyUnlockedSkins ? "null" : "active");
        builder.AddComponentParameter(31, "Typo", Typo.inherit);
        builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FilterSkins(false)));
        builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(34, (string)_localizer["skin_filter_all"])));
        builder.CloseComponent();

        builder.OpenComponent<MudLink>(35);
        builder.AddComponentParameter(36, "Class", _showOnlyUnlockedSkins ? "active" : "null");
        builder.AddComponentParameter(37, "Typo", Typo.inherit);
        builder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FilterSkins(true)));
        builder.AddComponentParameter(39, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(40, (string)_localizer["skin_filter_owned"])));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "skin-tab-container__field");
        builder.AddMarkupContent(43, "<div class=\"skin-tab-container__field-header\"></div>");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "skin-tab-container__field-content");

        if (_selectedSkin is not null)
        {
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "skin-tab-scrollable");
            builder.OpenComponent<MudPaper>(48);
            builder.AddComponentParameter(49, "Class", "skin-list");
            builder.AddComponentParameter(50, "ChildContent", (RenderFragment)RenderSkinList);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The overlay is rendered only while ErrorCodeString is non-empty; its reference capture
        // fills _paymentErrorOverlay, which OnAfterRenderAsync and the button handlers use.
        if (!string.IsNullOrEmpty(ErrorCodeString))
        {
            builder.OpenElement(51, "div");
            builder.OpenComponent<CytavanOverlay>(52);
            builder.AddComponentParameter(53, "EnableCloseButton", false);
            builder.AddComponentParameter(54, "Class", "default-overlay");
            builder.AddComponentParameter(55, "Body", (RenderFragment)RenderPaymentErrorBody);
            builder.AddComponentReferenceCapture(56, value => _paymentErrorOverlay = (CytavanOverlay)value);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Lays out the preview row: a zero-basis image item holding the selected skin's picture and a
    /// flexible text column filled by RenderSelectedSkinDetails.
    /// </summary>
    private void RenderSelectedSkinPreview(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(100);
        builder.AddComponentParameter(101, "Style", "flex: 0 0 0px;");
        builder.AddComponentParameter(102, "ChildContent", (RenderFragment)(imageBuilder =>
        {
            imageBuilder.OpenComponent<MudImage>(103);
            imageBuilder.AddComponentParameter(104, "Class", "skin-tab-card-preview-image");
            imageBuilder.AddComponentParameter(105, "Src", _selectedSkin.ImageUri);
            imageBuilder.AddComponentParameter(106, "Fluid", true);
            imageBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(107);
        builder.AddComponentParameter(108, "xs", 12);
        builder.AddComponentParameter(109, "sm", 0);
        builder.AddComponentParameter(110, "Style", "flex: 1 1 0px;");
        builder.AddComponentParameter(111, "Class", "skin-tab-card-text-column");
        builder.AddComponentParameter(112, "ChildContent", (RenderFragment)RenderSelectedSkinDetails);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the selected skin's name, its localized description from the key
    /// "skin.&lt;InternalName&gt;.description" rendered as markup, a not-collected notice and, when
    /// applicable, a buy button.
    /// </summary>
    private void RenderSelectedSkinDetails(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(120);
        builder.AddComponentParameter(121, "Typo", Typo.h3);
        builder.AddComponentParameter(122, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(123, _selectedSkin.Name)));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(124);
        builder.AddComponentParameter(125, "Typo", Typo.inherit);
        builder.AddComponentParameter(126, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(127, new MarkupString(_localizer[$"skin.{_selectedSkin.InternalName}.description"]))));
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(128);
        builder.AddComponentParameter(129, "Class", "error-text mt-2");
        builder.AddComponentParameter(130, "Typo", Typo.inherit);
        builder.AddComponentParameter(131, "ChildContent", (RenderFragment)(textBuilder =>
        {
            // Unlocked skins get null content, so the error line stays empty.
            string? notCollectedText = !_selectedSkin.IsUnlocked ? _localizer["skin_not_collected_error"] : null;
            textBuilder.AddContent(132, notCollectedText);
        }));
        builder.CloseComponent();

        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "mt-auto d-flex flex-column align-end skin-tab-card__button");

        // The buy button needs a locked skin and a price entry with the same Id; skins without a
        // price entry show only the not-collected notice.
        if (!_selectedSkin.IsUnlocked
            && _skinPrices is not null
            && _skinPrices.Any(sp => sp.Id == _selectedSkin.Id))
        {
            // When several entries share the Id, the first one's price is used.
            var price = _skinPrices
                .Where(sp => sp.Id == _selectedSkin.Id)
                .Select(spp => spp.Price)
                .FirstOrDefault();

            builder.OpenComponent<CytavanButton>(135);
            // The localized button text is formatted with the price and the currency symbol from
            // the pricing overview.
            builder.AddComponentParameter(136, "Text", (string)_localizer["interface_buy_skin_btn_txt", price, _currencySymbol]);
            builder.AddComponentParameter(137, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(138, "Color", Color.Primary);
            builder.AddComponentParameter(139, "Variant", Variant.Filled);
            builder.AddComponentParameter(140, "IsClient", true);
            builder.AddComponentParameter(141, "IconClass", "shoppingcart");
            // Links to the purchase summary page for this skin's Id.
            builder.AddComponentParameter(142, "Href", $"/pricing/skins/summary/{_selectedSkin.Id}");
            builder.AddComponentParameter(143, "Class", "mt-2");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the tier dropdown: a first item with value 0 for all skins, then one item per tier
    /// key in _skinGroups, so only tiers that have skins appear.
    /// </summary>
    private void RenderTierFilterItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanDropdownItem<int>>(200);
        builder.AddComponentParameter(201, "Class", "dropdown-item-divider-blue");
        builder.AddComponentParameter(202, "Value", 0);
        builder.AddComponentParameter(203, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<CytavanPlainText>(204);
            itemBuilder.AddComponentParameter(205, "Typo", Typo.inherit);
            itemBuilder.AddComponentParameter(206, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(207, (string)_localizer["show_all_skins_btn_txt"])));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        foreach (var skinGroup in _skinGroups)
        {
            builder.OpenComponent<CytavanDropdownItem<int>>(208);
            builder.AddComponentParameter(209, "Class", "dropdown-item-divider-blue");
            builder.AddComponentParameter(210, "Value", skinGroup.Key);
            builder.AddComponentParameter(211, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenElement(212, "div");
                itemBuilder.AddAttribute(213, "class", "d-flex flex-row align-center");
                itemBuilder.OpenComponent<CytavanPlainText>(214);
                itemBuilder.AddComponentParameter(215, "Typo", Typo.inherit);
                itemBuilder.AddComponentParameter(216, "ChildContent", (RenderFragment)(textBuilder =>
                    textBuilder.AddContent(217, (string)_localizer["skins_tier_level", skinGroup.Key])));
                itemBuilder.CloseComponent();
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Example: with "owned" active and tier filter 2, groups with other tiers and locked skins are
    /// filtered out; a group left empty is skipped entirely, header included.
    /// </summary>
    private void RenderSkinList(RenderTreeBuilder builder)
    {
        foreach (var skinGroup in _skinGroups)
        {
            var skins = skinGroup
                .Where(s => (!_showOnlyUnlockedSkins || s.IsUnlocked)
                    && (_showSelectedSkinTiers == 0 || s.TierLevel == _showSelectedSkinTiers))
                .OrderByDescending(s => s.IsUnlocked)
                .ToList();

            if (skins.Count == 0)
            {
                continue;
            }

            // The tier key is cast to SkinTiers, and its full name serves as the localization key
            // for the tier name and, with ".Description" appended, for the subtitle.
            var tierName = EnumExtensions.GetFullName((SkinTiers)skinGroup.Key);

            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "d-flex flex-column mb-4");

            builder.OpenComponent<CytavanPlainText>(302);
            builder.AddComponentParameter(303, "Typo", Typo.h3);
            builder.AddComponentParameter(304, "Class", "skin-list__group-header");
            builder.AddComponentParameter(305, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(306, $"{_localizer["skins_tier_level", skinGroup.Key]} - {_localizer[tierName]}")));
            builder.CloseComponent();

            builder.OpenComponent<CytavanPlainText>(307);
            builder.AddComponentParameter(308, "Typo", Typo.inherit);
            builder.AddComponentParameter(309, "Class", "skin-list__group-subtitle");
            builder.AddComponentParameter(310, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(311, new MarkupString(_localizer[tierName + ".Description"]))));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(312, "div");
            builder.AddAttribute(313, "class", "skin-list__skin-group-container");

            foreach (var skin in skins)
            {
                // Comparisons use InternalName; the current skin and the selected skin can be the
                // same, and then both classes are added.
                bool isCurrentSkin = skin.InternalName == _currentSkin.InternalName;
                bool isSelectedSkin = skin.InternalName == _selectedSkin.InternalName;

                builder.OpenElement(314, "div");
                // Null parts leave extra spaces, e.g. a locked, unselected, non-current skin gets
                // "skin   ".
                builder.AddAttribute(315, "class", $"skin {(skin.IsUnlocked ? "unlocked" : null)} {(isSelectedSkin ? "selected" : null)} {(isCurrentSkin ? "current-skin" : null)}");
                // Every skin is clickable, locked ones included, so a locked skin can be previewed
                // along with its buy button.
                builder.AddAttribute(316, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSkinSelected(skin)));

                builder.OpenElement(317, "div");
                builder.AddAttribute(318, "class", "skin-image-and-additional-customizations");

                builder.OpenElement(319, "img");
                builder.AddAttribute(320, "src", skin.ImageUri);
                builder.AddAttribute(321, "width", "130");
                builder.AddAttribute(322, "height", "86");
                builder.AddAttribute(323, "loading", "lazy");
                builder.CloseElement();

                builder.OpenElement(324, "div");
                builder.AddAttribute(325, "class", "skin-additional-customizations");

                if (skin.ContainsSoundpack)
                {
                    builder.OpenElement(326, "div");
                    builder.AddAttribute(327, "class", "soundpack-icon icon");
                    builder.AddAttribute(328, "title", (string)_localizer["soundpack_icon_title_text"]);
                    builder.CloseElement();
                }

                // The avatar frame icon is shown for TierLevel 4 skins, except the one whose
                // internal name equals SkinNameConstants.TidesSkinInternalName.
                if (skin.TierLevel == 4 && skin.InternalName != SkinNameConstants.TidesSkinInternalName)
                {
                    builder.OpenElement(329, "div");
                    builder.AddAttribute(330, "class", "avatar-frame-icon icon");
                    builder.AddAttribute(331, "title", (string)_localizer["avatar_frame_icon_title_text"]);
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<CytavanPlainText>(332);
                builder.AddComponentParameter(333, "Typo", Typo.inherit);
                builder.AddComponentParameter(334, "Class", "mt-1 skin-name");
                builder.AddComponentParameter(335, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(336, skin.Name)));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Chooses the overlay content by matching ErrorCodeString against PaymentSystemError full
    /// names; any other non-empty code falls back to the default error header and message.
    /// </summary>
    private void RenderPaymentErrorBody(RenderTreeBuilder builder)
    {
        bool isBannedFromPaying = ErrorCodeString == EnumExtensions.GetFullName(PaymentSystemError.BannedFromPurchase);
        bool hasOpenDisputes = ErrorCodeString == EnumExtensions.GetFullName(PaymentSystemError.HasOpenDispute);

        builder.OpenElement(400, "div");
        builder.AddAttribute(401, "class", "d-flex align-center justify-center");
        builder.OpenComponent<CytavanPlainText>(402);
        builder.AddComponentParameter(403, "Typo", Typo.h3);
        builder.AddComponentParameter(404, "ChildContent", (RenderFragment)(textBuilder =>
        {
            // The header uses the same precedence as the message below: banned first, then open
            // disputes, then the default.
            string header = isBannedFromPaying
                ? _localizer["modal_banned_from_paying_header"]
                : hasOpenDisputes
                    ? _localizer["modal_has_open_disputes_header"]
                    : _localizer[ErrorConstants.DefaultErrorHeader];

            textBuilder.OpenElement(405, "b");
            textBuilder.AddContent(406, header);
            textBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Two localized lines are joined with a br tag and rendered as MarkupString so that the
        // break takes effect.
        string message = isBannedFromPaying
            ? $"{_localizer["modal_banned_from_paying_text_1"]}<br/>{_localizer["modal_banned_from_paying_text_2"]}"
            : hasOpenDisputes
                ? $"{_localizer["modal_has_open_disputes_text_1"]}<br/>{_localizer["modal_has_open_disputes_text_2"]}"
                : _localizer[ErrorConstants.DefaultError];

        builder.OpenElement(407, "div");
        builder.AddAttribute(408, "class", "d-flex justify-center mt-10");
        builder.AddContent(409, new MarkupString(message));
        builder.CloseElement();

        // The banned and the open-dispute cases each render a single close button and return
        // early, so the ticket and OK buttons below appear only for other codes.
        if (isBannedFromPaying)
        {
            builder.OpenComponent<CytavanButton>(410);
            builder.AddComponentParameter(411, "Text", (string)_localizer["modal_banned_from_paying_btn"]);
            builder.AddComponentParameter(412, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(413, "Variant", Variant.Filled);
            builder.AddComponentParameter(414, "Color", Color.Primary);
            builder.AddComponentParameter(415, "Class", "mt-6");
            builder.AddComponentParameter(416, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePaymentErrorOverlay));
            builder.CloseComponent();
            return;
        }

        if (hasOpenDisputes)
        {
            builder.OpenComponent<CytavanButton>(417);
            builder.AddComponentParameter(418, "Text", (string)_localizer["modal_banned_from_paying_btn"]);
            builder.AddComponentParameter(419, "TextColor", "var(--primary-btn-color)");
            builder.AddComponentParameter(420, "Variant", Variant.Filled);
            builder.AddComponentParameter(421, "Color", Color.Primary);
            builder.AddComponentParameter(422, "Class", "mt-6");
            builder.AddComponentParameter(423, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePaymentErrorOverlay));
            builder.CloseComponent();
            return;
        }

        // Fallback actions side by side: one opens a support ticket, the other only closes the
        // overlay.
        builder.OpenComponent<MudStack>(424);
        builder.AddComponentParameter(425, "Row", true);
        builder.AddComponentParameter(426, "AlignItems", (AlignItems?)AlignItems.Center);
        builder.AddComponentParameter(427, "Justify", (Justify?)Justify.Center);
        builder.AddComponentParameter(428, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<CytavanButton>(429);
            stackBuilder.AddComponentParameter(430, "TextColor", "var(--tertiary-btn-color)");
            stackBuilder.AddComponentParameter(431, "Variant", Variant.Outlined);
            stackBuilder.AddComponentParameter(432, "Class", "mt-7");
            stackBuilder.AddComponentParameter(433, "FullWidth", true);
            stackBuilder.AddComponentParameter(434, "Text", (string)_localizer["open_ticket_button_txt"]);
            stackBuilder.AddComponentParameter(435, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenTicketClick));
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<CytavanButton>(436);
            stackBuilder.AddComponentParameter(437, "Text", (string)_localizer["general_ok_button_text"]);
            stackBuilder.AddComponentParameter(438, "TextColor", "var(--primary-btn-color)");
            stackBuilder.AddComponentParameter(439, "FullWidth", true);
            stackBuilder.AddComponentParameter(440, "Width", "");
            stackBuilder.AddComponentParameter(441, "ButtonType", ButtonType.Submit);
            stackBuilder.AddComponentParameter(442, "Color", Color.Primary);
            stackBuilder.AddComponentParameter(443, "Variant", Variant.Filled);
            stackBuilder.AddComponentParameter(444, "Class", "mt-7");
            stackBuilder.AddComponentParameter(445, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOkClick));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

}
