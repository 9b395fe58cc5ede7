using Cytavan.Models.Payment;

namespace Cytavan.Client.Data;

public partial class CytavanApiPaymentClient
{
    public Task<SwaggerResponse<SkinsPricingOverviewDto>> GetSkinsPricingOverviewAsync(CancellationToken cancellationToken = default) =>
        SendAsync<SkinsPricingOverviewDto>(HttpMethod.Get, ApiRoutes.SkinPricing, null, null, cancellationToken);
}
