/*
 * Tests the client's game features with the services from AddCytavanClientServices and a signed-in
 * demo user. It covers search, favourites and guide calls on the services, bUnit renders of the
 * explore, favourites and new-versions pages, and the static hotkey, cheat-state, platform and
 * game-pass helpers. Service-based tests call SignedInAsync before resolving anything else. Page
 * tests wait for text to appear in the markup because the pages load their lists asynchronously.
 */
using Bunit;
using Cytavan.Client;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects.Comparers;
using Cytavan.Client.Helpers;
using Cytavan.Client.Pages.GamePages;
using Cytavan.Client.Pages.LatestUpdatesPages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Enums;
using Cytavan.Tests.FrontendComponents;
using Cytavan.Models.User;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Cytavan.Tests.Games;

public class GamesTests : ComponentTestContext
{
    /// <summary>
    /// KeyLocalizer is registered after the client services, so it is the IStringLocalizer that
    /// gets resolved; this is why text checks elsewhere look for localization keys.
    /// </summary>
    private async Task<IGameClientService> SignedInAsync()
    {
        Services.AddCytavanClientServices();
        Services.AddSingleton<IStringLocalizer, KeyLocalizer>();
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-games", "demo", "Cytavan#Demo1");
        return Services.GetRequiredService<IGameClientService>();
    }

    [Fact]
    public async Task Explore_filters_by_platform_and_category_and_sorts_by_name()
    {
        var games = await SignedInAsync();
        var js = Services.GetRequiredService<IJSRuntime>();

        // The third argument filters by platform id and the fifth sets the sort. Every result must
        // include platform 1, and the names must come back in the order Order() gives them.
        var steam = await games.GameSearchAsync(js, null, [1], null, GameSearchSort.Alphabetical);
        Assert.NotEmpty(steam);
        Assert.All(steam, g => Assert.Contains(1L, g.PlatformIds));
        Assert.Equal(steam.Select(g => g.Name).Order(), steam.Select(g => g.Name));
        Assert.DoesNotContain(steam, g => g.Name == "Tidebound");

        var action = await games.GameSearchAsync(js, "keep", null, [1], GameSearchSort.Alphabetical);
        Assert.Equal("Hollow Keep", Assert.Single(action).Name);
    }

    /// <summary>The search page at the given address, signed in, once its list has loaded.</summary>
    private async Task<IRenderedComponent<CascadingValue<UserDto>>> ExploreSearchAsync(string uri)
    {
        await SignedInAsync();
        // MudBlazor popovers need a provider that is already in the render tree.
        Render<MudBlazor.MudPopoverProvider>();
        // Navigating first lets the page read p or sr on its first render.
        Services.GetRequiredService<NavigationManager>().NavigateTo(uri);
        var page = Render<CascadingValue<UserDto>>(p => p.Add(c => c.Name, "CurrentUser")
            .Add(c => c.Value, CytavanClientAuthenticationStateProvider.CurrentUser!)
            .AddChildContent<GameExploreSearch>());
        // Tidebound marks a loaded list, so it must be in the list for every address a caller
        // passes, platform 2 included.
        page.WaitForAssertion(() => Assert.Contains("Tidebound", page.Markup), TimeSpan.FromSeconds(10));
        return page;
    }

    [Fact]
    public async Task Explore_search_page_lists_only_the_games_of_the_chosen_platform()
    {
        var page = await ExploreSearchAsync("/game-explore/search?p=2");
        Assert.Contains("Iron Frontier", page.Markup);
        Assert.DoesNotContain("Starfall Odyssey", page.Markup);
    }

