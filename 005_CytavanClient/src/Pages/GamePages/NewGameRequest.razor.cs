/*
 * A Blazor page where a signed-in user requests a new game by opening a thread in the game-request
 * forum category. On load it builds the breadcrumb trail and fetches the platforms, sorted by id.
 * On submit it builds the thread body from localized templates holding the game name, the platform
 * and the link, then creates the thread and opens it. If the call returns a known error code, it
 * fills a failure overlay and opens it, sometimes with a link to the existing game or to the
 * matching pending requests.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Forum;
using Cytavan.Models.Game;
using Cytavan.Models.User;
using Microsoft.JSInterop;

namespace Cytavan.Client.Pages.GamePages;

[Authorize]
[Route("/game-requests/new-game-request")]
public partial class NewGameRequest
{
    private CreateGameRequestViewModel _model = new();
    private IEnumerable<GamePlatformDto> _gamePlatforms = [];
    private List<BreadcrumbItem> _gameRequestBreadcrumbItems = [];
    private bool _isCreateRequestProcessing;
    private bool _isDataValid;
    [Inject] private NavigationManager _navigationManager { get; init; }
    [Inject] private IStringLocalizer<NewGameRequest> _localizer { get; init; }
    [Inject] private IGameClientService _gameService { get; init; }
    [Inject] private IGamePlatformClientService _gamePlatformService { get; init; }
    [Inject] private IForumService _forumService { get; init; }
    [Inject] private IJSRuntime _jSRuntime { get; init; }
    private Cytavan.FrontendComponents.Components.Overlays.GameRequestFailedOverlay _gameRequestFailedOverlay;
    [CascadingParameter(Name = "CurrentUser")] public UserDto CurrentUser { get; set; } = null!;

    /// <summary>
    /// Free accounts get a disabled button. CurrentUser comes from a cascading parameter and is
    /// read here without a null check.
    /// </summary>
    private bool _disableBtn => CurrentUser.AccountType == AccountTypes.Free;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _gameRequestBreadcrumbItems = [
            new BreadcrumbItem(_localizer["breadcrumb_home_lbl"], href: "/home"),
            new BreadcrumbItem(_localizer["forum_breadcrumb"], href: "/forum"),
            new BreadcrumbItem(_localizer["game_requests_breadcrumb"], href: $"/forum/category/{ForumConstants.GameRequestCategoryId}/{_localizer["game_requests_breadcrumb"]}"),
            new BreadcrumbItem(_localizer["new_game_request_breadcrumb"], null, true)
        ];
        _gamePlatforms = await _gamePlatformService.GetAsync();
        // OrderBy is deferred, so the sort by Id runs again each time the sequence is enumerated.
        _gamePlatforms = _gamePlatforms.OrderBy(gp => gp.Id);
    }

    private async Task CreateGameRequestAsync()
    {
        // The call does nothing until form validation has set _isDataValid.
        if (!_isDataValid)
            return;

        _isCreateRequestProcessing = true;
        // Rendering here shows the processing state before the awaited forum call starts.
        StateHasChanged();

        var threadContent = _localizer["game_request_new_forum_post_txt_1", _model.GameName, _model.GamePlatform?.Name ?? string.Empty].Value;
        // The link sentence is appended only when a link is present. A blank link ends the method
        // with an exception carrying a localized message.
        if (!string.IsNullOrWhiteSpace(_model.GameLink))
        {
            threadContent += _localizer["game_request_new_forum_post_txt_2", _model.GameLink].Value;
        }
        else throw new InvalidOperationException(_localizer["new_game_request_game_link_error_txt"]);

        var forumThreadAddDto = new ForumThreadAddDto
        {
            UserId = CurrentUser.Id,
            CategoryId = ForumConstants.GameRequestCategoryId,
            Subject = _model.GameName,
            Content = threadContent,
        };

        var result = await _forumService.CreateThreadAsync(forumThreadAddDto);

        // On success the new thread's id forms the navigation target.
        if (result.IsComplete)
            _navigationManager.NavigateTo($"/forum/thread/{result.Value?.Id}");
        else if (result.ErrorCode != null)
        {
            // The mapped ErrorCode is compared below with the full names of GameRequestErrors
            // values.
            var (ErrorMessage, ErrorCode) = ExceptionHelpers.MapExeptionMessageToFieldname(result.ErrorCode);
            string? redirectUrl = null;

            // For an existing game, the first alphabetical search hit for the name becomes the
            // details redirect, and no hit means no redirect. For a pending request, the redirect
            // is the request list searched by the trimmed, URL-escaped name.
            if (ErrorCode == EnumExtensions.GetFullName(GameRequestErrors.GameAlreadyExists))
            {
                var game = (await _gameService.GameSearchAsync(_jSRuntime, _model.GameName, null, null, GameSearchSort.Alphabetical))
                    .FirstOrDefault();

                if (game is not null)
                    redirectUrl = $"/game-details/{game.Id}";
            }
            else if (ErrorCode == EnumExtensions.GetFullName(GameRequestErrors.PendingRequestAlreadyExists))
                redirectUrl = "/game-requests?search_value=" + Uri.EscapeDataString(_model.GameName.Trim());

            _gameRequestFailedOverlay.SetContents(ErrorMessage, ErrorCode, redirectUrl);
            // The flag is cleared before the overlay is awaited, so the page leaves its processing
            // state while the overlay is open.
            _isCreateRequestProcessing = false;
            await _gameRequestFailedOverlay.OpenAsync();
        }
        else
            _isCreateRequestProcessing = false;
    }

    /// <summary>
    /// Both bounds are inclusive and compared against UTC time.
    /// </summary>
    private bool _inMaintenancePeriod =>
        DateTime.UtcNow >= GameRequestConstants.MaintenanceBreakStartTime &&
        DateTime.UtcNow <= GameRequestConstants.MaintenanceBreakEndTime;

    /// <summary>
    /// Empty input yields no message, so only a non-empty link has to match the regex.
    /// </summary>
    private IEnumerable<string> LinkValidation(string value)
    {
        if (!string.IsNullOrEmpty(value) && !GameRequestConstants.LinkInputRegex.Match(value).Success)
        {
            yield return _localizer["new_game_request_link_error_msg"];
        }
    }
}
