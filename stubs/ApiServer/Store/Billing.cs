/*
 * Keeps memberships, skin prices, tax rates, vouchers and purchases in memory, filled by
 * InitBilling from a Seed, and answers pricing, checkout, voucher and invoice calls for an account
 * from them. Every public method takes _lock, and the private helpers AddPremium, Taxed and Setup
 * are called only from inside such a lock. Setup opens a purchase unpaid, and only
 * MarkPurchasePaid sets Paid; that call extends premium or unlocks a skin and adds an invoice, and
 * VerifyPayment reads the flag. Prices are integers in the currency's smallest unit, which Money
 * scales by the currency's decimal points.
 */
using Cytavan.Client.Data;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.FreeTrials;
using Cytavan.Models.Payment;
using Cytavan.Models.Skins;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.ApiServer;

public class Membership
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    /// <summary>Gross price in the currency's smallest unit.</summary>
    public int Price { get; set; }
    public int RuntimeDays { get; set; }
    public bool IsRecurring { get; set; }
}

public class Voucher
{
    public long Id { get; init; }
    public required string Code { get; init; }
    public int RuntimeHours { get; init; }
    public List<long> SkinIds { get; init; } = [];
    public DateTime? EndDate { get; init; }
    public int MaxUses { get; init; } = 1;
    /// <summary>An offer made to one user (free premium, free trial); null for a code anyone may enter.</summary>
    public long? UserId { get; init; }
    public FreeTrialDto? Trial { get; init; }
    public HashSet<long> RedeemedBy { get; } = [];
}

public class Purchase
{
    public required string Id { get; init; }
    public long UserId { get; init; }
    public long? MembershipId { get; init; }
    public long? SkinId { get; init; }
    public required string Method { get; init; }
    public int Price { get; init; }
    public long CurrencyId { get; init; }
    public bool Paid { get; set; }
}

public partial class Seed
{
    public List<Membership> Memberships { get; set; } = [];
    public Dictionary<long, int> SkinPrices { get; set; } = [];
    public Dictionary<long, decimal> TaxRates { get; set; } = [];
}

/// <summary>Billing stand-in: every payment stays unpaid; vouchers and trial offers exist only when a test registers them.</summary>
public partial class ApiStore
{
    public static readonly string[] PaymentMethods = ["card", "paypal", "prepayment", "multibanco"];
    private const int PremiumVotePoints = 3;
    private readonly List<Membership> _memberships = [];
    private readonly Dictionary<long, int> _skinPrices = [];
    private readonly Dictionary<long, decimal> _taxRates = [];
    private readonly List<Voucher> _vouchers = [];
    private readonly List<Purchase> _purchases = [];

    private void InitBilling(Seed seed)
    {
        _memberships.AddRange(seed.Memberships);
        foreach (var (k, v) in seed.SkinPrices) _skinPrices[k] = v;
        foreach (var (k, v) in seed.TaxRates) _taxRates[k] = v;
    }

    private CurrencySyncDto Currency(Account a) =>
        SyncData.Currencies.First(c => c.Id == (SyncData.Countries.FirstOrDefault(x => x.Id == a.User.CountryId)?.CurrencyId ?? SyncData.Currencies[0].Id));

    private static decimal Money(int amount, CurrencySyncDto c) => new(amount, 0, 0, false, c.DecimalPoints);

    private List<VoucherDto> Offers(Account a) => _vouchers.Where(v => v.UserId == a.User.Id && v.Trial == null && v.RedeemedBy.Count == 0)
        .Select(v => new VoucherDto { Code = v.Code, RuntimeInHours = v.RuntimeHours, EndDate = v.EndDate }).ToList();

    private FreeTrialDto? Trial(Account a) => _vouchers.FirstOrDefault(v => v.UserId == a.User.Id && v.Trial != null && v.RedeemedBy.Count == 0)?.Trial;

