/*
 * Checks that a password-mode CytavanInput renders a password field marked required and that its
 * toggle switches it to text. Also checks that CytavanPasswordInput with WithoutAdornment renders
 * no adornment.
 */
using Bunit;
using Cytavan.FrontendComponents.Components;
using MudBlazor;

namespace Cytavan.Tests.FrontendComponents;

public class PasswordInputTests : ComponentTestContext
{
    [Fact]
    public void Password_input_starts_hidden_and_its_toggle_shows_it()
    {
        var cut = Render<CytavanInput<string>>(p => p
            .Add(c => c.CytavanInputType, InputType.Password)
            .Add(c => c.InputLabel, "Password"));
        Assert.Equal("password", cut.Find("input").GetAttribute("type"));
        // Password mode makes the input Required without that being set.
        Assert.True(cut.Instance.Required);

        // The toggle is the anchor inside the adornment icon.
        cut.Find(".password-input-adorment-icon a").Click();

        Assert.Equal("text", cut.Find("input").GetAttribute("type"));
        Assert.NotNull(cut.Find(".hide-password-icon"));
    }

    [Fact]
    public void Password_input_without_adornment_has_no_toggle()
    {
        var cut = Render<CytavanPasswordInput>(p => p.Add(c => c.WithoutAdornment, true));

        Assert.Equal("password", cut.Find("input").GetAttribute("type"));
        Assert.Empty(cut.FindAll(".mud-input-adornment"));
    }
}