    [Fact]
    public async Task Explore_filter_lists_each_sort_once_and_applies_the_clicked_one()
    {
        var page = await ExploreSearchAsync("/game-explore/search?sr=Alphabetical");
        var nav = Services.GetRequiredService<NavigationManager>();
        // The sorts sit in a collapsed panel, so the header is opened first. Searching only the
        // first expand panel keeps the other filter lists out of the count.
        page.Find(".filter-panel-header").Click();
        var sorts = page.Find(".mud-expand-panel").QuerySelectorAll(".filter-list-item");
        Assert.Equal(3, sorts.Length);
        sorts.Single(s => s.TextContent.Contains("TopGames")).Click();
        page.WaitForAssertion(() => Assert.Contains("TopGames", page.Find(".filter-selected-items").TextContent), TimeSpan.FromSeconds(5));
        page.FindAll("button").Single(b => b.TextContent.Contains("cytavan_filter_apply_amount_btn")).Click();
        // After apply, the address must end with the chosen sort, following at least one other
        // parameter.
        page.WaitForAssertion(() => Assert.EndsWith("&sr=TopGames", nav.Uri), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task Favourites_page_renders_before_its_list_is_loaded()
    {
        await SignedInAsync();
        var page = Render<Favorites>();
        // Either the empty-list header or the clear-all control proves the page rendered, whether
        // or not the account has favourites.
        page.WaitForAssertion(() => Assert.Matches("client_favorites_(none_header|clearall)", page.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Guide_cache_answers_only_for_the_guide_it_holds()
    {
        await SignedInAsync();
        var guides = Services.GetRequiredService<GuideClientService>();
        // The first GetGuideDetailsAsync awaits the started fetch. The second must answer with the
        // held guide's title, and a call with a different first argument gets null.
        await guides.StartFetchingGuideDetails(1);
        await guides.GetGuideDetailsAsync(1, 1);
        Assert.Equal("Getting started with Starfall Odyssey", (await guides.GetGuideDetailsAsync(1, 1))?.Title);
        Assert.Null(await guides.GetGuideDetailsAsync(2, 1));
    }

    [Fact]
    public async Task A_marked_favourite_is_listed_under_favourites()
    {
        var games = await SignedInAsync();
        await games.SetIsFavorite(Services.GetRequiredService<IJSRuntime>(), 1002, true);
        Assert.Contains(await games.GetFavoriteGamesAsync(), g => g.Id == 1002 && g.IsFavorite);
    }

    [Fact]
    public async Task New_versions_page_lists_the_latest_versions()
    {
        await SignedInAsync();
        var page = Render<NewVersionUpdates>();
        page.WaitForAssertion(() => Assert.Contains("Starfall Odyssey", page.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Hotkeys_show_modifiers_first_with_the_mapped_names()
    {
        // Codes are separated by semicolons and the two modifiers must come first. The array
        // overload shows that a code without a name comes back as hex.
        Assert.Equal(["Ctrl", "Shift", "F1", "A", "1"], KeyHelpers.TranslateHotkeyDisplay("31;41;70;10;11"));
        Assert.Equal(["0xFF"], KeyHelpers.TranslateHotkeyDisplay([0xFF]));
    }

    [Fact]
    public void Hotkey_comparer_orders_by_key_group()
    {
        List<int> keys = [0x08, 0x60, 0x25, 0x30, 0x41, 0x70, 0x2D, 0x12, 0xA0, 0xA3];
        keys.Sort(new CheatHotkeyComparer());
        Assert.Equal([0xA3, 0xA0, 0x12, 0x2D, 0x70, 0x41, 0x30, 0x25, 0x60, 0x08], keys);
    }

    [Fact]
    public void Cheat_activation_request_resolves_the_next_state()
    {
        // Active resolves to Deactivating, to Activating, or stays Active, depending only on the
        // three flags. Activatable with no flags set moves to Activating.
        Assert.Equal(CheatRuntimeState.Deactivating, CheatRuntimeStateResolver.ResolveStateForActivationRequest(CheatRuntimeState.Active, true, true, false));
        Assert.Equal(CheatRuntimeState.Activating, CheatRuntimeStateResolver.ResolveStateForActivationRequest(CheatRuntimeState.Active, false, false, true));
        Assert.Equal(CheatRuntimeState.Active, CheatRuntimeStateResolver.ResolveStateForActivationRequest(CheatRuntimeState.Active, false, false, false));
        Assert.Equal(CheatRuntimeState.Activating, CheatRuntimeStateResolver.ResolveStateForActivationRequest(CheatRuntimeState.Activatable, false, false, false));
    }

    [Fact]
    public void Platform_names_and_game_pass_flares()
    {
        Assert.Equal("Steam", GamePlatformHelper.GetPlatformName(1));
        Assert.Equal("UnknownPlatformName", GamePlatformHelper.GetPlatformName(999));

        // Dates are relative to now. A start three days ahead gives the start flare, an end three
        // days ahead gives the end flare, and a start thirty days ahead gives no class.
        var now = DateTime.UtcNow;
        Assert.Equal("game-card-game-pass-start-flare", GamePassDisplayHelper.GetClassName(now.AddDays(3), null));
        Assert.Equal("game-card-game-pass-end-flare", GamePassDisplayHelper.GetClassName(now.AddDays(-3), now.AddDays(3)));
        Assert.Equal("", GamePassDisplayHelper.GetClassName(now.AddDays(30), null));
        Assert.True(GamePassDisplayHelper.IsInGamePassCurrently(now.AddDays(-1), now.AddDays(1)));
        Assert.Equal("game_pass_leaving_soon_text", GamePassDisplayHelper.GetTooltipText(new KeyLocalizer(), null, now.AddDays(1)));
    }
}