    /// <summary>Registers a voucher code (tests only): premium time and/or skins, for anyone or offered to one user.</summary>
    public Voucher RegisterVoucher(string code, int runtimeHours, IEnumerable<long>? skinIds = null, int maxUses = 1, DateTime? endDate = null, long? forUserId = null)
    {
        lock (_lock)
        {
            var v = new Voucher { Id = NextId(_vouchers, x => x.Id), Code = code, RuntimeHours = runtimeHours, SkinIds = skinIds?.ToList() ?? [], MaxUses = maxUses, EndDate = endDate, UserId = forUserId };
            _vouchers.Add(v);
            if (forUserId != null && ById(forUserId.Value) is { } a) Pushed?.Invoke(a.User.Id, "ReloadClientUser");
            return v;
        }
    }

    /// <summary>Offers a user a free trial (tests only); its voucher code, returned here, redeems it.</summary>
    public string RegisterTrialOffer(long userId, int runtimeHours, bool isUrgent = false, TimeSpan? timeLeftToActivate = null)
    {
        lock (_lock)
        {
            var voucher = new VoucherDto { Code = "TRIAL-" + NewToken()[..10].ToUpperInvariant(), RuntimeInHours = runtimeHours, EndDate = DateTime.UtcNow + (timeLeftToActivate ?? TimeSpan.FromDays(7)) };
            _vouchers.Add(new Voucher
            {
                Id = NextId(_vouchers, x => x.Id), Code = voucher.Code, RuntimeHours = runtimeHours, EndDate = voucher.EndDate, UserId = userId,
                Trial = new FreeTrialDto { Voucher = voucher, IsUrgent = isUrgent, TimeLeftToActivate = timeLeftToActivate ?? TimeSpan.FromDays(7) }
            });
            Pushed?.Invoke(userId, "ReloadClientUser");
            return voucher.Code;
        }
    }

    /// <summary>Redeems a code once per user, within its end date and uses; grants its premium time and skins.</summary>
    public VoucherRedemptionResultDto RedeemVoucher(Account a, string code)
    {
        lock (_lock)
        {
            var v = _vouchers.FirstOrDefault(v => Same(v.Code, code) && (v.UserId == null || v.UserId == a.User.Id)) ?? throw new Refusal(404, "VoucherErrors.CodeNotFound", "KeyNotFound");
            if (v.EndDate < DateTime.UtcNow) throw new Refusal(400, "VoucherErrors.CodeExpired");
            if (v.RedeemedBy.Contains(a.User.Id)) throw new Refusal(400, "VoucherErrors.CodeAlreadyRedeemed");
            if (v.RedeemedBy.Count >= v.MaxUses) throw new Refusal(400, "VoucherErrors.MaxCodeUsed");
            v.RedeemedBy.Add(a.User.Id);
            if (v.RuntimeHours > 0) AddPremium(a, TimeSpan.FromHours(v.RuntimeHours), null, false);
            var skins = SyncData.Skins.Where(s => v.SkinIds.Contains(s.Id)).ToList();
            (a.User.UnlockedSkins ??= []).AddRange(skins.Select(s => s.Id).Except(a.User.UnlockedSkins));
            return new VoucherRedemptionResultDto
            {
                VoucherId = v.Id, RuntimeHours = v.RuntimeHours,
                UnlockedSkins = skins.Select(s => new SkinDto { Name = s.Name, ImageUri = s.ImageUri, TierLevel = s.TierLevel }).ToList()
            };
        }
    }

    public void FreeTrialNotified(Account a)
    {
        lock (_lock) (Trial(a) ?? throw NotFound()).IsNotified = true;
    }

    private void AddPremium(Account a, TimeSpan time, long? membershipId, bool recurring)
    {
        if (!(a.PremiumUntil > DateTime.UtcNow)) a.User.GameRequestPoints = Math.Max(a.User.GameRequestPoints, PremiumVotePoints);
        a.PremiumUntil = (a.PremiumUntil > DateTime.UtcNow ? a.PremiumUntil.Value : DateTime.UtcNow) + time;
        if (membershipId != null) (a.MembershipId, a.Recurring, a.Cancelled) = (membershipId, recurring, false);
    }

