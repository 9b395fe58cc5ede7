using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Services;

public class PaymentService(CytavanClientAuthenticationStateProvider authProvider, ILogger<PaymentService> logger) : IPaymentService
{
    private readonly CytavanApiPaymentClient _apiClient = new(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient(), authProvider);

    public async Task<SkinsPricingOverviewDto?> GetSkinsPricingOverviewAsync()
    {
        try
        {
            return (await _apiClient.GetSkinsPricingAsync()).Result;
        }
        catch (ApiException ex)
        {
            logger.LogError(ex, "Loading the skin prices failed");
            return null;
        }
    }
}
