/*
 * Defines a three-step in-page tour that stays anchored to the play button and marks it as seen in
 * the stored user profile when it finishes. Each step places its overlay at the right-top of
 * #play-btn-el with no veil, but cuts out a different region in turn: the play button itself, the
 * cheat list group, and then the cheat rows. The overlay title and text values are string keys
 * that are handed on as they stand, not display text.
 */
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.ClientTour;

namespace Cytavan.Client.Services.Tutorials;

internal class GameMiniTutorial : MiniTutorialBase, IMiniTutorial
{
    private readonly UserProfileStorageService _profileService;
    public GameMiniTutorial(IStringLocalizer localizer, UserProfileStorageService profileService) : base(localizer)
    {
        _profileService = profileService;
    }

    /// <summary>
    /// The base finish runs first, then the profile is loaded, the flag is set and the profile is
    /// saved. That save goes through UserProfileStorageService.SaveAsync, so it also schedules the
    /// delayed cloud sync.
    /// </summary>
    public override async Task FinishAsync(Microsoft.JSInterop.IJSRuntime jsRuntime)
    {
        await base.FinishAsync(jsRuntime);
        var profile = await _profileService.LoadAsync();
        profile.DontShowGameMiniTutorial = true;
        await _profileService.SaveAsync(profile);
    }

    /// <summary>
    /// Because the property is expression-bodied, every read builds a new dictionary. Each key
    /// equals its step's StepNumber, and the numbers run 0, 1, 2.
    /// </summary>
    protected override Dictionary<int, ClientTourStep> Steps => new()
    {
        {
            0, new ClientTourStep
            {
                StepNumber = 0,
                Url = string.Empty,
                OverlayTitleTextblock = "game_mini_tutorial_0_title",
                OverlayTextTextblock = "game_mini_tutorial_0_text",
                OverlayRelativeElementSelector = "#play-btn-el",
                OverlayAnchor = "right-top",
                NoVeil = true,
                CutOutElements =
                [
                    new()
                    {
                        // The cut-out is the same element the overlay is positioned against.
                        ElementSelector = "#play-btn-el",
                    }
                ]
            }
        },
        {
            1, new ClientTourStep
            {
                StepNumber = 1,
                Url = string.Empty,
                OverlayTitleTextblock = "game_mini_tutorial_1_title",
                OverlayTextTextblock = "game_mini_tutorial_1_text",
                OverlayRelativeElementSelector = "#play-btn-el",
                OverlayAnchor = "right-top",
                NoVeil = true,
                CutOutElements =
                [
                    new()
                    {
                        // The cut-out covers the whole cheat list group, while a single group
                        // element is highlighted inside it.
                        ElementSelector = ".cheat-list__group",
                        PaddingTop = -30,
                        HighlightedElementSelector = "#cheat-group-7-el"
                    }
                ],
            }
        },
        {
            2, new ClientTourStep
            {
                StepNumber = 2,
                Url = string.Empty,
                OverlayTitleTextblock = "game_mini_tutorial_2_title",
                OverlayTextTextblock = "game_mini_tutorial_2_text",
                OverlayRelativeElementSelector = "#play-btn-el",
                OverlayAnchor = "right-top",
                NoVeil = true,
                CutOutElements =
                [
                    new()
                    {
                        // The same selector is used for the cut-out and the highlight, so the
                        // cheat rows are both exposed and highlighted.
                        ElementSelector = ".cheat-list__group .cheat-row",
                        HighlightedElementSelector = ".cheat-list__group .cheat-row"
                    }
                ],
            }
        },
    };
}
