using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Services;

public class PaymentService(CytavanClientAuthenticationStateProvider authProvider, ILogger<PaymentService>? logger = null) : IPaymentService
{
    private readonly CytavanApiPaymentClient _client = new(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient(), authProvider);

    public async Task<SkinsPricingOverviewDto?> GetSkinsPricingOverviewAsync()
    {
        try
        {
            return (await _client.GetSkinsPricingOverviewAsync()).Result;
        }
        catch (ApiException ex)
        {
            logger?.LogWarning(ex, "Skin pricing could not be loaded");
            return null;
        }
    }
}
