/*
 * Renders the game details page for game 1001 on its Steam version and drives version switching,
 * starting the game, a cheat toggle, favourites, platform request votes, the survey hint and the
 * mini tutorial. OpenAsync signs in, sets the profile's tutorial flag, cascades the current user
 * into the page and waits for the cheat list. Cheat state is read from the active game service
 * rather than from markup. Accounts made by tests are created or upgraded directly in the
 * fixture's store, once each.
 */
using Bunit;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects.ClientTour;
using Cytavan.Client.Pages.GamePages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using Cytavan.Tests.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Cytavan.Tests.Games;

/// <summary>The game page against the API stand-in and the trainer stand-in: versions, start, cheats, favourites,
/// platform request votes and the mini tutorial.</summary>
[Collection("Client")]
public class GameDetailsTests : ClientTestContext
{
    /// <summary>
    /// The ids match routes and element ids such as "cheat-row-{id}-el" used below.
    /// </summary>
    private const long Game = 1001, SteamVersion = 5001, EpicVersion = 5002, InfiniteHealth = 100101;

    /// <summary>An account of its own, made premium through the store (as only a test may), so other tests' free accounts stay free.</summary>
    private static readonly Lazy<bool> VoterPremium = new(() =>
    {
        var a = ApiServerFixture.Store.Register(new UserRegisterDto { Username = "voter", Email = "voter@cytavan.test", Password = "Voter#Pass1", HardwareProfileId = "hw-games", CountryId = 1, ContactLanguageId = 1 }).Account!;
        ApiServerFixture.Store.SaveBilling(a, "Vo", "Ter", "1000", a.User.CountryId, null);
        ApiServerFixture.Store.MarkPurchasePaid(ApiServerFixture.Store.SetupPayment(a, new PaymentSetupDto { MembershipId = 4, PaymentMethod = "card" }).PaymentIntent!);
        return true;
    });

    /// <summary>
    /// The profile is loaded, changed and saved before the page renders, so the page reads the
    /// tutorial flag as set.
    /// </summary>
    private async Task<IRenderedComponent<GameDetails>> OpenAsync(string user = "demo", string password = "Cytavan#Demo1", bool tutorial = false)
    {
        // The popover provider hosts the version dropdown and overlays.
        Render<MudBlazor.MudPopoverProvider>();
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-games", user, password);
        var profiles = Services.GetRequiredService<UserProfileStorageService>();
        var profile = await profiles.LoadAsync();
        // tutorial is inverted into the DontShow flag: the default false hides the tutorial.
        profile.DontShowGameMiniTutorial = !tutorial;
        await profiles.SaveAsync(profile);

        // The page receives the user through a CascadingValue named "CurrentUser", filled from the
        // static current user after login.
        var host = Render<CascadingValue<UserDto>>(p => p.Add(c => c.Name, "CurrentUser")
            .Add(c => c.Value, CytavanClientAuthenticationStateProvider.CurrentUser!)
            .AddChildContent<GameDetails>(g => g.Add(d => d.GameId, Game).Add(d => d.VersionId, SteamVersion)));
        var page = host.FindComponent<GameDetails>();
        // "Infinite health" in the markup shows the cheat list has loaded.
        page.WaitForAssertion(() => Assert.Contains("Infinite health", page.Markup), TimeSpan.FromSeconds(10));
        return page;
    }

    /// <summary>
    /// Reads the runtime state and favourite flag of the infinite-health cheat from the selected
    /// cheats; Single throws unless it appears exactly once.
    /// </summary>
    private CheatRowState Health => Services.GetRequiredService<IActiveGameService>().SelectedCheats.Single(c => c.CheatData.Id == InfiniteHealth) is var c
        ? new(c.RuntimeState, c.IsFavorite) : default;

    /// <summary>
    /// A record struct gives value equality, so whole states can be compared.
    /// </summary>
    private record struct CheatRowState(CheatRuntimeState State, bool IsFavorite);

    [Fact]
    public async Task The_version_dropdown_switches_to_another_platforms_version()
    {
        var page = await OpenAsync("kai", "Cytavan#Kai3");
        Assert.Contains("Starfall Odyssey", page.Markup);
        // Opening the dropdown must list an Epic entry before it can be chosen.
        page.Find(".version-dropdown__trigger").Click();
        page.WaitForAssertion(() => Assert.Contains("Epic", page.Find(".version-expansion-container").TextContent));
        page.FindAll(".version-dropdown-group__selection").Single(b => b.TextContent.Contains("Epic")).Click();
        // Choosing Epic navigates to the Epic version's route.
        page.WaitForAssertion(() => Assert.EndsWith($"/game-details/{Game}/version/{EpicVersion}", Services.GetRequiredService<NavigationManager>().Uri));

        // Navigation does not change the component's VersionId parameter here, so the test sets it
        // by re-rendering, as routing would.
        page.Render(p => p.Add(d => d.VersionId, EpicVersion));
        // The service and the dropdown must then both select the Epic version.
        page.WaitForAssertion(() => Assert.Equal(EpicVersion, Services.GetRequiredService<IActiveGameService>().SelectedVersion.Id));
        page.WaitForAssertion(() => Assert.Contains("Epic", page.Find(".version-dropdown-group__selection.is-selected").TextContent));
        Assert.Contains("Epic", page.Find(".selected-version-text").TextContent);
    }

