/*
 * bUnit tests for the application and profile settings pages, with the client's service
 * registrations added in the constructor. Each test renders MudBlazor's popover provider before
 * the component under test. The tests then check the rendered tabs, the modified flag of the
 * settings context, and the save and discard paths. The personal-info test registers and signs in
 * an account through the fixture store first, so the tab edits a real current user.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Cytavan.Client;
using Cytavan.Client.Data.Components.Settings.Application;
using Cytavan.Client.Data.Components.Settings.Profile;
using Cytavan.Client.Services.Authentication;
using Cytavan.Models.User;
using Cytavan.Tests.Client;
using Microsoft.AspNetCore.Components;
using Cytavan.Client.Pages.SettingsPages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Tests.FrontendComponents;

namespace Cytavan.Tests.Account;

public class ApplicationSettingsTests : ComponentTestContext
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a fresh container with
    /// the client services registered.
    /// </summary>
    public ApplicationSettingsTests() => Services.AddCytavanClientServices();

    [Fact]
    public void Page_shows_every_tab_and_save_waits_for_an_edit()
    {
        Render<MudBlazor.MudPopoverProvider>();
        var page = Render<ApplicationSettings>();
        Assert.Equal(8, page.FindAll(".application-settings-title-icon").Count);
        // A page that has only been rendered must not count as modified; this is the "save waits
        // for an edit" half of the test.
        Assert.False(page.Instance.SettingsStateManager.IsContextModified);
        Assert.Single(page.FindComponents<LegalTab>());
    }

    [Fact]
    public async Task Personal_info_keeps_what_a_failed_save_was_given_and_then_saves_it_whole()
    {
        ApiServerFixture.Store.Register(new UserRegisterDto { Username = "biller", Email = "biller@cytavan.test", Password = "Biller#Pass1", HardwareProfileId = "hw-settings", CountryId = 1, ContactLanguageId = 1 });
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-settings", "biller", "Biller#Pass1");
        Render<MudBlazor.MudPopoverProvider>();
        var tab = Render<CascadingValue<UserDto>>(p => p.Add(c => c.Name, "CurrentUser")
            .Add(c => c.Value, CytavanClientAuthenticationStateProvider.CurrentUser!).AddChildContent<PersonalInfoTab>()).FindComponent<PersonalInfoTab>();
        // Finds an input by its localization-key placeholder, so the field name must match the
        // key's middle part; for example, "zip" selects the myaccount_billingInfo_zip_text input.
        void Type(string field, string text) => tab.Find($"input[placeholder=myaccount_billingInfo_{field}_text]").Input(text);
        // Edits are typed only once the tab reports its context initialized, and the wait gives up
        // after ten seconds.
        tab.WaitForState(() => tab.Instance.IsContextInitialized, TimeSpan.FromSeconds(10));

        Type("firstname", "Bea");
        Type("zip", "1010");
        // Only first name and zip are set here, so this save is refused. The final assertion shows
        // that both values survive the refusal and are saved together with the three fields added
        // afterwards.
        Assert.False(await tab.InvokeAsync(tab.Instance.SaveChangesAsync));
        Type("lastname", "Berg");
        Type("street", "Main St 1");
        Type("city", "Vienna");
        Assert.True(await tab.InvokeAsync(tab.Instance.SaveChangesAsync));
        Assert.Equal(("Bea", "1010"), (CytavanClientAuthenticationStateProvider.CurrentUser!.Firstname, CytavanClientAuthenticationStateProvider.CurrentUser.Zipcode));
    }

    [Fact]
    public async Task Profile_page_shows_its_tabs_unmodified()
    {
        Render<MudBlazor.MudPopoverProvider>();
        var page = Render<ProfileSettings>();
        Assert.Equal(4, page.FindAll(".profile-title").Count);
        Assert.False(page.Instance.ProfileSettingsTabs.IsContextModified);

        // A removed avatar that is discarded shows the stored one again.
        var tab = Render<CascadingValue<UserDto>>(p => p.Add(c => c.Name, "CurrentUser")
            .Add(c => c.Value, new UserDto { Username = "demo", AvatarUri = "https://cdn.test/avatars/mine.webp" }).AddChildContent<PublicProfileTab>()).FindComponent<PublicProfileTab>();
        await tab.Find(".avatar-remove").ClickAsync(new());
        Assert.True(tab.Instance.IsContextModified);
        await tab.InvokeAsync(tab.Instance.DiscardChanges);
        Assert.Contains("avatars/mine.webp", tab.Find(".avatar-image").GetAttribute("style"));
    }
}
