/*
 * Shows the confirmation page reached after a reset request and loads its image:
 * OnInitializedAsync maps the current UI culture to a language code and asks the image service for
 * that language's image URI.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.Client.Data;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace Cytavan.Client.Pages.LoginPages;

[Layout(typeof(LoginLayout))]
[Route("/forgot-password-success")]
public partial class ForgotPasswordSuccess : ComponentBase
{
    [Inject]
    private IStringLocalizer _localizer { get; init; }
    [Inject]
    private IImageClientService _imageClientService { get; init; }

    /// <summary>
    /// Unset until the image lookup in OnInitializedAsync completes.
    /// </summary>
    private string _forgotImageUri;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var language = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        _forgotImageUri = await _imageClientService.GetImageUriAsync((long)Cytavan.Models.Enums.ClientImages.ForgotPasswordSuccessPageImage, language);
    }
}