    [Fact]
    public async Task Start_runs_the_game_in_the_trainer_and_a_free_cheat_switches_on_and_off()
    {
        var page = await OpenAsync("kai", "Cytavan#Kai3");
        // The play button starts the game in the trainer service.
        page.Find("#play-btn-el").Click();
        page.WaitForAssertion(() => Assert.True(Services.GetRequiredService<ITrainerLibService>().IsGameRunning));

        // Cheats can switch only once the game runs; one click makes the cheat Active and the next
        // returns it to Activatable.
        page.Find($"#cheat-row-{InfiniteHealth}-el .cheat-row__switch").Click();
        page.WaitForAssertion(() => Assert.Equal(CheatRuntimeState.Active, Health.State));
        page.Find($"#cheat-row-{InfiniteHealth}-el .cheat-row__switch").Click();
        page.WaitForAssertion(() => Assert.Equal(CheatRuntimeState.Activatable, Health.State));
        // Premium cheats stay locked for a free account.
        Assert.Empty(page.FindAll("#cheat-row-100104-el .cheat-row__switch"));
    }

    [Fact]
    public async Task The_star_marks_a_favourite_cheat_in_the_profile_and_takes_it_back()
    {
        var page = await OpenAsync();
        // The star sets the favourite flag and stores the cheat id in the saved profile.
        page.Find($"#cheat-row-{InfiniteHealth}-el .cheat-row__favorite").Click();
        page.WaitForAssertion(() => Assert.True(Health.IsFavorite));
        Assert.Contains(InfiniteHealth, (await Services.GetRequiredService<UserProfileStorageService>().LoadAsync()).FavoriteCheatIds);

        // A second click clears the favourite flag.
        page.Find($"#cheat-row-{InfiniteHealth}-el .cheat-row__favorite").Click();
        page.WaitForAssertion(() => Assert.False(Health.IsFavorite));
    }

    [Fact]
    public async Task A_premium_user_votes_on_a_missing_platform_once_and_takes_the_vote_back()
    {
        // Forces the voter's premium upgrade before signing in.
        Assert.True(VoterPremium.Value);
        var page = await OpenAsync("voter", "Voter#Pass1");
        page.Find(".version-dropdown__trigger").Click();
        // WaitForElement returns the trigger button, which is clicked once it renders.
        page.WaitForElement(".game-platform-request-trigger button").Click();

        // The GOG row is found again on every call, since re-renders replace the elements.
        AngleSharp.Dom.IElement Gog() => page.FindAll(".game-platform-request-overlay__platform-row").Single(r => r.TextContent.Contains("GOG"));
        page.WaitForAssertion(() => Gog());
        // The progress bar's aria-valuenow holds the vote count.
        var before = int.Parse(Gog().QuerySelector("[role=progressbar]")!.GetAttribute("aria-valuenow")!);
        Gog().QuerySelector(".game-platform-request-overlay__vote-button")!.Click();
        // After voting, the button gets "is-voted" and the count is one higher.
        page.WaitForAssertion(() => Assert.Contains("is-voted", Gog().QuerySelector(".game-platform-request-overlay__vote-button")!.ClassName));
        Assert.Equal((before + 1).ToString(), Gog().QuerySelector("[role=progressbar]")!.GetAttribute("aria-valuenow"));

        // Clicking again removes the vote and restores the earlier count.
        Gog().QuerySelector(".game-platform-request-overlay__vote-button")!.Click();
        page.WaitForAssertion(() => Assert.Equal(before.ToString(), Gog().QuerySelector("[role=progressbar]")!.GetAttribute("aria-valuenow")));
    }

    [Fact]
    public async Task The_survey_waits_until_the_important_hint_is_closed()
    {
        // Registers a new account and backdates its registration by a year.
        ApiServerFixture.Store.Register(new UserRegisterDto { Username = "hinted", Email = "hinted@cytavan.test", Password = "Hinted#Pass1", HardwareProfileId = "hw-games", CountryId = 1, ContactLanguageId = 1 })
            .Account!.User.RegisterDate = DateTime.UtcNow.AddYears(-1);
        var page = await OpenAsync("hinted", "Hinted#Pass1");
        page.WaitForAssertion(() => Assert.Contains("Start the game before switching cheats on.", page.Markup));
        // While the hint is open, no survey may appear within two seconds.
        Assert.Throws<Bunit.Extensions.WaitForHelpers.WaitForFailedException>(() => page.WaitForElement(".survey-overlay", TimeSpan.FromSeconds(2)));
        // Closing the hint lets the survey appear.
        page.Find(".default-overlay button").Click();
        page.WaitForElement(".survey-overlay");
    }

    [Fact]
    public async Task The_mini_tutorial_shows_on_a_first_visit_and_is_not_shown_again_once_closed()
    {
        // Passing tutorial true clears the DontShow flag, so the tutorial opens on its first step.
        var page = await OpenAsync(tutorial: true);
        page.WaitForAssertion(() => Assert.Contains("game_mini_tutorial_0_title", page.Find(".mini-tutorial-container").TextContent));
        // Reads the step number from the first argument of the latest ClientTour.setStep JS call.
        int Step() => ((ClientTourStep)JSInterop.Invocations.Last(i => i.Identifier == "ClientTour.setStep").Arguments[0]!).StepNumber;
        Assert.Equal(0, Step());
        // The tutorial's button moves to step 1.
        page.Find(".mini-tutorial-container .button-container button").Click();
        page.WaitForAssertion(() => Assert.Equal(1, Step()));

        // Closing calls ClientTour.finish and saves DontShowGameMiniTutorial as true.
        page.Find(".mini-tutorial-container .close-overlay-button").Click();
        page.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "ClientTour.finish"));
        Assert.True((await Services.GetRequiredService<UserProfileStorageService>().LoadAsync()).DontShowGameMiniTutorial);
    }
}
