using Cytavan.Models.Payment;

namespace Cytavan.Client.Services.Interfaces;

public interface IPaymentService
{
    Task<SkinsPricingOverviewDto?> GetSkinsPricingOverviewAsync();
}
