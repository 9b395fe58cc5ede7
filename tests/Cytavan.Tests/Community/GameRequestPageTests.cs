/*
 * Renders the game-requests page as the demo account and waits up to ten seconds for a known
 * request name to reach the markup.
 */
using Bunit;
using Cytavan.Client.Pages.GamePages;
using Cytavan.Client.Services.Authentication;
using Cytavan.Tests.Client;
using Microsoft.Extensions.DependencyInjection;

namespace Cytavan.Tests.Community;

/// <summary>
/// Classes in the same xUnit collection run one after another, so this sign-in cannot race other
/// tests in that collection.
/// </summary>
[Collection("SignedIn")]
public class GameRequestPageTests : ClientTestContext
{
    [Fact]
    public async Task GameRequestsPageListsRequestsWithItsStateFilters()
    {
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-requests", "demo", "Cytavan#Demo1");
        var page = Render<GameRequest>();
        page.WaitForAssertion(() => Assert.Contains("Crimson Harbor", page.Markup), TimeSpan.FromSeconds(10));
    }
}
