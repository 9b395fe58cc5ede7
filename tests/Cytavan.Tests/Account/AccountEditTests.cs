using Microsoft.Extensions.DependencyInjection;
using Cytavan.Client;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Validators;

namespace Cytavan.Tests.Account;

public class AccountEditTests
{
    [Fact]
    public async Task Password_change_needs_the_current_password()
    {
        var sp = new ServiceCollection().AddLogging().AddCytavanClientServices().BuildServiceProvider();
        await sp.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-account", "demo", "Cytavan#Demo1");
        var account = sp.GetRequiredService<IAccountClientService>();

        // The model takes the new password first and the current one second. A wrong current
        // password comes back as an error key in the result.
        var ex = await Assert.ThrowsAsync<ApiException<ICollection<string>>>(() => account.EditAccountPasswordAsync(new("Other#Pass42", "Wrong#Pass1")));
        Assert.Contains("AccountError.InvalidOldPassword", ex.Result);
        Assert.True((await account.EditAccountPasswordAsync(new("Other#Pass42", "Cytavan#Demo1"))).IsComplete);
        // The demo password is set back because the store is shared, and every other test signs in
        // with it.
        Assert.True((await account.EditAccountPasswordAsync(new("Cytavan#Demo1", "Other#Pass42"))).IsComplete);
    }

    [Fact]
    public void Edit_model_rules()
    {
        // A new password equal to the current one is invalid, and so is a username equal to the
        // current one.
        Assert.False(new AccountPasswordEditModelValidator().Validate(new AccountPasswordEditModel("Same#Pass1", "Same#Pass1")).IsValid);
        Assert.False(new AccountUsernameEditModelValidator().Validate(new AccountUsernameEditModel("demo", "demo")).IsValid);
        Assert.True(new PublicProfileEditModelValidator().Validate(new PublicProfileEditModel(string.Empty)).IsValid);
    }
}
