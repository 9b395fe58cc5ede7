/*
 * Edits a signed-in user's contact language and newsletter subscription within the account tab
 * framework. The model is seeded once from the cascaded CurrentUser, and the tab counts as
 * modified while either field differs from that user. Saving validates the model, sends both
 * values to the account service, records a Matomo event if the newsletter flag changed, passes the
 * returned user to the authentication provider and opens a confirmation overlay. User updates
 * raised by the provider replace CurrentUser from first render until disposal.
 */
using FluentValidation;
using FluentValidation.Results;
using MessagePack;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Language;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.MyAccount;

public partial class ContactPreferencesTab : MyAccountEditTabComponent, IDisposable
{
    private IAccountClientService _accountService { get; set; } = null!;
    private IAccountBasicInfoClientService _infoClientService { get; set; } = null!;

    [Inject] public IValidator<PreferencesViewModel> Validator { get; init; } = null!;
    [Inject] private IStringLocalizer<ContactPreferencesTab> _localizer { get; init; } = null!;
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; init; } = null!;
    [CascadingParameter(Name = "CurrentUser")] public UserDto? CurrentUser { get; set; }
    public override bool IsContextModified => IsModified();
    private bool _isModelValid = false;
    private IEnumerable<LanguageDto> _languages = new List<LanguageDto>();
    private InfoOverlay _dataSavedOverlay = null!;
    private readonly List<string> _errors = new();
    public PreferencesViewModel Model { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // These services are resolved from the base class's ScopedServices instead of being
        // injected, so they are only usable after this point.
        _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();
        _languages = await _infoClientService.GetLanguagesAsync();
        InitializeData();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Subscribing only on the first render keeps the handler from being added on every
            // re-render; Dispose removes it.
            _authProvider.OnUserUpdated += AuthProviderOnUserUpdated;
        }
        // Runs on every render, but InitializeData builds the model only once, after CurrentUser
        // first becomes non-null.
        InitializeData();
    }
    private void AuthProviderOnUserUpdated(object source, UserDto user)
    {
        CurrentUser = user;
        StateHasChanged();
    }

    public override async Task<bool> SaveChangesAsync()
    {
        // Returns false without validating or calling the service when nothing differs from
        // CurrentUser.
        if (!IsContextModified) return false;

        // Clearing first means the list shows only the errors from this attempt.
        _errors.Clear();
        var validationResult = Validator.Validate(Model);
        if (!validationResult.IsValid)
        {
            ApplyErrors(validationResult.Errors.Select(x => x.ErrorMessage));
            return false;
        }

        var model = new AccountPreferencesEditModel(Model.ContactLanguageId, Model.Subscription);
        var editPreferencesResult = await _accountService.EditPreferencesAsync(model);
        if (!editPreferencesResult.IsComplete)
        {
            ApplyErrors(editPreferencesResult.Errors.Select(x => x.Message));
            return false;
        }

        // CurrentUser still holds the values from before saving here. For example, old false and
        // returned true logs a subscribe event, and no event is logged if the two match.
        if (CurrentUser.Newsletter != editPreferencesResult.Value.Newsletter)
        {
            if (editPreferencesResult.Value.Newsletter)
            {
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount,
                    MatomoEventConstants.EventActionSubscribeNewsletter);
            }
            else
            {
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryMyAccount,
                    MatomoEventConstants.EventActionUnsubscribeNewsletter);
            }
        }

        // This call comes after the newsletter comparison, so the comparison sees the old values.
        await _authProvider.UpdateCurrentUser(editPreferencesResult.Value);
        await _dataSavedOverlay.OpenAsync();
        return true;
    }

    public override void DiscardChanges()
    {
        // With no current user, the model is left as it is.
        if (CurrentUser != null)
            Model = new PreferencesViewModel()
            {
                ContactLanguageId = CurrentUser.ContactLanguageId,
                Subscription = CurrentUser.Newsletter
            };
    }

    private void DataSaved()
    {
        // Passing true forces a full page load of NavigationUrlAfterSaving instead of client-side
        // navigation.
        Navigation.NavigateTo(NavigationUrlAfterSaving, true);
    }

    private void InitializeData()
    {
        // The flag ensures later renders do not overwrite the user's unsaved edits with
        // CurrentUser values.
        if (CurrentUser != null && !IsContextInitialized)
        {
            IsContextInitialized = true;
            Model = new PreferencesViewModel()
            {
                ContactLanguageId = CurrentUser.ContactLanguageId,
                Subscription = CurrentUser.Newsletter
            };
        }
    }

    private bool IsModified()
    {
        // Before initialization the model is still a default instance, which would otherwise count
        // as a change.
        if (!IsContextInitialized) return false;
        // For example, user language 3 with model language 5 gives true, as does any change to the
        // subscription.
        return Model.ContactLanguageId != CurrentUser?.ContactLanguageId || Model.Subscription != CurrentUser?.Newsletter;
    }

    private void ApplyErrors(IEnumerable<string> errors)
    {
        _errors.AddRange(errors);
        StateHasChanged();
    }

    public void Dispose()
    {
        _authProvider.OnUserUpdated -= AuthProviderOnUserUpdated;
        GC.SuppressFinalize(this);
    }
}
