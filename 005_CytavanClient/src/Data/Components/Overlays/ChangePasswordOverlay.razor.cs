/*
 * Renders a modal overlay that lets a signed-in user change their password, then sends the change
 * to the account service. The form binds to a ChangePasswordViewModel that FluentValidation
 * checks, and the Save button stays disabled until the form reports it is valid. Saving sends the
 * new and old passwords to the service. A failure shows a localized or service-supplied message
 * under the fields, and any later edit to a field clears that message. Closing the overlay runs
 * DiscardChanges, which resets both the model and the message.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;
using Cytavan.Models.User;
using MudBlazor;
using System.Linq.Expressions;

namespace Cytavan.Client.Data.Components.Overlays;

public class ChangePasswordOverlay : OverlayComponent
{
    /// <summary>
    /// Added as a bare attribute to the plain elements this component renders, so that its scoped
    /// stylesheet rules match them.
    /// </summary>
    private const string CssScope = "b-ntfyk2s82z";

    /// <summary>
    /// An empty string means no error: the summary line renders nothing and _errorClass returns
    /// null.
    /// </summary>
    private string _errorMessage = string.Empty;
    /// <summary>
    /// Set by the MudForm through IsValidChanged, and read when rendering Save's Disabled flag.
    /// </summary>
    private bool _isModelValid;
    /// <summary>
    /// Starts as an unrendered instance and is replaced by the rendered new-password input when the
    /// reference is captured in BuildFields.
    /// </summary>
    private CytavanInput<string> _passwordInput = new();
    /// <summary>
    /// Stays null until OnInitializedAsync resolves it, so calling ChangePasswordAsync before
    /// initialization would fail.
    /// </summary>
    private IAccountClientService _accountService { get; set; } = null!;
    /// <summary>
    /// Replaced with a fresh instance, not cleared field by field, after a successful save or a
    /// discard. The next render passes the new object to the form and inputs.
    /// </summary>
    private ChangePasswordViewModel _model { get; set; } = new();

    [Inject] public IValidator<ChangePasswordViewModel> Validator { get; set; } = default!;
    [Inject] private IStringLocalizer<ChangePasswordOverlay> _localizer { get; init; } = default!;

    /// <summary>
    /// Gets or sets the current user ID.
    /// </summary>
    [Parameter]
    public long UserId { get; set; }

    /// <summary>
    /// Invoked with the service result only after a completed change, and before the model is
    /// reset.
    /// </summary>
    [Parameter] public EventCallback OnPasswordChanged { get; set; }

    /// <summary>
    /// Gets the CSS class for the error field.
    /// </summary>
    private string? _errorClass => !string.IsNullOrEmpty(_errorMessage) ? "change-password-error-field" : null;

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Resolved from ScopedServices, which is declared outside this class, rather than injected
        // with [Inject] like the validator and localizer.
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();
        // Any close of the overlay is routed to DiscardChanges, so reopening it never shows stale
        // passwords or errors.
        OnOverlayClose = EventCallback.Factory.Create(this, DiscardChanges);
    }

    /// <summary>
    /// Asynchronously changes the user's password to the new password provided in the model.
    /// </summary>
    /// <remarks>Upon successful password change, the model is reset and the optional OnPasswordChanged event
    /// handler is invoked. If the password change fails, the error message is updated with the first error returned by
    /// the service.</remarks>
    /// <returns>A task that represents the asynchronous password change operation.</returns>
    private async Task ChangePasswordAsync()
    {
        // Argument order matters: the new password comes first and the old password second.
        AccountPasswordEditModel accountPasswordEditModel = new AccountPasswordEditModel(_model.NewPassword, _model.OldPassword);
        try
        {
            IServiceResultClient<UserDto> result = await _accountService.EditAccountPasswordAsync(accountPasswordEditModel);
            if (!result.IsComplete)
            {
                // Only the first reported error is shown.
                _errorMessage = result.Errors.First().Message;
                return;
            }

            // Because this runs from an EventCallback whose receiver is this component, Blazor
            // re-renders it after the method completes. No explicit StateHasChanged is needed for
            // the new message or the reset model.
            await OnPasswordChanged.InvokeAsync(result);
            _model = new ChangePasswordViewModel();
        }
        catch (ApiException<ICollection<string>> ex)
        {
            // Each entry must have a second dot-separated segment that names an AccountError
            // member. For "A.B", "B" is parsed. Every entry overwrites _errorMessage, so only the
            // last one is displayed.
            foreach(var error in ex.Result)
            {
                var type = Enum.Parse<AccountError>(error.Split('.')[1]);
                _errorMessage = ErrorHelper.MapError(_localizer, type);
            }
        }
    }

    /// <summary>
    /// Resets the model and clears any displayed error messages.
    /// </summary>
    /// <remarks>Call this method to clear the form and remove any error messages currently shown to the user.
    /// This is typically used to reset the UI after a cancel action or to prepare the form for a new
    /// entry.</remarks>
    private void DiscardChanges()
    {
        _model = new ChangePasswordViewModel();
        _errorMessage = string.Empty;
        // Needed because this runs from the overlay's close callback as well as other paths, so
        // the cleared form is rendered right away.
        StateHasChanged();
    }

    /// <summary>
    /// Updates the confirmed password value and revalidates the password fields.
    /// </summary>
    /// <remarks>This method clears any existing error messages and triggers validation on the password fields
    /// to ensure the confirmed password matches the new password. It should be called whenever the confirmed password
    /// input changes.</remarks>
    /// <param name="value">The new value entered for the confirmed password.</param>
    private void ConfirmPasswordChanged(string value)
    {
        _model.ConfirmPassword = value;
        _errorMessage = string.Empty;
        // Re-runs validation on the new-password input through the captured reference. A rule
        // comparing it with the confirmation can then update that field's state when only the
        // confirmation changed.
        _passwordInput.Validate();
        StateHasChanged();
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so Blazor's diffing can match frames
        // between renders. They only need to be unique within each builder method, which is why
        // the capture uses 84 out of order.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "change-password-overlay-wrapper");
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<CytavanOverlay>(3);
        builder.AddComponentParameter(4, "EnableCloseButton", true);
        builder.AddComponentParameter(5, "Class", "change-password-overlay z-100");
        // Wraps the OnOverlayClose callback assigned in OnOverlayClose's setup, so the overlay's
        // own close button also runs DiscardChanges.
        builder.AddComponentParameter(6, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        builder.AddAttribute(7, "Body", (RenderFragment)BuildBody);
        // Stores the rendered CytavanOverlay in _overlay, a member declared outside this class.
        builder.AddComponentReferenceCapture(84, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanPlainText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.h3);
        builder.AddComponentParameter(10, "Class", "change-password-overlay__title");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenElement(12, "b");
            title.AddAttribute(13, CssScope);
            title.AddContent(14, _localizer["change_password_title_lbl"].Value);
            title.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n\r\n            ");

        builder.OpenComponent<MudForm>(16);
        // Passing the current _model lets the form validate the same instance the inputs write
        // into. After a reset, the next render hands it the new instance.
        builder.AddComponentParameter(17, "Model", _model);
        // ValidateValue adapts the injected FluentValidation validator into MudForm's Validation
        // parameter. A delay of 0 validates on every change instead of after a pause.
        builder.AddComponentParameter(18, "ValidationDelay", 0);
        builder.AddComponentParameter(19, "Validation", Validator?.ValidateValue());
        builder.AddComponentParameter(20, "Class", "mt-6");
        builder.AddComponentParameter(21, "IsValid", _isModelValid);
        // Writes the form's validity back into _isModelValid, which makes IsValid a two-way
        // binding that gates the Save button.
        builder.AddComponentParameter(22, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => _isModelValid = value));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(24);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)BuildFields);
        builder.CloseComponent();
        builder.AddMarkupContent(61, "\r\n\r\n                ");
        builder.OpenComponent<MudCardActions>(62);
        builder.AddAttribute(63, "ChildContent", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanInput<string>>(26);
        builder.AddComponentParameter(27, "CytavanInputType", (InputType?)InputType.Password);
        builder.AddComponentParameter(28, "Value", _model.OldPassword);
        builder.AddComponentParameter(29, "InputLabel", _localizer["old_password_lbl"].Value);
        builder.AddComponentParameter(30, "WithoutAdornment", "true");
        // The For expression ties the input to its model property, so the form's validator can
        // report errors against this field.
        builder.AddComponentParameter(31, "For", (Expression<Func<string>>)(() => _model.OldPassword));
        // The same error class goes on all three inputs, so a service or API error highlights the
        // whole form, not a single field.
        builder.AddComponentParameter(32, "Class", _errorClass);
        builder.AddComponentParameter(33, "Placeholder", _localizer["myAccount_changepwd_oldpwd_text"].Value);
        // Any edit clears the server-side error message, so a failed attempt's message disappears
        // as soon as the user starts correcting input.
        builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            _model.OldPassword = value;
            _errorMessage = string.Empty;
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(35, "\r\n\r\n                    ");

        builder.OpenComponent<CytavanInput<string>>(36);
        builder.AddComponentParameter(37, "CytavanInputType", (InputType?)InputType.Password);
        builder.AddComponentParameter(38, "Value", _model.NewPassword);
        builder.AddComponentParameter(39, "InputLabel", _localizer["general_new_password_lbl"].Value);
        builder.AddComponentParameter(40, "For", (Expression<Func<string>>)(() => _model.NewPassword));
        builder.AddComponentParameter(41, "Class", _errorClass);
        builder.AddComponentParameter(42, "Placeholder", _localizer["myAccount_changepwd_newpwd_text"].Value);
        builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            _model.NewPassword = value;
            _errorMessage = string.Empty;
        }));
        // This capture supplies the instance that ConfirmPasswordChanged revalidates.
        builder.AddComponentReferenceCapture(44, value => _passwordInput = (CytavanInput<string>)value);
        builder.CloseComponent();
        builder.AddMarkupContent(45, "\r\n\r\n                    ");

        builder.OpenComponent<CytavanInput<string>>(46);
        builder.AddComponentParameter(47, "CytavanInputType", (InputType?)InputType.Password);
        builder.AddComponentParameter(48, "Value", _model.ConfirmPassword);
        // Uses a named handler instead of an inline lambda because a confirmation change must also
        // revalidate the new-password field.
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, ConfirmPasswordChanged));
        builder.AddComponentParameter(50, "InputLabel", _localizer["forgotpwd_confirmnewpassword_lbl"].Value);
        builder.AddComponentParameter(51, "Class", _errorClass);
        builder.AddComponentParameter(52, "For", (Expression<Func<string>>)(() => _model.ConfirmPassword));
        builder.AddComponentParameter(53, "Placeholder", _localizer["myAccount_changepwd_newpwd_text"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(54, "\r\n\r\n                    ");

        builder.OpenComponent<CytavanPlainText>(55);
        builder.AddComponentParameter(56, "Class", "change-password-overlay__error-summary");
        builder.AddAttribute(57, "ChildContent", (RenderFragment)(summary =>
        {
            summary.OpenElement(58, "b");
            summary.AddAttribute(59, CssScope);
            // Shows either a message from the service result or one mapped through ErrorHelper
            // from an API exception. An empty message renders an empty bold element.
            summary.AddContent(60, _errorMessage);
            summary.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "mt-9 d-flex flex-row justify-center change-password-overlay__buttons");
        builder.AddAttribute(66, CssScope);

        builder.OpenComponent<CytavanButton>(67);
        builder.AddComponentParameter(68, "Text", _localizer["general_cancel_btn"].Value);
        builder.AddComponentParameter(69, "TextColor", "var(--tertiary-btn-color)");
        builder.AddComponentParameter(70, "Variant", Variant.Outlined);
        // Cancel calls CloseAsync, which is declared outside this class. It does not reset the
        // form itself.
        builder.AddComponentParameter(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        builder.AddComponentParameter(72, "DivClass", "mr-2");
        builder.AddComponentParameter(73, "Width", "100%");
        builder.CloseComponent();
        builder.AddMarkupContent(74, "\r\n\r\n                        ");

        builder.OpenComponent<CytavanButton>(75);
        builder.AddComponentParameter(76, "Text", _localizer["general_save_btn"].Value);
        builder.AddComponentParameter(77, "TextColor", "var(--primary-btn-color)");
        // Kept in sync with the form's reported validity, so Save cannot be clicked while any
        // validation rule fails.
        builder.AddComponentParameter(78, "Disabled", !_isModelValid);
        builder.AddComponentParameter(79, "Color", Color.Primary);
        builder.AddComponentParameter(80, "Variant", Variant.Filled);
        builder.AddComponentParameter(81, "DivClass", "ml-2");
        builder.AddComponentParameter(82, "Width", "100%");
        // The click is awaited by the EventCallback, and the component re-renders once
        // ChangePasswordAsync returns, whether it succeeded, stored an error, or caught an API
        // exception.
        builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePasswordAsync));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