    public PremiumOverviewDto PremiumOverview(Account a)
    {
        lock (_lock)
        {
            var c = Currency(a);
            var m = _memberships.FirstOrDefault(m => m.Id == a.MembershipId);
            return new PremiumOverviewDto
            {
                ActiveMembership = a.PremiumUntil > DateTime.UtcNow ? new ActiveMembershipDto
                {
                    Date = a.PremiumUntil.Value, MembershipId = a.MembershipId, IsCancelled = a.Cancelled || !a.Recurring, Price = m?.Price, CurrencySymbol = c.Symbol,
                    CurrencyDecimals = c.DecimalPoints, Name = m?.Name ?? "Voucher", NumberOfMonths = m == null ? null : m.RuntimeDays / 30
                } : null,
                Invoices = a.Invoices.Where(i => i.StartDate != null).ToList(), MicrotransactionInvoices = a.Invoices.Where(i => i.StartDate == null).ToList(),
                Vouchers = Offers(a), FreeTrial = Trial(a)
            };
        }
    }

    /// <summary>The link to a user's own invoice.</summary>
    public string InvoiceLink(Account a, string reference)
    {
        lock (_lock)
            return a.Invoices.Any(i => i.InvoiceReference == reference) ? Link(ApiRoutes.InvoiceFile, reference) : throw NotFound();
    }

    public (Account Account, InvoiceDto Invoice)? Invoice(string reference)
    {
        lock (_lock)
        {
            foreach (var a in _accounts)
                if (a.Invoices.FirstOrDefault(i => i.InvoiceReference == reference) is { } i) return (a, i);
            return null;
        }
    }

    /// <summary>Stops the renewal of an active recurring membership; it runs to its end date.</summary>
    public void CancelSubscription(Account a)
    {
        lock (_lock)
        {
            if (!(a.PremiumUntil > DateTime.UtcNow) || !a.Recurring || a.Cancelled) throw new Refusal(400, "NoActiveSubscription");
            a.Cancelled = true;
        }
    }

    private (int Net, int Tax, decimal Rate) Taxed(Account a, int gross)
    {
        var rate = _taxRates.GetValueOrDefault(a.User.CountryId);
        var net = (int)Math.Round(gross / (1 + rate));
        return (net, gross - net, rate);
    }

    private UserBillingInfoDto Billing(Account a) => new()
        { CountryId = a.User.CountryId, CountryStateId = a.User.CountryStateId, Firstname = a.User.Firstname, Lastname = a.User.Lastname, Zipcode = a.User.Zipcode };

    private bool BillingComplete(Account a) => !string.IsNullOrWhiteSpace(a.User.Firstname) && !string.IsNullOrWhiteSpace(a.User.Lastname)
        && SyncData.Countries.Any(c => c.Id == a.User.CountryId);

    public PricingOverviewDto PricingOverview(Account a)
    {
        lock (_lock)
        {
            var c = Currency(a);
            var latest = SyncData.Games.Where(g => g.IsActive).Select(g => g.Versions.MaxBy(v => v.TimeCreated)).Where(v => v != null).ToList();
            var trust = SyncData.TruspilotRating;
            return new PricingOverviewDto
            {
                CurrencyId = c.Id, CurrencySymbol = c.Symbol, GameCount = latest.Count, FreeCheatCount = latest.Sum(v => v!.NoOfFreeCheats), PremiumCheatCount = latest.Sum(v => v!.NoOfCheats - v.NoOfFreeCheats),
                Memberships = _memberships.Select(m => new MembershipDto
                    { Id = m.Id, Name = m.Name, FullPrice = Money(m.Price, c), MonthlyPrice = Money(m.Price * 30 / m.RuntimeDays, c), RuntimeDays = m.RuntimeDays, IsRecurring = m.IsRecurring }).ToList(),
                TrustpilotImagePath = trust?.ImgPath, TrustpilotNumberOfRatings = trust?.NumberOfRatings, TrustpilotOverallRatingNumber = trust?.OverallRatingNumber
            };
        }
    }

