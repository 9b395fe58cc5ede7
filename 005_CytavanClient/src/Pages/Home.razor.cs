/*
 * Renders the authorized home page. The localized window title is always rendered; the page body
 * waits until the user's profile has loaded after the first render, then shows either the archived
 * or the regular home component, chosen by the saved skin name. Loading the profile sets the skin
 * field and forces a re-render. After each render, an active client tour is moved to its current
 * step.
 */
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Components.Home;
using Cytavan.Client.Services;
using Cytavan.Client.Data.Components;
using Cytavan.Models.User;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;

namespace Cytavan.Client.Pages;

[Authorize]
[Route("/home")]
public class Home : ComponentBase
{
    /// <summary>
    /// Stays null until the profile loads, so BuildRenderTree renders only the title until then.
    /// </summary>
    private string _selectedSkin;

    #region DI

    [Inject]
    private IStringLocalizer _localizer { get; init; }

    [Inject]
    private UserProfileStorageService _profileService { get; init; }

    [Inject]
    private ClientTourService _clientTourService { get; init; }

    [Inject]
    private IJSRuntime _jsRuntime { get; init; }
    
    #endregion

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // StateHasChanged triggers another render, which reaches OnAfterRenderAsync with
            // firstRender false, so the profile is loaded only once.
            _selectedSkin = (await _profileService.LoadAsync(includeFiles: true)).AppSettings.SkinInternalName;
            StateHasChanged();
        }

        // Runs after every render, including the one that StateHasChanged causes.
        if (_clientTourService.IsUserOnTour)
            await _clientTourService.SetClientTourStepAsync(_jsRuntime);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MauiPageTitle>(0);
        builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["layout_home_lbl"]} - {_localizer["cytavan_lbl"]}");
        builder.CloseComponent();

        if (_selectedSkin == null)
            return;

        if (SkinNameConstants.ArchivedSkins.Contains(_selectedSkin))
        {
            builder.OpenComponent<HomeArchived>(2);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HomeComponent>(3);
            builder.CloseComponent();
        }
    }
}
