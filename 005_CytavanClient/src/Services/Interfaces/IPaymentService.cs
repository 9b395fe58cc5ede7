/*
 * Declares two parallel payment flows, one for memberships and one for skins, each with a pricing
 * overview, a prepared summary, an update, a setup and a verification call.
 */
using Cytavan.Models.Payment;

namespace Cytavan.Client.Services.Interfaces;

/// <summary>Pricing and checkout of memberships and skins through the payment API.</summary>
public interface IPaymentService
{
    Task<PricingOverviewDto> GetPricingOverviewAsync();
    Task<PaymentPrepareResponseDto> GetPaymentSummaryAsync(PreparePaymentDto dto);
    Task<PaymentPrepareResponseDto> UpdatePaymentSummaryAsync(UpdatePaymentDto dto);
    Task<PaymentSetupResponseDto> SetupPaymentAsync(PaymentSetupDto dto);
    Task<VerifyPaymentResponseDto> VerifyPaymentAsync(VerifyPaymentDto dto);
    /// <summary>
    /// Both verify calls take the same VerifyPaymentDto; skins use a separate call.
    /// </summary>
    Task<VerifyPaymentResponseDto> VerifySkinPaymentAsync(VerifyPaymentDto dto);
    Task<SkinsPricingOverviewDto> GetSkinsPricingOverviewAsync();
    /// <summary>
    /// Skin preparation needs only the skin id, whereas memberships take a PreparePaymentDto.
    /// </summary>
    Task<SkinPaymentPrepareResponseDto> PrepareSkinPaymentAsync(long skinId);
    Task<SkinPaymentPrepareResponseDto> UpdateSkinPaymentInformationAsync(UpdateSkinPaymentDto dto);
    Task<PaymentSetupResponseDto> SetupSkinPaymentAsync(SkinPaymentSetupDto dto);
}
