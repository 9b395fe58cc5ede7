/*
 * Renders a Blazor form for starting a new forum thread in the category given by CategoryId, with
 * a subject input, a rich text editor and a send button, and hands the new thread's id to the
 * parent through OnThreadCreated. The form model is rebuilt whenever CategoryId changes. Typed
 * input writes back into the model through ValueChanged callbacks, and each re-render recomputes
 * the error styling and the button's disabled state from it. Sending validates locally, posts the
 * model through the forum service and records an analytics event on success; an error code from
 * the service opens a ban overlay instead.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Abstractions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models.Forum;
using Cytavan.Models.Enums;
using Microsoft.JSInterop;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.Forum;

#pragma warning disable MUD0002

public class ForumCreateThread : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each plain element this component emits directly, so that
    /// styles scoped to this component match those elements.
    /// </summary>
    private const string ScopeAttribute = "b-4zk0q1uxbn";

    [Inject]
    private NavigationManager _navManager { get; init; } = default!;

    [Inject]
    private IForumService _forumService { get; init; } = default!;

    [Inject]
    private IStringLocalizer _localizer { get; init; } = default!;

    [Inject]
    private IJSRuntime _jsRuntime { get; init; } = default!;
    
    [Parameter]
    public long CategoryId { get; set; }

    [Parameter]
    public EventCallback<long> OnThreadCreated { get; set; }
    
    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }
    
    /// <summary>
    /// Bound to both inputs; ResetForm replaces the whole instance rather than clearing fields.
    /// </summary>
    private ForumThreadAddDto _newThreadModel = new();
    private string _newThreadRichTextEditorErrorStyle = string.Empty;
    /// <summary>
    /// When true, the "message required" caption gets the cytavan-hidden class; false shows it.
    /// </summary>
    private bool _isTextMaxReached = false;
    /// <summary>
    /// Uses &gt;=, so a subject whose length equals the limit already counts as over the cap.
    /// </summary>
    private bool _isThreadTitleOverCap => (_newThreadModel.Subject?.Length ?? 0) >= ForumConstants.GameDetailsThreadTitleMaxLength;
    /// <summary>
    /// Content equal to ForumConstants.EmptyText is treated as empty, like null or whitespace.
    /// </summary>
    private bool IsNewThreadContentEmpty => string.IsNullOrWhiteSpace(_newThreadModel.Content) || _newThreadModel.Content == ForumConstants.EmptyText;
    private bool IsNewThreadSubjectEmpty => string.IsNullOrWhiteSpace(_newThreadModel.Subject);

    private CytavanRichTextEditor? _newThreadRichTextEditor;
    private CytavanInput<string>? _newThreadSubjectInput;
    private BannedFromForumOverlay? _bannedFromForumOverlay;
    /// <summary>
    /// Nullable so that the first OnParametersSet call always differs from CategoryId and triggers
    /// a reset.
    /// </summary>
    private long? _lastCategoryId;

    protected override void OnParametersSet()
    {
        // Resets only on a real category change: with CategoryId 5 followed by 5 again, the typed
        // draft survives; a switch to 7 clears it.
        if (_lastCategoryId == CategoryId)
        {
            return;
        }

        _lastCategoryId = CategoryId;
        ResetForm();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Runs after the first render, so the reference capture on the subject input has
            // already been assigned.
            await _newThreadSubjectInput!.FocusAsync();
        }
    }

    private void ResetForm()
    {
        _newThreadModel = new ForumThreadAddDto
        {
            CategoryId = CategoryId,
            Subject = string.Empty,
            Content = ForumConstants.EmptyText
        };
        _newThreadRichTextEditorErrorStyle = string.Empty;
        // Hides the "message required" caption on a fresh form, although the content starts empty;
        // it only appears after an edit or a send attempt.
        _isTextMaxReached = true;
    }

    private async Task CreateNewThreadAsync()
    {
        // Without a positive category or a signed-in user nothing is sent and no feedback is
        // shown.
        if (CategoryId <= 0 || CurrentUser == null)
        {
            return;
        }
        
        // Sicherstellen, dass fehlende Validierungen ausgelöst werden und keine ggf. noch voreingestellten Fehler ignoriert werden
        await _newThreadSubjectInput!.Validate();

        // These fields are set at send time, so the model always carries the current category,
        // user and UI language.
        _newThreadModel.CategoryId = CategoryId;
        _newThreadModel.UserId = CurrentUser.Id;
        _newThreadModel.LanguageId = ClientHelpers.MapLanguageCode(CultureInfo.CurrentUICulture.Name);
        
        // The service is only called when local validation passes; otherwise the error styling set
        // during validation is shown on the next render.
        if (!ValidateNewThreadData()) return;
        
        var newThreadResult = await _forumService.CreateThreadAsync(_newThreadModel);
        // If the result is neither complete nor carries an error code, the method ends silently.
        if (newThreadResult.IsComplete)
        {
            await MatomoProviderJs.TrackEvent(
                _jsRuntime,
                MatomoEventConstants.EventCategoryForum,
                MatomoEventConstants.EventActionCreatedThread
            );
            
            // The callback fires only when the service returned a thread, and then with its Id.
            if (newThreadResult.Value != null)
            {
                await OnThreadCreated.InvokeAsync(newThreadResult.Value.Id);
            }
            
            return;
        }
        
        if (newThreadResult.ErrorCode != null)
        {
            // The error code is mapped to a feature and an expiry timestamp, which the overlay
            // shows as a forum ban.
            var (feature, expiresTimestamp) = ExceptionHelpers.MapExeptionMessageToFieldname(newThreadResult.ErrorCode);
            await _bannedFromForumOverlay!.OpenAsync(feature, expiresTimestamp);
        }
    }

    /// <summary>
    /// Called on each change in the editor; it keeps the error border and the required caption in
    /// step with whether the content is empty.
    /// </summary>
    private void OnNewThreadMessageChanged(string message)
    {
        _newThreadModel.Content = message;

        // Prüfen, ob der Bearbeiter leer ist
        if (string.IsNullOrWhiteSpace(_newThreadModel.Content) || _newThreadModel.Content == ForumConstants.EmptyText)
        {
            _newThreadRichTextEditorErrorStyle = "border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
            _isTextMaxReached = false;
        }
        else
        {
            _newThreadRichTextEditorErrorStyle = string.Empty;
            _isTextMaxReached = true;
        }
    }

    /// <summary>
    /// Returns false for empty content, a blank subject, an editor reporting HasError, or a subject
    /// whose generated URL slug is blank. Only the content check changes visible state here.
    /// </summary>
    private bool ValidateNewThreadData()
    {
        // Prüfen, ob der Bearbeiter leer ist
        if (string.IsNullOrWhiteSpace(_newThreadModel.Content) || _newThreadModel.Content == ForumConstants.EmptyText)
        {
            _newThreadRichTextEditorErrorStyle = "border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
            _isTextMaxReached = false;
        }
        
        if (string.IsNullOrWhiteSpace(_newThreadModel.Content)  || _newThreadModel.Content == ForumConstants.EmptyText ||
            string.IsNullOrWhiteSpace(_newThreadModel.Subject) ||
            _newThreadRichTextEditor!.HasError)
        {
            return false;
        }
        
        // Even a non-blank subject is rejected when GenerateUrlSlug returns a blank result for it.
        if (string.IsNullOrWhiteSpace(ClientHelpers.GenerateUrlSlug(_newThreadModel.Subject, 0)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns a localized message when the title length reaches the limit and null otherwise. With
    /// a limit of 100, a 100-character title already fails.
    /// </summary>
    private string? ValidateThreadTitle(string value)
    {
        if (!string.IsNullOrWhiteSpace(value) &&
            value.Length >= ForumConstants.GameDetailsThreadTitleMaxLength)
        {
            return _localizer!["game_details_forum_new_thread_title_limitation"];
        }
        
        return null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // ValidationDelay 0 makes the form validate without waiting after input.
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "Model", _newThreadModel);
        builder.AddComponentParameter(2, "ValidationDelay", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenElement(4, "div");
            formBuilder.AddAttribute(5, "class", "forum-new-thread-container");
            formBuilder.AddAttribute(6, ScopeAttribute);
            formBuilder.OpenElement(7, "div");
            formBuilder.AddAttribute(8, "class", "forum-new-thread-container__content");
            formBuilder.AddAttribute(9, ScopeAttribute);
            formBuilder.OpenComponent<MudPaper>(10);
            formBuilder.AddComponentParameter(11, "Elevation", 0);
            formBuilder.AddComponentParameter(12, "Class", "forum-new-thread-container__paper");
            formBuilder.AddAttribute(13, "ChildContent", (RenderFragment)BuildNewThreadPaperContent);
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // The overlay sits outside the form so it can be opened from CreateNewThreadAsync after a
        // failed send; its ReturnUrl is the current page.
        builder.OpenComponent<BannedFromForumOverlay>(59);
        builder.AddComponentParameter(60, "ReturnUrl", _navManager.Uri);
        // CreateNewThreadAsync relies on this captured reference when the service reports an error
        // code.
        builder.AddComponentReferenceCapture(61, value => _bannedFromForumOverlay = (BannedFromForumOverlay)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the subject input, the message label, the rich text editor, the required-message
    /// caption and the send button, in that order.
    /// </summary>
    private void BuildNewThreadPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanInput<string>>(14);
        builder.AddComponentParameter(15, "Label", (string)_localizer["general_subject_lbl"]);
        builder.AddComponentParameter(16, "Placeholder", (string)_localizer["supportnewticket_enter_subject_text"]);
        builder.AddComponentParameter(17, "Required", true);
        builder.AddComponentParameter(18, "RequiredError", (string)_localizer["supportnewticket_subject_required_text"]);
        // Immediate together with ValueChanged updates the model on each keystroke, so the send
        // button's disabled state follows the typing.
        builder.AddComponentParameter(19, "Immediate", true);
        builder.AddComponentParameter(20, "MaxLength", ForumConstants.GameDetailsThreadTitleMaxLength);
        // The input runs ValidateThreadTitle as its custom check, in addition to the required
        // check and the MaxLength parameter.
        builder.AddComponentParameter(21, "Validation", new Func<string, string?>(ValidateThreadTitle));
        builder.AddComponentParameter(22, "Value", _newThreadModel.Subject);
        builder.AddComponentParameter(23, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _newThreadModel.Subject = value));
        builder.AddComponentReferenceCapture(24, value => _newThreadSubjectInput = (CytavanInput<string>)value);
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(26);
        builder.AddComponentParameter(27, "Class", "forum-new-thread-container__content-message-label");
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.AddContent(29, (string)_localizer["general_your_message_lbl_text"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<CytavanRichTextEditor>(31);
        builder.AddComponentParameter(32, "Value", _newThreadModel.Content);
        // An empty string means no error border; OnNewThreadMessageChanged and
        // ValidateNewThreadData set the red border.
        builder.AddComponentParameter(33, "Style", _newThreadRichTextEditorErrorStyle);
        builder.AddComponentParameter(34, "ValueChanged",
            EventCallback.Factory.Create<string>(this, OnNewThreadMessageChanged));
        builder.AddComponentParameter(35, "FileAttachmentEnabled", false);
        // Link parsing is off only for signed-in users whose account type is Free.
        builder.AddComponentParameter(36, "ParseLinks", CurrentUser == null || CurrentUser.AccountType != AccountTypes.Free);
        builder.AddComponentReferenceCapture(37, value => _newThreadRichTextEditor = (CytavanRichTextEditor)value);
        builder.CloseComponent();

        builder.OpenComponent<CytavanPlainText>(39);
        builder.AddComponentParameter(40, "Typo", Typo.caption);
        builder.AddComponentParameter(41, "Class",
            "forum-new-thread-container__error-message " + (_isTextMaxReached ? "cytavan-hidden" : string.Empty));
        builder.AddAttribute(42, "ChildContent", (RenderFragment)(errorBuilder =>
        {
            errorBuilder.OpenElement(43, "b");
            errorBuilder.AddAttribute(44, ScopeAttribute);
            errorBuilder.AddContent(45, (string)_localizer["supportnewticket_message_required_text"]);
            errorBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "d-flex flex-row align-center justify-end forum-new-thread-container__content-btns");
        builder.AddAttribute(49, ScopeAttribute);
        builder.OpenComponent<CytavanButton>(50);
        builder.AddComponentParameter(51, "Text", (string)_localizer["general_send_btn"]);
        builder.AddComponentParameter(52, "TextColor", "var(--primary-btn-color)");
        builder.AddComponentParameter(53, "Color", Color.Primary);
        builder.AddComponentParameter(54, "Variant", Variant.Filled);
        builder.AddComponentParameter(55, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewThreadAsync));
        builder.AddComponentParameter(56, "Class", "ml-2");
        // The button is disabled while the subject is blank or at the length cap, or while the
        // content is empty, so the send handler is mostly reached with filled fields.
        builder.AddComponentParameter(57, "Disabled", _isThreadTitleOverCap || IsNewThreadContentEmpty || IsNewThreadSubjectEmpty);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
