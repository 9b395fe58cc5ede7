using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Payment;

namespace Cytavan.Client.Services;

/// <summary>
/// Consumes the payment API endpoints; API exceptions reach the caller.
/// </summary>
public class PaymentService(CytavanClientAuthenticationStateProvider authenticationStateProvider) : IPaymentService
{
    /// <summary>
    /// One API client per service instance, built over the pooled HttpClient with the
    /// authentication state provider passed in.
    /// </summary>
    private readonly CytavanApiPaymentClient _apiPaymentClient = new(GlobalConfigs.BaseApiUri, ClientHelpers.GetPooledHttpClient(), authenticationStateProvider);

    /// <summary>
    /// Each method returns only the response's Result and does not look at the status code.
    /// </summary>
    public async Task<PricingOverviewDto> GetPricingOverviewAsync() => (await _apiPaymentClient.GetPricingOverviewAsync()).Result;

    public async Task<PaymentPrepareResponseDto> GetPaymentSummaryAsync(PreparePaymentDto dto) => (await _apiPaymentClient.PreparePaymentAsync(dto)).Result;

    public async Task<PaymentPrepareResponseDto> UpdatePaymentSummaryAsync(UpdatePaymentDto dto) => (await _apiPaymentClient.UpdatePaymentAsync(dto)).Result;

    public async Task<PaymentSetupResponseDto> SetupPaymentAsync(PaymentSetupDto dto) => (await _apiPaymentClient.SetupPaymentAsync(dto)).Result;

    public async Task<VerifyPaymentResponseDto> VerifyPaymentAsync(VerifyPaymentDto dto) => (await _apiPaymentClient.VerifyPaymentAsync(dto)).Result;

    /// <summary>A skin purchase is verified like a membership's: by its payment intent or token.</summary>
    public Task<VerifyPaymentResponseDto> VerifySkinPaymentAsync(VerifyPaymentDto dto) => VerifyPaymentAsync(dto);

    public async Task<SkinsPricingOverviewDto> GetSkinsPricingOverviewAsync() => (await _apiPaymentClient.GetSkinsPricingOverviewAsync()).Result;

    public async Task<SkinPaymentPrepareResponseDto> PrepareSkinPaymentAsync(long skinId) => (await _apiPaymentClient.PrepareSkinPaymentAsync(skinId)).Result;

    public async Task<SkinPaymentPrepareResponseDto> UpdateSkinPaymentInformationAsync(UpdateSkinPaymentDto dto) => (await _apiPaymentClient.UpdateSkinPaymentAsync(dto)).Result;

    public async Task<PaymentSetupResponseDto> SetupSkinPaymentAsync(SkinPaymentSetupDto dto) => (await _apiPaymentClient.SetupSkinPaymentAsync(dto)).Result;
}
