/*
 * Authorized page that takes Multibanco payment details from a route segment, URL-decodes and
 * JSON-deserializes them whenever parameters are set, and keeps them for rendering, or redirects
 * to the pricing page with the default error code when parsing fails or the voucher link isn't
 * http or https.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Payment;
using System.Text.Json;
using System.Web;

namespace Cytavan.Client.Pages.PricingPages;

[Authorize]
[Route("/pricing/multibanco/{SerializedMultibancoDetails}")]
public partial class PricingMultibanco
{
    #region Inject

    [Inject] private IStringLocalizer _localizer { get; init; } = null!;
    [Inject] private NavigationManager _navigationManager { get; init; } = null!;

    #endregion

    #region Variables

    [Parameter] public string SerializedMultibancoDetails { get; set; }

    private MultibancoDto _multibancoDto { get; set; }

    #endregion

    #region Lifecycle Methods

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        MultibancoDto? multibancoDto = null;
        try
        {
            // Any exception from decoding or deserializing is swallowed, leaving multibancoDto
            // null so the check below redirects.
            multibancoDto = JsonSerializer.Deserialize<MultibancoDto>(HttpUtility.UrlDecode(SerializedMultibancoDetails));
        }
        catch (Exception) { }

        if (multibancoDto is null || !IsWebUrl(multibancoDto.VoucherURL))
        {
            _navigationManager.NavigateTo($"/pricing?{nameof(Pricing.ErrorCodeString)}={ErrorConstants.DefaultError}");
            // Returning here keeps the rejected value out of _multibancoDto.
            return;
        }

        _multibancoDto = multibancoDto;
    }

    #endregion

    #region Helper Methods

    private void NavigateToHome() => _navigationManager.NavigateTo("/home");

    private static bool IsWebUrl(string? url) =>
        string.IsNullOrEmpty(url)
        || (Uri.TryCreate(url, UriKind.Absolute, out Uri? uri)
            && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp));

    #endregion
}