    /// <summary>A membership checkout's summary; a voucher code here is refused (the stand-in has no discount codes).</summary>
    public PaymentPrepareResponseDto PreparePayment(Account a, long membershipId, string? voucherCode)
    {
        lock (_lock)
        {
            var m = _memberships.FirstOrDefault(m => m.Id == membershipId);
            if (m == null) return new PaymentPrepareResponseDto { ErrorCode = ErrorConstants.DefaultError };
            if (!string.IsNullOrWhiteSpace(voucherCode))
                return new PaymentPrepareResponseDto { ErrorCode = _vouchers.Any(v => Same(v.Code, voucherCode)) ? "VoucherErrors.CodeNotApplicable" : "VoucherErrors.CodeNotFound" };
            var c = Currency(a);
            var (net, tax, rate) = Taxed(a, m.Price);
            var overview = PricingOverview(a);
            return new PaymentPrepareResponseDto
            {
                CheatCount = overview.FreeCheatCount + overview.PremiumCheatCount, GameCount = overview.GameCount, CurrencyId = c.Id, PaymentMethods = [.. PaymentMethods],
                PurchasePricing = new PurchasePricingDto((decimal)Math.Pow(10, c.DecimalPoints)) { OriginalPrice = m.Price, ItemTotal = net, TaxTotal = tax, TaxRate = rate, MonthlyPrice = m.Price * 30 / m.RuntimeDays },
                SelectedMembership = new SelectedMembershipDto { Id = m.Id, Name = m.Name, RuntimeDays = m.RuntimeDays, IsRecurring = m.IsRecurring },
                UserBillingInfo = Billing(a)
            };
        }
    }

    /// <summary>Saves the billing info the summary pages send (unknown country refused).</summary>
    public string? SaveBilling(Account a, string? firstname, string? lastname, string? zipcode, long countryId, long? countryStateId)
    {
        lock (_lock)
        {
            var country = SyncData.Countries.FirstOrDefault(c => c.Id == countryId);
            if (country == null || (countryStateId != null && country.States?.Any(s => s.Id == countryStateId) != true)) return "PaymentSystemError.InvalidBillingInformation";
            var u = a.User;
            (u.Firstname, u.Lastname, u.Zipcode, u.CountryId, u.CountryStateId) = (firstname?.Trim(), lastname?.Trim(), zipcode?.Trim(), countryId, countryStateId);
            return null;
        }
    }

    /// <summary>Opens an unpaid purchase and answers the action its method needs; nothing here ever pays it.</summary>
    private PaymentSetupResponseDto Setup(Account a, string? method, long? membershipId, long? skinId, int price)
    {
        if (!PaymentMethods.Contains(method)) return new PaymentSetupResponseDto { ErrorCode = ErrorConstants.DefaultError };
        if (!BillingComplete(a)) return new PaymentSetupResponseDto { ErrorCode = "PaymentSystemError.InvalidBillingInformation" };
        var c = Currency(a);
        var p = new Purchase { Id = "pi_" + NewToken()[..24], UserId = a.User.Id, MembershipId = membershipId, SkinId = skinId, Method = method!, Price = price, CurrencyId = c.Id };
        _purchases.Add(p);
        return method switch
        {
            "paypal" => new PaymentSetupResponseDto { PaypalUri = $"/pricing/{(skinId == null ? "payment" : "skins")}/pending?token={p.Id}" },
            "prepayment" => new PaymentSetupResponseDto { BankTransferDetails = new BankTransferDto
                { PaymentIntentId = p.Id, AccountHolderName = "Cytavan (billing stand-in)", IBAN = "XX00 0000 0000 0000 0000 00", BIC = "XXXXXXXXXXX", Reference = p.Id, AmountRemaining = price, Currency = c.Short } },
            "multibanco" => new PaymentSetupResponseDto { MultibancoDetails = new MultibancoDto { Entity = "00000", Reference = p.Id, AmountRemaining = price, Currency = c.Short, ExpirationDate = DateTime.UtcNow.AddDays(3) } },
            _ => new PaymentSetupResponseDto { PaymentIntent = p.Id }
        };
    }

    public PaymentSetupResponseDto SetupPayment(Account a, PaymentSetupDto dto)
    {
        lock (_lock)
            return _memberships.FirstOrDefault(m => m.Id == dto.MembershipId) is { } m && string.IsNullOrWhiteSpace(dto.VoucherCode)
                ? Setup(a, dto.PaymentMethod, m.Id, null, m.Price) : new PaymentSetupResponseDto { ErrorCode = ErrorConstants.DefaultError };
    }

