using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Cytavan.Client;
using Cytavan.Client.Data.Components.Settings.Application;
using Cytavan.Client.Pages.SettingsPages;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Tests.FrontendComponents;

namespace Cytavan.Tests.Account;

public class ApplicationSettingsTests : ComponentTestContext
{
    public ApplicationSettingsTests() => Services.AddCytavanClientServices();

    [Fact]
    public void Page_shows_every_tab_and_save_waits_for_an_edit()
    {
        Render<MudBlazor.MudPopoverProvider>();
        var page = Render<ApplicationSettings>();
        Assert.Equal(8, page.FindAll(".application-settings-title-icon").Count);
        Assert.False(page.Instance.SettingsStateManager.IsContextModified);
        Assert.Single(page.FindComponents<LegalTab>());
    }

    [Fact]
    public void Profile_page_shows_its_tabs_unmodified()
    {
        Render<MudBlazor.MudPopoverProvider>();
        var page = Render<ProfileSettings>();
        Assert.Equal(4, page.FindAll(".profile-title").Count);
        Assert.False(page.Instance.ProfileSettingsTabs.IsContextModified);
    }
}
