/*
 * Types into the search bar, checks that the typed text reaches Search and that an empty result
 * shows the no-items template in the popover provider, then checks that Enter raises OnEnterPress
 * with the same text.
 */
using Bunit;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Game;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Cytavan.Tests.FrontendComponents;

public class SearchBarTests : ComponentTestContext
{
    [Fact]
    public void Search_bar_searches_the_typed_text_and_raises_it_on_enter()
    {
        // The popover provider is kept because the result list renders inside it, not inside the
        // search bar.
        var popovers = Render<MudPopoverProvider>();
        var (searched, entered) = ((string?)null, (string?)null);
        var cut = Render<CytavanSearchBar>(p => p
            .Add(c => c.Search, text => { searched = text; return Task.FromResult(Enumerable.Empty<GameTileDto>()); })
            .Add(c => c.OnEnterPress, text => entered = text));

        // The input is focused before text is typed into it.
        cut.Find("input.mud-input-root").Focus();
        cut.Find("input.mud-input-root").Input("half");
        // The search runs asynchronously, so the test waits up to ten seconds for it.
        cut.WaitForAssertion(() => Assert.Equal("half", searched), TimeSpan.FromSeconds(10));
        popovers.WaitForElement(".game-search-no-items-template", TimeSpan.FromSeconds(10));

        cut.Find("input.mud-input-root").KeyDown(new KeyboardEventArgs { Key = "Enter", Code = "Enter" });
        cut.WaitForAssertion(() => Assert.Equal("half", entered), TimeSpan.FromSeconds(10));
    }
}
