/*
 * Tests of pricing, checkout, pending-payment pages and vouchers that go through the client's
 * payment and account services to the fixture's billing server, where the card and bank-transfer
 * checks seen here never succeed. Each test that talks to the server first registers and signs in
 * a fresh account, so one test's vouchers and payments stay apart from another's. The last two
 * tests need no server; they check how minor-unit prices become strings and decimals.
 */
using Cytavan.Client;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Helpers;
using Cytavan.Client.Data;
using Cytavan.Client.Pages.PricingPages;
using Cytavan.Client.Pages.PricingPages.SkinsPricingPages;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Enums;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using Cytavan.Tests.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Cytavan.Tests.Purchases;

/// <summary>Pricing, checkout and vouchers through the client's services against the billing stand-in (always unpaid).</summary>
[Collection("SignedIn")]
public class PurchaseTests : ClientTestContext
{
    /// <summary>
    /// Alias for the bUnit service provider; Payments and Vouchers resolve their services from it
    /// on every access.
    /// </summary>
    private IServiceProvider _services => Services;
    private IPaymentService Payments => _services.GetRequiredService<IPaymentService>();
    private IAccountBasicInfoClientService Vouchers => _services.GetRequiredService<IAccountBasicInfoClientService>();

    /// <summary>Registers and signs in a new (free) account; returns its id.</summary>
    private async Task<long> SignInNewUserAsync()
    {
        // Eight hex characters of a new GUID make the user name, and with it the e-mail, unique
        // per call.
        var name = "buyer" + Guid.NewGuid().ToString("N")[..8];
        var (account, _) = ApiServerFixture.Store.Register(new UserRegisterDto { Username = name, Email = name + "@cytavan.test", Password = "Cytavan#Buy1", CountryId = 1, ContactLanguageId = 1 });
        account!.User.EmailConfirmed = true;
        Assert.Equal(LoginResults.Success, await _services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw", name, "Cytavan#Buy1"));
        return account.User.Id;
    }

    [Fact]
    public async Task PricingOverviewListsMemberships()
    {
        await SignInNewUserAsync();
        var overview = await Payments.GetPricingOverviewAsync();
        // Memberships come back in exactly this order, not sorted by id.
        Assert.Equal([4L, 1, 2, 3], overview.Memberships.Select(m => m.Id));
        Assert.Equal(9.99m, overview.Memberships[0].FullPrice);
        Assert.False(CytavanClientAuthenticationStateProvider.IsPremiumUser());
    }

    [Fact]
    public async Task SummaryPreparesPaymentThatStaysUnpaid()
    {
        await SignInNewUserAsync();
        var summary = await Payments.GetPaymentSummaryAsync(new PreparePaymentDto { MembershipId = (long)Memberships.MonthlySub });
        Assert.Contains("card", summary.PaymentMethods);
        // Item and tax totals are in minor units and add up to 999, which is 9.99 at the divisor
        // of 100 used in the last test.
        Assert.Equal(999, summary.PurchasePricing.ItemTotal + summary.PurchasePricing.TaxTotal);
        // Before any billing details are stored, setting up a card payment is refused with this
        // error code.
        Assert.Equal("PaymentSystemError.InvalidBillingInformation", (await Payments.SetupPaymentAsync(new PaymentSetupDto { MembershipId = 4, PaymentMethod = "card" })).ErrorCode);
        // Storing name, zip and country lets the next setup return a payment intent.
        await Payments.UpdatePaymentSummaryAsync(new UpdatePaymentDto { MembershipId = 4, Firstname = "Ann", Lastname = "Buyer", Zipcode = "1000", CountryId = 1 });
        var card = await Payments.SetupPaymentAsync(new PaymentSetupDto { MembershipId = 4, PaymentMethod = "card" });
        // The card payment is reported as not successful (false), unlike the bank transfer below,
        // which stays undecided (null).
        Assert.False((await Payments.VerifyPaymentAsync(new VerifyPaymentDto { PaymentIntent = card.PaymentIntent })).PaymentSuccessful);
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo("pricing/payment/pending?payment_intent=" + card.PaymentIntent);
        Render<PricingPaymentPending>();
        // Polls on a thread-pool thread for up to five seconds until the pending page has
        // redirected to the failed page; the assertion after it fails if that never happened.
        await Task.Run(() => SpinWait.SpinUntil(() => nav.Uri.EndsWith("/pricing/payment/failed"), 5000));
        Assert.EndsWith("/pricing/payment/failed", nav.Uri);
        var transfer = await Payments.SetupSkinPaymentAsync(new SkinPaymentSetupDto { SkinId = 3, PaymentMethod = "prepayment" });
        Assert.Null((await Payments.VerifySkinPaymentAsync(new VerifyPaymentDto { PaymentIntent = transfer.BankTransferDetails!.PaymentIntentId })).PaymentSuccessful);
        Assert.Null((await _services.GetRequiredService<IAccountClientService>().GetPremiumOverviewAsync())!.ActiveMembership);
    }

    [Theory]
    [InlineData(typeof(PricingPaymentPending), "pricing/payment")]
    [InlineData(typeof(SkinsPricingPending), "pricing/skins")]
    public async Task PendingPageFollowsOnlyTheLatestReturnAndShowsAFailedCheck(Type page, string route)
    {
        await SignInNewUserAsync();
        await Payments.UpdatePaymentSummaryAsync(new UpdatePaymentDto { MembershipId = 4, Firstname = "Ann", Lastname = "Buyer", Zipcode = "1000", CountryId = 1 });
        // Picks the skin or the membership setup to match the page under test, using the same
        // payment method for both.
        async Task<PaymentSetupResponseDto> Setup(string method) => page == typeof(SkinsPricingPending)
            ? await Payments.SetupSkinPaymentAsync(new SkinPaymentSetupDto { SkinId = 3, PaymentMethod = method })
            : await Payments.SetupPaymentAsync(new PaymentSetupDto { MembershipId = 4, PaymentMethod = method });
        var transfer = (await Setup("prepayment")).BankTransferDetails!.PaymentIntentId;
        var card = (await Setup("card")).PaymentIntent;
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo($"{route}/pending?payment_intent={transfer}");
        // Renders the page type chosen by the theory data through a render fragment, because the
        // type is known only at run time.
        Render(b => { b.OpenComponent(0, page); b.CloseComponent(); });
        // A short pause so the page has started checking the undecided transfer before the second
        // return arrives.
        await Task.Delay(300);

        // A second return while the first is undecided: the first loop stops instead of checking once more.
        nav.NavigateTo($"{route}/pending?payment_intent={card}");
        await Task.Run(() => SpinWait.SpinUntil(() => nav.Uri.EndsWith($"{route}/failed"), 5000));
        // The extra 1.5 seconds give a still-running first loop time to navigate away, which the
        // assertion below would catch.
        await Task.Delay(1500);
        Assert.EndsWith($"{route}/failed", nav.Uri);

        // A check that fails (here: signed out) reaches the renderer instead of leaving the spinner running.
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LogoutAsync();
        nav.NavigateTo($"{route}/pending?payment_intent={transfer}");
        // WaitAsync throws a TimeoutException if no unhandled exception reaches the renderer
        // within ten seconds.
        Assert.IsAssignableFrom<ApiException>(await Renderer.UnhandledException.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task UnknownVoucherIsRefused()
    {
        await SignInNewUserAsync();
        // The two voucher paths report the same unknown code differently: redeeming gives
        // KeyNotFound in the tuple's message, while the summary update gives a VoucherErrors code.
        Assert.Equal("KeyNotFound", (await Vouchers.RedeemVoucherAsync("NO-SUCH-CODE")).errorMessage);
        Assert.Equal("VoucherErrors.CodeNotFound", (await Payments.UpdatePaymentSummaryAsync(new UpdatePaymentDto { MembershipId = 4, VoucherCode = "NO-SUCH-CODE", Firstname = "A", Lastname = "B", CountryId = 1 })).ErrorCode);
    }

    [Fact]
    public async Task RegisteredVoucherRedeemsOnceThenIsRefused()
    {
        await SignInNewUserAsync();
        var code = "TEST-" + Guid.NewGuid().ToString("N")[..8];
        ApiServerFixture.Store.RegisterVoucher(code, runtimeHours: 24);
        // The redeem call returns a result and an error message as a tuple; a success comes with
        // no message.
        var (result, error) = await Vouchers.RedeemVoucherAsync(code);
        Assert.Null(error);
        Assert.Equal(24, result.RuntimeHours);
        Assert.NotNull((await _services.GetRequiredService<IAccountClientService>().GetPremiumOverviewAsync())!.ActiveMembership);
        Assert.NotNull((await Vouchers.RedeemVoucherAsync(code)).errorMessage);
    }

    [Fact]
    public async Task RegisteredTrialOfferIsShownAndRedeemed()
    {
        var userId = await SignInNewUserAsync();
        var accounts = _services.GetRequiredService<IAccountClientService>();
        // A fresh account has no trial offer until the fixture registers one for its id.
        Assert.Null((await accounts.GetPremiumOverviewAsync())!.FreeTrial);
        var code = ApiServerFixture.Store.RegisterTrialOffer(userId, runtimeHours: 72);
        Assert.Equal(code, (await accounts.GetPremiumOverviewAsync())!.FreeTrial!.Voucher.Code);
        Assert.Null((await Vouchers.RedeemVoucherAsync(code)).errorMessage);
        var after = (await accounts.GetPremiumOverviewAsync())!;
        // Redeeming the trial's code consumes the offer and turns it into an active membership.
        Assert.Null(after.FreeTrial);
        Assert.NotNull(after.ActiveMembership);
    }

    [Theory]
    [InlineData(1999, 2, "19.99")]
    [InlineData(500, 0, "500")]
    public void PriceDisplayHelperFormatsMinorUnits(int price, int decimals, string expected) =>
        Assert.Equal(expected, PriceDisplayHelper.PriceIntToString(price, decimals));

    [Fact]
    public void PurchasePricingDividesByCurrencyDivisor()
    {
        // With 100 passed to the constructor, 2999 becomes 29.99 and the skin's 499 becomes 4.99.
        // ItemTotal plus TaxTotal, 2520 + 479, is also 2999.
        var pricing = new PurchasePricingDto(100) { OriginalPrice = 2999, ItemTotal = 2520, TaxTotal = 479 };
        Assert.Equal(29.99m, pricing.PriceToPayDec);
        Assert.Equal(4.99m, new SkinPurchasePricingDto(100) { FullPrice = 499 }.FullPriceDec);
    }
}
