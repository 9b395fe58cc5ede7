using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects.ClientTour;

namespace Cytavan.Client.Services;

/// <summary>
/// The guided tour through the client: step 0 is the start overlay, LastStepNumber the end overlay, the steps
/// between point at one part of a page (the demo game GameExploreConstants.YourGameId stands for a game). The
/// page highlights a step through the JS function ClientTour.setStep and clears it with ClientTour.finish.
/// </summary>
public class ClientTourService(IStringLocalizer localizer, UserProfileStorageService profileService)
{
    private static readonly string GamePageUrl = $"/game-details/{GameExploreConstants.YourGameId}";

    /// <summary>(url, highlighted element, description anchor); the index is the step number.</summary>
    private static readonly (string Url, string? Element, string? Anchor)[] StepTargets =
    [
        ("/home", null, null),
        ("/home", "#main-menu-el", "right-top"),
        ("/home", "#main-menu-home-el", "right-top"),
        ("/game-explore", "#main-menu-games-el", "right-top"),
        ("/game-explore", ".game-explore-filter", "bottom"),
        (GamePageUrl, "#play-btn-el", "right-top"),
        (GamePageUrl, "#version-dropdown-el", "bottom"),
        (GamePageUrl, ".cheat-list__group", "right-top"),
        ("/favorites", "#main-menu-favorites-el", "right-top"),
        ("/forum", "#main-menu-forum-el", "right-top"),
        ("/support", "#main-menu-support-el", "right-top"),
        ("/home", null, null)
    ];

    /// <summary>The step on the game page that shows the open version dropdown.</summary>
    private const int VersionDropdownStep = 6;

    private int _currentStep;

    public bool IsUserOnTour { get; private set; }

    public int LastStepNumber => StepTargets.Length - 1;

    public bool IsVersionDropdownExpanded => IsUserOnTour && _currentStep == VersionDropdownStep;

    public ClientTourStep GetCurrentClientTourStep() => BuildStep(_currentStep);

    /// <summary>Moves one step forward or back, staying within 0 and LastStepNumber, and returns the new step.</summary>
    public ClientTourStep GetNextClientTourStep(bool forward)
    {
        _currentStep = Math.Clamp(_currentStep + (forward ? 1 : -1), 0, LastStepNumber);
        return BuildStep(_currentStep);
    }

    public async Task StartClientTourAsync(IJSRuntime jsRuntime)
    {
        IsUserOnTour = true;
        _currentStep = 0;
        await SetClientTourStepAsync(jsRuntime);
    }

    /// <summary>Highlights the current step's element; does nothing off the tour.</summary>
    public async Task SetClientTourStepAsync(IJSRuntime jsRuntime)
    {
        if (IsUserOnTour)
            await jsRuntime.InvokeVoidAsync("ClientTour.setStep", GetCurrentClientTourStep());
    }

    /// <summary>Ends the tour and remembers that it was shown.</summary>
    public async Task FinishClientTourAsync(IJSRuntime jsRuntime)
    {
        IsUserOnTour = false;
        _currentStep = 0;
        await jsRuntime.InvokeVoidAsync("ClientTour.finish");

        var profile = await profileService.LoadAsync();
        profile.DontShowClientTour = true;
        await profileService.SaveAsync(profile);
    }

    private ClientTourStep BuildStep(int number)
    {
        var (url, element, anchor) = StepTargets[number];
        var titleKey = $"client_tour_overlay_{number}_header";
        var textKey = $"client_tour_overlay_{number}_text";

        return new ClientTourStep
        {
            StepNumber = number,
            Url = url,
            StepProgress = number * 100 / LastStepNumber,
            OverlayTitleTextblock = titleKey,
            OverlayTitle = localizer[titleKey],
            OverlayTextTextblock = textKey,
            OverlayText = localizer[textKey],
            SkipVisible = number < LastStepNumber,
            OverlayRelativeElementSelector = element,
            OverlayAnchor = anchor,
            NoVeil = element is null,
            CutOutElements = element is null ? [] : [new CutOutElement { ElementSelector = element }]
        };
    }
}
