/*
 * Renders a dialog inside a CytavanOverlay for changing the account username: a title, a
 * disclaimer, an input, an error line, and cancel and submit buttons. Each edit of the input sets
 * _newUsername, and the validator delegate updates _isInputValid and _errorMessage. Those two
 * fields decide the input's error class and whether the submit button is enabled. Submitting sends
 * the old and new names to the account service. A failure is turned into _errorMessage; a success
 * is passed to OnUsernameChanged and the form is reset. Closing the overlay runs DiscardChanges,
 * which is wired up in OnInitializedAsync before the first render.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Helpers;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using System.Linq.Expressions;

namespace Cytavan.Client.Data.Components.Overlays;

public class ChangeUsernameOverlay : OverlayComponent
{
    /// <summary>
    /// Added as a bare attribute to every plain element rendered here, including the raw br markup,
    /// so they all carry the same marker.
    /// </summary>
    private const string ScopeAttribute = "b-vl4vlwbjsc";

    private string _errorMessage = string.Empty;
    /// <summary>
    /// Becomes "error" whenever a message is present and is appended to the input's class list, so
    /// the input's styling follows _errorMessage.
    /// </summary>
    private string _errorClass =>
        !string.IsNullOrWhiteSpace(_errorMessage) ? "error" : string.Empty;

    private bool _isInputValid = false;
    private string _newUsername = string.Empty;
    private bool _isProcessing = false;
    /// <summary>
    /// The button is enabled only when validation passed, no message is pending and no request is
    /// running. Because Blazor re-renders at the first await of an event handler, the button is
    /// already disabled while EditUsernameAsync is in flight.
    /// </summary>
    private bool _submitButtonDisabled =>
        !_isInputValid || !string.IsNullOrEmpty(_errorMessage) || _isProcessing;

    private IAccountClientService _accountService { get; set; }

    [Inject] private IStringLocalizer<ChangeUsernameOverlay> _localizer { get; init; }
    [Inject] private IValidator<AccountUsernameEditModel> _validator { get; set; }
    [Parameter] public string OldUsername { get; set; }
    [Parameter] public EventCallback<Cytavan.Models.User.UserDto> OnUsernameChanged { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Resolved from ScopedServices instead of injected, so the account service is only usable
        // from initialization onward.
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();

        // Closing the overlay by any route that invokes OnOverlayClose clears the input and any
        // message.
        OnOverlayClose = EventCallback.Factory.Create(this, DiscardChanges);
    }

    private async Task ChangeUsernameAsync()
    {
        _isProcessing = true;
        IServiceResultClient<Cytavan.Models.User.UserDto> result;
        // Only ApiException carrying a string collection is handled here; any other exception
        // leaves _isProcessing set to true.
        try
        {
            result = await _accountService.EditUsernameAsync(new AccountUsernameEditModel(OldUsername, _newUsername));
        }
        catch (ApiException<ICollection<string>> ex)
        {
            foreach (var error in ex.Result)
            {
                // Each entry is split on dots and its second segment is parsed as an AccountError.
                // For example, "Prefix.Name" parses "Name". Each pass overwrites _errorMessage, so
                // the last entry's message is the one shown.
                var accountError = Enum.Parse<AccountError>(error.Split('.')[1]);
                _errorMessage = ErrorHelper.MapError(_localizer, accountError);
            }

            _isProcessing = false;
            return;
        }

        // An incomplete result shows the message of its first error and keeps the typed name, so
        // the user can edit it and retry.
        if (!result.IsComplete)
        {
            _errorMessage = result.Errors.First().Message;
            _isProcessing = false;
            return;
        }

        // The parent receives the updated user before the local fields are cleared. The re-render
        // after the handler finishes then shows an empty input and a disabled button.
        await OnUsernameChanged.InvokeAsync(result.Value);

        _newUsername = string.Empty;
        _isInputValid = false;
        _isProcessing = false;
    }

    private void DiscardChanges()
    {
        // Clear inputs
        _newUsername = string.Empty;
        _isInputValid = false;
        _errorMessage = string.Empty;

        // Forces a re-render so the cleared input and message appear immediately.
        StateHasChanged();
    }

    private string ValidateUsername(string s)
    {
        // Validates a model built from OldUsername and the _newUsername field, not the argument s,
        // and runs all rule sets. Only the first error's message is kept.
        var validationResult = _validator.Validate(new AccountUsernameEditModel(OldUsername, _newUsername), options => options.IncludeAllRuleSets());
        _isInputValid = validationResult.IsValid;
        _errorMessage = validationResult.Errors.FirstOrDefault()?.ErrorMessage ?? string.Empty;
        // Always returns null, so the input gets no message from this delegate. The message is
        // shown instead through _errorMessage in the error text under the input.
        return null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals that Blazor uses to diff renders. Each one must
        // stay unique within this method and keep its position, and gaps in the numbering are
        // harmless.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, ScopeAttribute);
        builder.OpenComponent<CytavanOverlay>(2);
        builder.AddComponentParameter(3, "EnableCloseButton", true);
        builder.AddComponentParameter(4, "Class", "default-overlay change-username-overlay");
        // Wraps the callback assigned in OnInitializedAsync, so the overlay's close button ends up
        // calling DiscardChanges.
        builder.AddComponentParameter(5, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(6, "Body", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.OpenComponent<MudBlazor.MudForm>(7);
            bodyBuilder.AddComponentParameter(8, "Class", "change-username-overlay__body");
            bodyBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<CytavanPlainText>(10);
                formBuilder.AddComponentParameter(11, "Class", "change-username-overlay__title");
                formBuilder.AddComponentParameter(12, "Typo", MudBlazor.Typo.h3);
                formBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddContent(14, _localizer["change_username_title"].Value);
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<CytavanPlainText>(16);
                formBuilder.AddComponentParameter(17, "Class", "change-username-overlay__text");
                formBuilder.AddComponentParameter(18, "Typo", MudBlazor.Typo.inherit);
                formBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenElement(20, "p");
                    textBuilder.AddAttribute(21, ScopeAttribute);
                    textBuilder.OpenElement(22, "strong");
                    textBuilder.AddAttribute(23, ScopeAttribute);
                    textBuilder.AddContent(24, _localizer["change_username_disclaimer"].Value);
                    textBuilder.CloseElement();
                    textBuilder.CloseElement();
                    textBuilder.AddMarkupContent(25, "<br " + ScopeAttribute + ">");
                    textBuilder.OpenElement(26, "p");
                    textBuilder.AddAttribute(27, ScopeAttribute);
                    // The minimum and maximum lengths are passed as format arguments, so the
                    // instruction text states the same bounds as the constants.
                    textBuilder.AddContent(28, _localizer["change_username_text", AccountConstants.MinUsernameLength, AccountConstants.MaxUsernameLength].Value);
                    textBuilder.CloseElement();
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenElement(30, "div");
                formBuilder.AddAttribute(31, ScopeAttribute);
                formBuilder.OpenComponent<CytavanInput<string>>(32);
                formBuilder.AddComponentParameter(33, "Class", "change-username-overlay__input " + _errorClass);
                // Points the input at the _newUsername field as its bound value.
                formBuilder.AddComponentParameter(34, "For", (Expression<Func<string>>)(() => _newUsername));
                formBuilder.AddComponentParameter(35, "Immediate", true);
                formBuilder.AddComponentParameter(36, "InputLabel", _localizer["change_username_input_label"].Value);
                // Uses the same maximum length shown in the instruction text, so the input blocks
                // typing past it.
                formBuilder.AddComponentParameter(37, "MaxLength", AccountConstants.MaxUsernameLength);
                formBuilder.AddComponentParameter(38, "CytavanInputType", (MudBlazor.InputType?)MudBlazor.InputType.Text);
                formBuilder.AddComponentParameter(39, "Validation", (object)new Func<string, string>(ValidateUsername));
                formBuilder.AddComponentParameter(40, "Value", _newUsername);
                // With Immediate set, this writes the typed text back on each keystroke, so
                // validation and the submit state follow the current text.
                formBuilder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newUsername = value));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<CytavanPlainText>(43);
                formBuilder.AddComponentParameter(44, "Class", "change-username-overlay__error");
                formBuilder.AddComponentParameter(45, "Typo", MudBlazor.Typo.inherit);
                formBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(errorBuilder =>
                {
                    errorBuilder.AddContent(47, _errorMessage);
                }));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenElement(49, "div");
                formBuilder.AddAttribute(50, "class", "change-username-overlay__buttons");
                formBuilder.AddAttribute(51, ScopeAttribute);
                formBuilder.OpenComponent<CytavanButton>(52);
                formBuilder.AddComponentParameter(53, "Text", _localizer["general_cancel_btn"].Value);
                formBuilder.AddComponentParameter(54, "TextColor", "var(--tertiary-btn-color)");
                formBuilder.AddComponentParameter(55, "Variant", MudBlazor.Variant.Outlined);
                // Cancel closes through the base class's CloseAsync, which goes through the
                // overlay's close handling.
                formBuilder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CloseAsync)));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<CytavanButton>(58);
                formBuilder.AddComponentParameter(59, "Color", MudBlazor.Color.Primary);
                formBuilder.AddComponentParameter(60, "Disabled", _submitButtonDisabled);
                formBuilder.AddComponentParameter(61, "Text", _localizer["change_username_button"].Value);
                formBuilder.AddComponentParameter(62, "TextColor", "var(--primary-btn-color)");
                formBuilder.AddComponentParameter(63, "Variant", MudBlazor.Variant.Filled);
                // Clicks reach ChangeUsernameAsync only while _submitButtonDisabled is false.
                formBuilder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ChangeUsernameAsync)));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
            }));
            bodyBuilder.CloseComponent();
        }));
        // Stores the rendered CytavanOverlay instance in _overlay for the base class's open and
        // close calls.
        builder.AddComponentReferenceCapture(65, overlay => _overlay = (CytavanOverlay)overlay);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
