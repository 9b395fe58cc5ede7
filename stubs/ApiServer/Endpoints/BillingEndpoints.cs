using System.Net;
using System.Text.Json;
using Cytavan.Client.Data;
using Cytavan.Models.Payment;
using Cytavan.Models.User;
using static Cytavan.ApiServer.ApiEndpoints;

namespace Cytavan.ApiServer;

/// <summary>Premium overview, invoices, subscription, vouchers and trials, and the payment stand-in (always unpaid).</summary>
public static class BillingEndpoints
{
    /// <summary>The payment types Cytavan.Models lacks travel with snake_case names, like its payment DTOs.</summary>
    private static readonly JsonSerializerOptions Snake = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

    private static IResult Json(object value) => Results.Json(value, Snake);

    private static async Task<IResult> WithBody<T>(HttpContext ctx, ApiStore s, Func<Account, T, object> action) =>
        await ctx.Request.ReadFromJsonAsync<T>(Snake) is { } body ? Auth(ctx, s, a => Json(action(a, body))) : Results.BadRequest();

    public static void MapBilling(this WebApplication app)
    {
        app.MapGet(ApiRoutes.UserPremium, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => s.PremiumOverview(a)));
        app.MapGet(ApiRoutes.UserInvoice, (HttpContext ctx, ApiStore s, string id) => Auth(ctx, s, a => s.InvoiceLink(a, id)));
        app.MapGet(ApiRoutes.InvoiceFile, (ApiStore s, string id) => s.Invoice(id) is var (a, i)
            ? Results.Content($"<!DOCTYPE html><title>{i.InvoiceReference}</title><h1>Invoice {i.InvoiceReference}</h1><p>{WebUtility.HtmlEncode(a.User.Username)}<br>"
                              + $"{i.Date:yyyy-MM-dd} {WebUtility.HtmlEncode(i.Name)}: {i.CurrencySymbol} {i.Price / Math.Pow(10, i.CurrencyDecimals):N2}</p>", "text/html")
            : Results.NotFound());
        app.MapPost(ApiRoutes.UserSubscriptionCancel, (HttpContext ctx, ApiStore s) => Auth(ctx, s, s.CancelSubscription));
        app.MapPost(ApiRoutes.UserVoucher, (HttpContext ctx, ApiStore s, string id) => Auth(ctx, s, a => s.RedeemVoucher(a, id)));
        app.MapPost(ApiRoutes.UserFreeTrialNotified, (HttpContext ctx, ApiStore s) => Auth(ctx, s, s.FreeTrialNotified));

        app.MapGet(ApiRoutes.PaymentPricing, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => Json(s.PricingOverview(a))));
        app.MapPost(ApiRoutes.PaymentPrepare, (HttpContext ctx, ApiStore s, PreparePaymentDto body) => Auth(ctx, s, a => Json(s.PreparePayment(a, body.MembershipId, body.VoucherCode))));
        app.MapPost(ApiRoutes.PaymentUpdate, (HttpContext ctx, ApiStore s) => WithBody<UpdatePaymentDto>(ctx, s, (a, dto) =>
            s.SaveBilling(a, dto.Firstname, dto.Lastname, dto.Zipcode, dto.CountryId, dto.CountryStateId) is { } error ? new PaymentPrepareResponseDto { ErrorCode = error } : s.PreparePayment(a, dto.MembershipId, dto.VoucherCode)));
        app.MapPost(ApiRoutes.PaymentSetup, (HttpContext ctx, ApiStore s, PaymentSetupDto body) => Auth(ctx, s, a => Json(s.SetupPayment(a, body))));
        app.MapPost(ApiRoutes.PaymentVerify, (HttpContext ctx, ApiStore s, VerifyPaymentDto body) => Auth(ctx, s, a => Json(s.VerifyPayment(a, body))));

        app.MapGet(ApiRoutes.SkinPricing, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => Json(s.SkinsPricing(a))));
        app.MapPost(ApiRoutes.SkinPaymentPrepare, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => Json(s.PrepareSkinPayment(a, id))));
        app.MapPost(ApiRoutes.SkinPaymentUpdate, (HttpContext ctx, ApiStore s) => WithBody<UpdateSkinPaymentDto>(ctx, s, (a, dto) =>
            s.SaveBilling(a, dto.Firstname, dto.Lastname, dto.Zipcode, dto.CountryId, dto.CountryStateId) is { } error ? new SkinPaymentPrepareResponseDto { SkinId = dto.SkinId, ErrorCode = error } : s.PrepareSkinPayment(a, dto.SkinId)));
        app.MapPost(ApiRoutes.SkinPaymentSetup, (HttpContext ctx, ApiStore s) => WithBody<SkinPaymentSetupDto>(ctx, s, s.SetupSkinPayment));
    }
}
