namespace Cytavan.Client.Data.Constants;

/// <summary>
/// A value of 1000 waits one full second of idle typing before a request.
/// </summary>
public static class PricingCheckoutConstants
{
    /// <summary>Period after which a user stopped typing to perform new request.</summary>
    public const int BillingInfoDebounceMilliseconds = 1000;
}
