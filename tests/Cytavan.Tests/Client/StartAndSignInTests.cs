using Bunit;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Pages.LoginPages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Shared;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models.Country;
using Cytavan.Models.User;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Cytavan.Tests.Client;

/// <summary>The start, sign in, remember me, register, forgot password and sign out, against the API stand-in.</summary>
[Collection("Client")]
public class StartAndSignInTests : ClientTestContext
{
    /// <summary>
    /// Every sign in here uses this one hardware id, so the remembered sign in saved in one test is
    /// looked up under the same id in the next.
    /// </summary>
    private const string Hardware = "test-hardware";
    private CytavanClientAuthenticationStateProvider Auth => Services.GetRequiredService<CytavanClientAuthenticationStateProvider>();

    [Fact]
    public async Task Loading_screen_goes_to_login_without_a_saved_sign_in()
    {
        // CurrentUser is static and shared across tests, so sign out first to start without a
        // saved sign in.
        await Auth.LogoutAsync();
        Render<Loadingscreen>();
        var nav = Services.GetRequiredService<NavigationManager>();
        await WaitFor(() => nav.Uri.EndsWith("/login"));
    }

    [Fact]
    public async Task Sign_in_accepts_the_right_password_and_refuses_a_wrong_one()
    {
        await Auth.LogoutAsync();
        // A refused password must leave nobody signed in. This is checked before the right
        // password is tried.
        Assert.Equal(LoginResults.InvalidPassword, await Auth.LoginAsync(Hardware, "demo", "wrong#Pass1"));
        Assert.Null(CytavanClientAuthenticationStateProvider.CurrentUser);
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync(Hardware, "demo", "Cytavan#Demo1"));
        Assert.Equal("demo", CytavanClientAuthenticationStateProvider.CurrentUser!.Username);
    }

    [Fact]
    public async Task Remember_me_signs_in_again_after_a_restart_until_sign_out()
    {
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync(Hardware, "demo", "Cytavan#Demo1", saveCredentials: true));
        // A new provider stands for a restarted client. TryAutoLoginAsync has to find the
        // credentials stored by saveCredentials.
        var restarted = new CytavanClientAuthenticationStateProvider();
        Assert.Equal(LoginResults.Success, await restarted.TryAutoLoginAsync(Hardware));

        Render<Logout>();
        var nav = Services.GetRequiredService<NavigationManager>();
        await WaitFor(() => nav.Uri.EndsWith("/login"));
        Assert.Null(CytavanClientAuthenticationStateProvider.CurrentUser);
        // Sign out removes the saved credentials, so auto sign in on another new provider is
        // refused.
        Assert.Equal(LoginResults.InvalidPassword, await new CytavanClientAuthenticationStateProvider().TryAutoLoginAsync(Hardware));
    }

    [Fact]
    public async Task A_setting_saved_before_sign_out_holds_after_signing_in_again()
    {
        // Registers straight into the API store so the returned account can be watched for the
        // saved profile.
        var (account, _) = ApiServerFixture.Store.Register(new UserRegisterDto { Username = "tuner", Email = "tuner@cytavan.test", Password = "Tuner#Pass1", HardwareProfileId = Hardware, CountryId = 1, ContactLanguageId = 1 });
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync(Hardware, "tuner", "Tuner#Pass1"));
        var profiles = Services.GetRequiredService<UserProfileStorageService>();
        var profile = await profiles.LoadAsync();
        profile.AppSettings.Volume = 40;
        await profiles.SaveAsync(profile);
        // Wait until the store holds a profile, so the setting has reached the API before signing
        // out.
        await WaitFor(() => account!.Profile != null);

        Render<Logout>();
        var nav = Services.GetRequiredService<NavigationManager>();
        await WaitFor(() => nav.Uri.EndsWith("/login"));
        // Signs in through the Login page the way a user does. Input 0 is the user name, input 1
        // the password, and the button is found by its resource key.
        var login = Render<Login>();
        login.FindAll("input")[0].Input("tuner");
        login.FindAll("input")[1].Input("Tuner#Pass1");
        login.FindAll("button").Single(b => b.TextContent.Contains("login_btn")).Click();
        await WaitFor(() => nav.Uri.EndsWith("/home"));
        Assert.Equal(40, (await profiles.LoadAsync()).AppSettings.Volume);
    }

    [Fact]
    public async Task Register_refuses_a_taken_username_and_signs_in_a_new_account()
    {
        var users = Services.GetRequiredService<CytavanApiUserClient>();
        var taken = new UserRegisterDto { Username = "demo", Email = "new-one@cytavan.test", Password = "Fresh#Pass1", HardwareProfileId = Hardware };
        // "demo" already exists. The refusal comes back as an ApiException whose Result lists
        // error codes.
        var refused = await Assert.ThrowsAsync<ApiException<ICollection<string>>>(() => users.RegisterAsync(taken));
        Assert.Contains("AccountError.UsernameTaken", refused.Result);

        var free = new UserRegisterDto { Username = "newplayer", Email = "newplayer@cytavan.test", Password = "Fresh#Pass1", HardwareProfileId = Hardware, CountryId = 1, ContactLanguageId = 1 };
        Assert.Equal(200, (await users.RegisterAsync(free)).StatusCode);
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync(Hardware, "newplayer", "Fresh#Pass1"));
    }

    [Fact]
    public async Task Register_username_step_shows_its_own_plain_empty_field()
    {
        await Auth.LogoutAsync();
        // The popover provider hosts the country dropdown's list.
        Render<MudPopoverProvider>();
        var page = Render<Register>();
        // Each step moves on with the button carrying this key. The click is retried because the
        // next step renders asynchronously.
        void Next() => page.WaitForAssertion(() => page.FindAll("button").Single(b => b.TextContent.Contains("privacy_policy_update_overlay_btn_acknowlegde")).Click(), TimeSpan.FromSeconds(10));
        page.WaitForState(() => page.FindComponents<CytavanDropdown<CountryDto>>().Count == 1, TimeSpan.FromSeconds(10));
        // The dropdown is driven through its ValueChanged callback rather than by clicking its
        // list.
        await page.InvokeAsync(() => page.FindComponent<CytavanDropdown<CountryDto>>().Instance.ValueChanged.InvokeAsync(new CountryDto { Id = 1 }));
        page.Find("input").Input("steps@cytavan.test");
        Next();
        page.WaitForAssertion(() => Assert.Equal("password", page.Find("input").GetAttribute("type")), TimeSpan.FromSeconds(10));
        page.Find("input").Input("Fresh#Pass12");
        Next();
        page.WaitForAssertion(() => Assert.Contains("client_register_choose_username_text", page.Markup), TimeSpan.FromSeconds(10));
        // The username step must not carry over the password field's type or value: it is a plain
        // text input and empty.
        Assert.Equal(("text", ""), (page.Find("input").GetAttribute("type"), page.Find("input").GetAttribute("value") ?? ""));
    }

    [Fact]
    public async Task Forgot_password_requests_a_reset_and_shows_its_success_page()
    {
        Assert.Equal(LoginResults.Success, await Auth.LoginAsync(Hardware, "demo", "Cytavan#Demo1"));
        // The token claim finds the account in the store, so the reset token can be checked
        // afterwards.
        var token = (await Auth.GetAuthenticationStateAsync()).User.FindFirst("token")!.Value;
        var cut = Render<ForgotPassword>();
        // The email goes into the second input and the last button submits.
        cut.FindAll("input")[1].Input("demo@cytavan.test");
        cut.FindComponents<MudButton>().Last().Find("button").Click();
        var nav = Services.GetRequiredService<NavigationManager>();
        await WaitFor(() => nav.Uri.EndsWith("/forgot-password-success"));
        Assert.NotNull(ApiServerFixture.Store.ByToken(token)!.PasswordResetToken);
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        // Polls up to 200 times, 100 ms apart (about 20 seconds). It then asserts once more so
        // that a timeout fails on the final state.
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }
}