    /// <summary>Paid only when a test marked it so; a transfer still waits (null); anything else did not pay (false).</summary>
    public VerifyPaymentResponseDto VerifyPayment(Account a, VerifyPaymentDto dto)
    {
        lock (_lock)
        {
            var p = _purchases.FirstOrDefault(p => p.UserId == a.User.Id && (p.Id == dto.PaymentIntent || p.Id == dto.Token || p.Id == dto.BaToken));
            if (p == null) return new VerifyPaymentResponseDto { ErrorCode = ErrorConstants.DefaultError };
            return new VerifyPaymentResponseDto { PaymentSuccessful = p.Paid ? true : p.Method is "prepayment" or "multibanco" ? null : false };
        }
    }

    public SkinsPricingOverviewDto SkinsPricing(Account a)
    {
        lock (_lock)
        {
            var c = Currency(a);
            return new SkinsPricingOverviewDto { CurrencyId = c.Id, CurrencySymbol = c.Symbol, SkinPrices = _skinPrices.Select(x => new SkinPriceDto { Id = x.Key, Price = Money(x.Value, c) }).ToList() };
        }
    }

    public SkinPaymentPrepareResponseDto PrepareSkinPayment(Account a, long skinId)
    {
        lock (_lock)
        {
            if (!_skinPrices.TryGetValue(skinId, out var price) || a.User.UnlockedSkins?.Contains(skinId) == true)
                return new SkinPaymentPrepareResponseDto { SkinId = skinId, ErrorCode = ErrorConstants.DefaultError };
            var c = Currency(a);
            var (net, tax, rate) = Taxed(a, price);
            return new SkinPaymentPrepareResponseDto
            {
                SkinId = skinId, CurrencyId = c.Id, PaymentMethods = [.. PaymentMethods], UserBillingInfo = Billing(a),
                SkinPurchasePricing = new SkinPurchasePricingDto((decimal)Math.Pow(10, c.DecimalPoints)) { FullPrice = price, ItemTotal = net, TaxTotal = tax, TaxRate = rate }
            };
        }
    }

    public PaymentSetupResponseDto SetupSkinPayment(Account a, SkinPaymentSetupDto dto)
    {
        lock (_lock)
            return PrepareSkinPayment(a, dto.SkinId).ErrorCode is { } error ? new PaymentSetupResponseDto { ErrorCode = error }
                : Setup(a, dto.PaymentMethod, null, dto.SkinId, _skinPrices[dto.SkinId]);
    }

    /// <summary>Marks a purchase paid (tests only): the membership starts or the skin unlocks, with an invoice.</summary>
    public Purchase MarkPurchasePaid(string purchaseId)
    {
        lock (_lock)
        {
            var p = _purchases.First(p => p.Id == purchaseId);
            var a = ById(p.UserId)!;
            if (p.Paid) return p;
            p.Paid = true;
            var m = _memberships.FirstOrDefault(m => m.Id == p.MembershipId);
            var skin = SyncData.Skins.FirstOrDefault(s => s.Id == p.SkinId);
            if (m != null) AddPremium(a, TimeSpan.FromDays(m.RuntimeDays), m.Id, m.IsRecurring);
            if (skin != null) (a.User.UnlockedSkins ??= []).Add(skin.Id);
            var c = SyncData.Currencies.First(x => x.Id == p.CurrencyId);
            a.Invoices.Add(new InvoiceDto
            {
                InvoiceReference = "INV-" + NewToken()[..12].ToUpperInvariant(), Date = DateTime.UtcNow, StartDate = m == null ? null : DateTime.UtcNow,
                EndDate = m == null ? null : a.PremiumUntil, Price = p.Price, CurrencySymbol = c.Symbol, CurrencyDecimals = c.DecimalPoints,
                Name = m?.Name ?? $"Skin {skin?.Name}", Refunds = [], InvoiceDownloadReady = true
            });
            Notify(a, "Payment received", m?.Name ?? skin?.Name ?? "", m != null ? "/premium" : "/settings/application");
            return p;
        }
    }
}
