using Cytavan.Client.Data;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Services;

public class PaymentService(CytavanApiPaymentClient apiClient, ILogger<PaymentService> logger) : IPaymentService
{
    public async Task<SkinsPricingOverviewDto?> GetSkinsPricingOverviewAsync()
    {
        try
        {
            return (await apiClient.GetSkinsPricingAsync()).Result;
        }
        catch (ApiException ex)
        {
            logger.LogError(ex, "Loading the skin prices failed");
            return null;
        }
    }
}
