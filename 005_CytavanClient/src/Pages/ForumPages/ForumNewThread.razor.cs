/*
 * A Blazor page where a signed-in user writes a new forum thread in the category given by its
 * route parameters. On initialization it copies the category id into the model and builds the
 * breadcrumb trail. After the first render it focuses the subject input. Editor changes update the
 * model content and show or hide the editor error. On submit, the page validates, asks the forum
 * service to create the thread, then either tracks the event and navigates to the new thread or
 * shows the mapped error in the banned overlay.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Abstractions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Forum;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.ForumPages;

[Authorize]
public partial class ForumNewThread : ComponentBase
{
    [Inject] private IForumService _forumService { get; init; }
    [Inject] private NavigationManager _navigationManager { get; init; }
    [Inject] private IStringLocalizer _localizer { get; init; }
    [Inject] private IJSRuntime _jsRuntime { get; init; }

    [CascadingParameter(Name = "CurrentUser")]
    public UserDto CurrentUser { get; set; }

    [Parameter]
    public long CategoryId { get; set; }

    [Parameter]
    public string CategoryName { get; set; }

    private string _richTextEditorErrorStyle = "";
    /// <summary>
    /// Starts hidden, so the editor error message stays invisible until the content is found empty.
    /// </summary>
    private string _richTextEditorErrorClass = HiddenClass;
    private List<BreadcrumbItem> _threadBreadcrumbItems = [];
    private ForumThreadAddDto _model { get; set; } = new ForumThreadAddDto();
    private const string HiddenClass = "forum-new-thread-container__hidden";

    private CytavanRichTextEditor _richTextEditor;

    private CytavanInput<string> _subjectInput;

    private BannedFromForumOverlay _bannedFromForumOverlay;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Copied only here, so a later change to the CategoryId parameter does not reach the
        // model.
        _model.CategoryId = CategoryId;
        _threadBreadcrumbItems =
        [
            new BreadcrumbItem(
                "Home",
                "/home"),
            new BreadcrumbItem(
                "Forum",
                "/forum"),
            new BreadcrumbItem(
                $"{CategoryName ?? "No item"}",
                $"/forum/category/{CategoryId}/{CategoryName}"),
            new BreadcrumbItem("New thread", null, true)
        ];
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Component references such as the subject input are assigned during rendering, so
        // focusing has to wait for the first render.
        if (firstRender)
        {
            await _subjectInput.FocusAsync();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task CreateNewThreadAsync()
    {
        // This only updates the input's own error display; ValidateData checks the subject again
        // on its own.
        await _subjectInput.Validate();

        if (!ValidateData()) 
            return;

        var newThreadResult = await _forumService.CreateThreadAsync(_model);

        // A failed result with no error code does nothing, and the user stays on the page.
        if (newThreadResult.IsComplete)
        {
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryForum, MatomoEventConstants.EventActionCreatedThread);
            _navigationManager.NavigateTo($"/forum/thread/{newThreadResult.Value?.Id}");
        }
        else if(newThreadResult.ErrorCode != null)
        {
            // The error code is turned into a field and a reason, which the overlay then displays.
            var (currentField, reason) = ExceptionHelpers.MapExeptionMessageToFieldname(newThreadResult.ErrorCode);
            await _bannedFromForumOverlay.OpenAsync(currentField, reason);
        }
    }

    private void OnMessageChanged(string message)
    {
        _model.Content = message;

        // Content counts as empty when it is whitespace or equals ForumConstants.EmptyText.
        if (string.IsNullOrWhiteSpace(_model.Content) || _model.Content == ForumConstants.EmptyText)
        {
            _richTextEditorErrorStyle = "border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
            _richTextEditorErrorClass = string.Empty;
            return;
        }

        _richTextEditorErrorStyle = string.Empty;
        _richTextEditorErrorClass = HiddenClass;
    }

    private bool ValidateData()
    {
        // This only shows the editor error without returning, so the combined check below still
        // rejects the input.
        if (string.IsNullOrWhiteSpace(_model.Content) || _model.Content == ForumConstants.EmptyText)
        {
            _richTextEditorErrorStyle = "border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
            _richTextEditorErrorClass = string.Empty;
        }

        if (string.IsNullOrWhiteSpace(_model.Content) || _model.Content == ForumConstants.EmptyText
            || string.IsNullOrWhiteSpace(_model.Subject) || _richTextEditor.HasError)
        {
            return false;
        }

        // A subject that has visible text but yields a blank slug is still rejected.
        var subject = ClientHelpers.GenerateUrlSlug(_model.Subject);

        if (string.IsNullOrWhiteSpace(subject))
        {
            return false;
        }

        return true;
    }
}
