using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Cytavan.ApiServer;
using Cytavan.Client.Data;
using Cytavan.Client.Pages.AchievementPages;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.User;
using Cytavan.Tests.Client;

namespace Cytavan.Tests.Account;

/// <summary>Achievements overview, its select overlay and the selection rules, against the API stand-in.</summary>
public class AchievementTests : ClientTestContext
{
    private async Task<Cytavan.ApiServer.Account> SignIn(string user, string password)
    {
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-achievements", user, password);
        // Logging in on the store as well gives the server-side account, so the test can read its
        // achievements directly.
        return ApiServerFixture.Store.LogIn(new UserLoginDto { LoginName = user, Password = password }).Account!;
    }

    [Fact]
    public async Task Overview_lists_unlocked_achievements_and_the_overlay_selects_one()
    {
        var demo = await SignIn("demo", "Cytavan#Demo1");
        // Re-reads the store on each call, so that WaitForAssertion sees a selection made after
        // rendering.
        int Selected() => demo.Achievements.Values.Count(x => x.Selected != null);
        // The seed may already hold selected achievements, so the test checks for a change from
        // this count rather than a fixed number.
        var before = Selected();
        // The select overlay is a MudBlazor popover, which needs a MudPopoverProvider in the
        // render tree.
        Render<MudBlazor.MudPopoverProvider>();
        var page = Render<AchievementOverview>(p => p.Add(x => x.CurrentUser, CytavanClientAuthenticationStateProvider.CurrentUser!));
        page.WaitForAssertion(() => Assert.Contains("First words", page.Find(".achievement-container__unlocked").TextContent), TimeSpan.FromSeconds(5));

        page.Find(".achievement.selectable").Click();
        // The first selectable slot opens the overlay, and an unlocked achievement in it is
        // picked.
        page.WaitForElement(".select-achievemnet-overlay__content .achievement.unlocked", TimeSpan.FromSeconds(5)).Click();
        page.WaitForAssertion(() => Assert.NotEqual(before, Selected()), TimeSpan.FromSeconds(5));
    }
}
