/*
 * Integration tests that drive the client's real services against the fixture's API server. They
 * cover ticket notifications in the main layout, the survey overlay, the rate-us timing, the
 * client tour, the update check and the companion-app link to a phone. SignInAsync also returns
 * the server-side account, so a test can act on it through the fixture store. Tests that start the
 * AppServer or rewrite the appcast file undo that in finally blocks.
 */
using System.Text;
using Bunit;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.Models.Ticket;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Tests.Client;
using Cytavan.Tests.CompanionApp;
using Microsoft.Extensions.DependencyInjection;
using MobileAppConnectivity;
using MobileAppConnectivity.Models;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace Cytavan.Tests.Live;

/// <summary>The live parts with the real services against the API stand-in: notification, survey, tour, update, companion app.</summary>
[Collection("AppServer")]
public class LiveTests : ClientTestContext
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
    private CytavanClientAuthenticationStateProvider Auth => Services.GetRequiredService<CytavanClientAuthenticationStateProvider>();

    /// <summary>
    /// Logs in with a fixed hardware id and the shared password, then maps the session's "token"
    /// claim back to the server account. A missing claim ends in a NullReferenceException rather
    /// than a null result.
    /// </summary>
    private async Task<Cytavan.ApiServer.Account> SignInAsync(string name)
    {
        await Auth.LoginAsync("hw-live", name, "Cytavan#Demo1");
        return ApiServerFixture.Store.ByToken((await Auth.GetAuthenticationStateAsync()).User.FindFirst("token")!.Value)!;
    }

    [Fact]
    public async Task A_ticket_answer_on_the_server_reaches_the_shell()
    {
        var account = await SignInAsync("demo");
        ApiServerFixture.Store.RegisterTrialOffer(account.User.Id, 24);
        var id = (await Services.GetRequiredService<CytavanApiTicketClient>().CreateTicketAsync(new TicketCreateDto { TicketType = TicketTypes.Client, Subject = "Hub test", Content = "<p>Hi</p>" })).Result;
        try
        {
            var shell = Render<MainLayout>(p => p.Add(x => x.Body, b => b.AddMarkupContent(0, "<p>page</p>")));
            // Creating the ticket already yields exactly one notification for it, and this is the
            // baseline the answer is counted against.
            shell.WaitForAssertion(() => Assert.Single(shell.Instance.GetNotifications(), n => n.Href!.Contains($"/ticket-details/{id}")), Timeout);
            await Task.Delay(1000);
            ApiServerFixture.Store.AnswerTicket(id, "<p>Fixed.</p>");
            // The count must reach two: one notification from the creation plus one from the
            // answer, rather than staying at one or replacing the first.
            shell.WaitForAssertion(() => Assert.Equal(2, shell.Instance.GetNotifications().Count(n => n.Href!.Contains($"/ticket-details/{id}"))), Timeout);
        }
        finally
        {
            // Runs even when an assertion fails, so the AppServer resolved from this container is
            // stopped whatever the outcome.
            Services.GetRequiredService<AppServer>().Stop();
        }
    }

    [Fact]
    public async Task The_survey_is_answered_and_submitted()
    {
        var account = await SignInAsync("demo");
        // The survey's JavaScript module is intercepted, and initSurvey accepts any arguments, so
        // no browser is needed.
        JSInterop.SetupModule("/js/surveyjs-interop.js").SetupVoid("initSurvey", _ => true);
        var closes = 0;
        IRenderedComponent<SurveyOverlay> overlay = null!;
        // The close handler re-renders the overlay, as a handler on the holding page does.
        overlay = Render<SurveyOverlay>(p => p.Add(x => x.OnOverlayClose, _ => { if (++closes == 1) overlay.Render(); }));
        overlay.Instance.SurveyId = SurveyConstants.NPSSurveyId;
        await overlay.InvokeAsync(overlay.Instance.OpenAsync);
        var survey = overlay.WaitForComponent<SurveyContent>(Timeout);
        overlay.WaitForAssertion(() => Assert.Contains(overlay.Instance.SurveyStatus, new[] { SurveyStatus.Ready, SurveyStatus.Error }), Timeout);
        await overlay.InvokeAsync(() => survey.Instance.OnSurveyCompleted("""{"rating":5}"""));
        Assert.Equal("""{"rating":5}""", ApiServerFixture.Store.SurveyAnswer(account.User.Id, SurveyConstants.NPSSurveyId));
        overlay.WaitForAssertion(() => Assert.Contains("survey_overlay_submitted", overlay.Markup), Timeout);

        // A survey without a thank-you view closes once on Submitted.
        overlay.Instance.SurveyStatus = SurveyStatus.Submitted;
        overlay.Render();
        // closes is still one after both the forced Submitted render and the re-render done inside
        // the handler, so neither of them triggers a second close.
        Assert.Equal(1, closes);
    }

    [Fact]
    public async Task Rate_us_shows_a_week_after_the_first_sign_in_and_then_pauses()
    {
        await SignInAsync("demo");
        var profiles = Services.GetRequiredService<UserProfileStorageService>();
        var profile = await profiles.LoadAsync(true);
        (profile.DontShowClientTour, profile.LastTimeTrustpilotOverlayShown, profile.FirstClientLogin) = (true, default, DateTime.UtcNow.AddDays(-6));
        await profiles.SaveAsync(profile);
        var overlay = Render<RateUsOnTrustpilotOverlay>();
        Assert.False(await overlay.Instance.DisplayPreconditionAsync());
        profile.FirstClientLogin = DateTime.UtcNow.AddDays(-7);
        await profiles.SaveAsync(profile);
        // At seven days the precondition turns true, and the very next call is false again, so a
        // true result itself starts the pause.
        Assert.True(await overlay.Instance.DisplayPreconditionAsync());
        Assert.False(await overlay.Instance.DisplayPreconditionAsync());
    }

    [Fact]
    public async Task The_client_tour_runs_from_its_start_to_its_end()
    {
        var tour = Services.GetRequiredService<ClientTourService>();
        await tour.StartClientTourAsync(JSInterop.JSRuntime);
        var urls = new List<string>();
        while (tour.GetCurrentClientTourStep().StepNumber < tour.LastStepNumber) urls.Add(tour.GetNextClientTourStep(true).Url);
        // Apart from /home and game detail pages, the tour visits exactly these four pages, listed
        // in order of first visit.
        Assert.Equal(["/game-explore", "/favorites", "/forum", "/support"], urls.Distinct().Where(u => u != "/home" && !u.StartsWith("/game-details")));
        Assert.Equal("/home", urls[^1]);
        Assert.Equal(100, tour.GetCurrentClientTourStep().StepProgress);
        await tour.FinishClientTourAsync(JSInterop.JSRuntime);
        Assert.False(tour.IsUserOnTour);
        Assert.Equal(1, JSInterop.Invocations.Count(i => i.Identifier == "ClientTour.finish"));
    }

    [Fact]
    public async Task A_newer_signed_appcast_brings_the_update_to_its_overlay()
    {
        var folder = Path.Combine(AppContext.BaseDirectory, "wwwroot", "auto-updater");
        var appcast = Path.Combine(folder, "appcast.xml");
        var original = File.ReadAllText(appcast);
        var keys = new Ed25519KeyPairGenerator();
        keys.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        var pair = keys.GenerateKeyPair();
        var installer = Encoding.UTF8.GetBytes("installer");
        var signer = new Ed25519Signer();
        signer.Init(true, pair.Private);
        // The signature covers exactly the bytes written as setup-999.exe below, so it verifies
        // only against that file's content.
        signer.BlockUpdate(installer, 0, installer.Length);
        // The raw Ed25519 public key is written Base64-encoded next to the test binaries and
        // deleted again in the finally block.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "NetSparkle_Ed25519.pub"), Convert.ToBase64String(((Ed25519PublicKeyParameters)pair.Public).GetEncoded()));
        File.WriteAllBytes(Path.Combine(folder, "setup-999.exe"), installer);
        try
        {
            var updates = Services.GetRequiredService<ClientUpdateService>();
            updates.CheckForUpdates();
            await Task.Delay(1000);
            // The unchanged appcast must not offer an update; the check is given one second to
            // finish.
            Assert.False(updates.DisplayOverlay);
            File.WriteAllText(appcast, original.Replace("setup-0.9.0.0.exe", "setup-999.exe").Replace("0.9.0.0", "999.0.0.0")
                .Replace("sparkle:signature=\"\"", $"sparkle:signature=\"{Convert.ToBase64String(signer.GenerateSignature())}\""));
            updates.CheckForUpdates();
            // Polls every 100 ms for up to 100 rounds, about ten seconds, and ends early once the
            // overlay shows.
            for (var i = 0; i < 100 && !updates.DisplayOverlay; i++) await Task.Delay(100);
            Assert.True(updates.DisplayOverlay);
            updates.MovePromptToDrawer();
            Assert.True(updates.DisplayDrawerPrompt);
        }
        finally
        {
            File.WriteAllText(appcast, original);
            File.Delete(Path.Combine(AppContext.BaseDirectory, "NetSparkle_Ed25519.pub"));
        }
    }

    [Fact]
    public async Task A_confirmed_phone_gets_the_game_list()
    {
        await SignInAsync("demo");
        await Services.GetRequiredService<IGameClientService>().SetIsFavorite(JSInterop.JSRuntime, 1002, true);
        var server = Services.GetRequiredService<AppServer>();
        // Resolved only so the service is created before the server starts; the instance itself is
        // not used.
        Services.GetRequiredService<CompanionAppService>();
        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // the server event. TrySetResult ignores repeated verification messages.
        var verification = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        server.VerificationMessageReceived += (_, _) => verification.TrySetResult();
        Assert.True(server.Start());
        try
        {
            using var phone = await AppServerTests.ConnectAsync("phone-live");
            await verification.Task.WaitAsync(Timeout);
            // After the phone is accepted, keep-alives are skipped, and the first real message
            // must be of type 1 and carry the game list.
            server.ConfirmConnection(true);
            var stream = phone.GetStream();
            Assert.Equal(1, AppServerTests.ReadTypeAfterKeepAlives(stream));
            var games = AppServerTests.ReadData<ClientGamesListDto>(stream);
            Assert.Contains(games.ClientGames, g => g.GameId == 1002 && g.IsFavourite);
        }
        finally
        {
            server.DisconnectAll();
            server.Stop();
        }
    }
}
