/*
 * A Blazor tab component that edits the signed-in user's billing name and address, with its UI
 * built in code through BuildRenderTree. On each parameter set it loads the country list for the
 * culture kept in local storage, and the first time a CurrentUser is present it copies that user's
 * fields into Model through DiscardChanges. Input and dropdown callbacks write edits into Model
 * and clear the error list. SaveChangesAsync validates Model, sends an edit model to the account
 * service, passes the returned user to the authentication state provider and opens an overlay
 * whose close triggers a full reload. The provider's user-updated event is subscribed after the
 * first render and removed in Dispose; it replaces CurrentUser and re-renders.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Dropdown;
using Cytavan.Models.Constants;
using Cytavan.Models.Country;
using Cytavan.Models.User;

namespace Cytavan.Client.Data.Components.MyAccount;

public class BillingInfoTab : MyAccountEditTabComponent, IDisposable
{
  #region Variables

  /// <summary>
  /// Holds messages from failed validation or a failed service call, shown by BuildErrorSummary; it
  /// is cleared at the start of each save and on every field or dropdown change.
  /// </summary>
  private readonly List<string>       _errors             = [];
  /// <summary>
  /// Reassigned by the reference capture in BuildRenderTree, so the OpenAsync call in
  /// SaveChangesAsync acts on the rendered overlay.
  /// </summary>
  private          InfoOverlay        _dataSavedOverlay   = new();

  /// <summary>
  /// Refetched on every parameter set for the current culture; while null, BuildCountryDropdown
  /// renders nothing.
  /// </summary>
  private IEnumerable<CountryDto>      _countries { get; set; }
  /// <summary>
  /// States of the selected country; when null or empty, the state label and dropdown are left out
  /// of the layout.
  /// </summary>
  private IEnumerable<CountryStateDto> _countryStates;
      

  /// <summary>
  /// Resolved from ScopedServices in OnInitializedAsync rather than injected, so these are null
  /// until initialization has run.
  /// </summary>
  private           IAccountBasicInfoClientService    _infoClientService { get; set; }
  private           IAccountClientService             _accountService    { get; set; }

  [Inject] 
  public            IValidator<BillingInfoViewModel> Validator          { get; init; }
  [Inject] 
  private           IStringLocalizer<BillingInfoTab>               _localizer          { get; init; }
  [Inject]
  private           Blazored.LocalStorage.ILocalStorageService      _localStorage       { get; init; }
  [Inject] 
  private           CytavanClientAuthenticationStateProvider         _authProvider { get; init; }

  [CascadingParameter(Name = "CurrentUser")] 
  public UserDto CurrentUser { get; set; }

  /// <summary>
  /// Editable copy of the user's billing fields; IsModified compares it with CurrentUser field by
  /// field to decide whether there is anything to save.
  /// </summary>
  public BillingInfoViewModel Model { get; set; } = new();
  
  /// <summary>
  /// Written by the form's IsValidChanged callback and passed back to the form as IsValid on the
  /// next render.
  /// </summary>
  private           bool                            _isModelValid;
  #endregion

  #region Overrides

  public override bool IsContextModified => IsModified();

  protected override async Task OnInitializedAsync()
  {
    await base.OnInitializedAsync();
    _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
    _accountService    = ScopedServices.GetRequiredService<IAccountClientService>();
  }

  protected override async Task OnParametersSetAsync()
  {
    await base.OnParametersSetAsync();

    // When local storage has no culture entry, the default culture name is used; countries are
    // fetched after this on every parameter set, so their names follow the current culture.
    var cultureName = await _localStorage.GetItemAsStringAsync(GlobalConfigs.CultureStorageKey) 
                      ?? GlobalConfigs.DefaultCultureName;
    _countries = await _infoClientService.GetCountriesAsync(cultureName);

    // The IsContextInitialized flag makes Model fill from CurrentUser only once, so later
    // parameter sets do not overwrite the user's edits. This must run after the fetch, because
    // DiscardChanges looks countries up in _countries.
    if (CurrentUser is not null && IsContextInitialized == false)
    {
      IsContextInitialized = true;
      
      // Initialize the model with the information for the current user. 
      DiscardChanges();
    }
  }

  protected override async Task OnAfterRenderAsync(bool firstRender)
  {
    await base.OnAfterRenderAsync(firstRender);
    // Subscribing only on the first render keeps the handler from being added again on later
    // renders; Dispose removes it.
    if (firstRender)
      _authProvider.OnUserUpdated += AuthProviderOnUserUpdated;
  }

  #endregion

  #region Methods

  public override async Task<bool> SaveChangesAsync()
  {
    // When nothing differs from CurrentUser, this returns false without validating or calling the
    // service.
    if (IsContextModified == false)
      return false;

    // Clearing here makes each attempt show only its own messages instead of adding to earlier
    // ones.
    _errors.Clear();

    // Validate model
    var modelValidation = await Validator.ValidateAsync(Model);
    if (modelValidation.IsValid == false)
    {
      ApplyErrors(modelValidation.Errors.Select(x => x.ErrorMessage));
      return false;
    }
    
    // The state id is optional and sent as null when no state is chosen, while the country id is
    // read from Model.Country directly.
    var updateModel = new AccountBillingInfoEditModel(Model.FirstName, Model.LastName, Model.Country.Id, Model.CountryState?.Id, Model.Street, Model.City, Model.Zipcode);
    var result = await _accountService.EditBillingInfoAsync(updateModel);
    if (result.IsComplete == false)
    {
      ApplyErrors(result.Errors.Select(x => x.Message));
      return false;
    }
    
    // The provider receives the saved user returned by the service before the confirmation overlay
    // opens.
    await _authProvider.UpdateCurrentUser(result.Value);
    await _dataSavedOverlay.OpenAsync();
    return true;
  }

  /// <summary>
  /// After CurrentUser is replaced, IsModified compares Model with the new values. For example,
  /// once a save returns the values just submitted, the tab no longer reports changes.
  /// </summary>
  private void AuthProviderOnUserUpdated(object source, UserDto user)
  {
    // Set the user to update current content
    CurrentUser = user;
    StateHasChanged();
  }

  /// <summary>
  /// A chosen state belongs to the previous country, so it is dropped and the state list is
  /// swapped. Picking a country with no states leaves CountryState null and hides the state
  /// dropdown.
  /// </summary>
  private void OnCountryChanged(CountryDto country)
  {
    Model.Country    = country;
    Model.CountryState = null;
    _countryStates      = country.States;
    _errors.Clear();
  }

  /// <summary>
  /// Rebuilds Model from CurrentUser, looking up country and state by id so the dropdowns hold the
  /// same objects they list. If the user's country id is not in _countries, both Country and the
  /// state list become null. This method fills the form at first load and is also the Cancel
  /// button's handler; it needs _countries and CurrentUser to be set.
  /// </summary>
  public override void DiscardChanges()
  {
    _countryStates =
      _countries.FirstOrDefault(c => c.Id == CurrentUser.CountryId)?.States;
    Model =
      new BillingInfoViewModel
      {
        Country = _countries.FirstOrDefault(c => c.Id == CurrentUser.CountryId),
        CountryState = _countryStates?.FirstOrDefault(s => s.Id == CurrentUser.CountryStateId),
        FirstName = CurrentUser.Firstname,
        LastName = CurrentUser.Lastname,
        Zipcode = CurrentUser.Zipcode,
        City = CurrentUser.City,
        Street = CurrentUser.Street
      };
  }

  /// <summary>
  /// Runs when the overlay closes; passing true forces a full page load of
  /// NavigationUrlAfterSaving.
  /// </summary>
  private void DataSaved()
  {
    Navigation.NavigateTo(NavigationUrlAfterSaving, true);
  }

  private bool IsModified()
  {
    // Before initialization Model is still empty and would differ from the user, so this reports
    // no changes instead.
    if (IsContextInitialized == false)
      return false;

    // Country and state are compared by id. A null on both sides counts as equal, so a user
    // without a state and a Model without a state match.
    return Model.FirstName != CurrentUser?.Firstname ||
           Model.LastName != CurrentUser?.Lastname ||
           Model.Zipcode != CurrentUser?.Zipcode ||
           Model.City != CurrentUser?.City ||
           Model.Street != CurrentUser?.Street ||
           Model.Country?.Id != CurrentUser?.CountryId ||
           Model.CountryState?.Id != CurrentUser?.CountryStateId;
  }

  private void ApplyErrors(IEnumerable<string> errors)
  {
    _errors.AddRange(errors);
    // Re-renders right away so the error summary appears while the save method is still running.
    StateHasChanged();
  }

  public void Dispose()
  {
    _authProvider.OnUserUpdated -= AuthProviderOnUserUpdated;
    GC.SuppressFinalize(this);
  }

  #endregion

  #region Layout

  /// <summary>
  /// Each builder uses fixed sequence numbers per call site, which Blazor's diffing relies on; the
  /// overlay is rendered after the form's container div, not inside it.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "class", "billing-info-container");

    builder.OpenComponent<MudForm>(2);
    builder.AddComponentParameter(3, "Model", Model);
    builder.AddComponentParameter(4, "ValidationDelay", 0);
    builder.AddComponentParameter(5, "Validation", Validator.ValidateValue());
    builder.AddComponentParameter(6, "IsValid", _isModelValid);
    builder.AddComponentParameter(7, "IsValidChanged", EventCallback.Factory.Create<bool>(this, isValid =>
    {
      _isModelValid = isValid;
    }));
    builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildFormContent);
    builder.CloseComponent();

    builder.CloseElement();

    builder.OpenComponent<InfoOverlay>(9);
    builder.AddComponentParameter(10, "Message", (string)_localizer["personal_data_save_text"]);
    builder.AddComponentParameter(11, "OnOverlayClose", EventCallback.Factory.Create(this, DataSaved));
    // Keeps _dataSavedOverlay pointing at the rendered overlay instance after each render.
    builder.AddComponentReferenceCapture(12, overlay => _dataSavedOverlay = (InfoOverlay)overlay);
    builder.CloseComponent();
  }

  private void BuildFormContent(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudCardContent>(0);
    builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildCardContent);
    builder.CloseComponent();

    builder.OpenComponent<MudCardActions>(2);
    builder.AddComponentParameter(3, "Class", "card-action-buttons");
    builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildActionButtons);
    builder.CloseComponent();
  }

  private void BuildCardContent(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudStack>(0);
    builder.AddComponentParameter(1, "Class", "billing-info-container__fields-container");
    builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
    {
      stack.OpenComponent<MudGrid>(0);
      stack.AddComponentParameter(1, "Spacing", 0);
      stack.AddAttribute(2, "ChildContent", (RenderFragment)BuildGridItems);
      stack.CloseComponent();
    }));
    builder.CloseComponent();

    builder.OpenComponent<CytavanPlainText>(3);
    builder.AddComponentParameter(4, "Class", "billing-info-container__error-summary");
    builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildErrorSummary);
    builder.CloseComponent();
  }

  private void BuildGridItems(RenderTreeBuilder builder)
  {
    // Each call opens its own region, so the inner sequence numbers in BuildInputItem can repeat
    // for every field. Column widths follow MudGrid's twelve-column rows: first name and last name
    // take 6 each, then zip code 3, city 3 and street 6, then country and state take 6 each.
    BuildInputItem(builder, 0, 6, "mud-width-full pr-2 top-input-container",
                   Model.FirstName, () => Model.FirstName,
                   "myAccount_firstname_lbl", "myaccount_billingInfo_firstname_text",
                   val => Model.FirstName = val, AccountConstants.BillingInfoMaxLength);

    BuildInputItem(builder, 1, 6, "mud-width-full pl-2 top-input-container",
                   Model.LastName, () => Model.LastName,
                   "myAccount_lastname_lbl", "myaccount_billingInfo_lastname_text",
                   val => Model.LastName = val, AccountConstants.BillingInfoMaxLength);

    BuildInputItem(builder, 2, 3, "mud-width-full pr-2",
                   Model.Zipcode, () => Model.Zipcode,
                   "myAccount_zipcode_lbl", "myaccount_billingInfo_zip_text",
                   val => Model.Zipcode = val, AccountConstants.ZipcodeMaxLength);

    BuildInputItem(builder, 3, 3, "mud-width-full pl-2 pr-2",
                   Model.City, () => Model.City,
                   "myAccount_city_lbl", "myaccount_billingInfo_city_text",
                   val => Model.City = val, AccountConstants.BillingInfoMaxLength);

    BuildInputItem(builder, 4, 6, "mud-width-full pl-2",
                   Model.Street, () => Model.Street,
                   "myAccount_street_lbl", "myaccount_billingInfo_street_text",
                   val => Model.Street = val, AccountConstants.BillingInfoMaxLength);

    builder.OpenComponent<MudItem>(5);
    builder.AddComponentParameter(6, "xs", 6);
    builder.AddComponentParameter(7, "Class", "mud-width-full cytavan-client-dropdown pr-2");
    builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildCountryDropdown);
    builder.CloseComponent();

    builder.OpenComponent<MudItem>(9);
    builder.AddComponentParameter(10, "xs", 6);
    builder.AddComponentParameter(11, "Class", "mud-width-full cytavan-client-dropdown pl-2");
    builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildCountryStateDropdown);
    builder.CloseComponent();
  }

  /// <summary>
  /// value is what gets displayed, valueExpression ties the input to its Model property for
  /// validation messages, and setValue writes the edited text back to Model.
  /// </summary>
  private void BuildInputItem(RenderTreeBuilder builder, int sequence, int columns, string cssClass,
                              string value, Expression<Func<string>> valueExpression,
                              string labelKey, string placeholderKey,
                              Action<string> setValue, int maxLength)
  {
    // The region gives this field's content its own sequence scope inside the grid builder.
    builder.OpenRegion(sequence);

    builder.OpenComponent<MudItem>(0);
    builder.AddComponentParameter(1, "xs", columns);
    builder.AddComponentParameter(2, "Class", cssClass);
    builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
    {
      item.OpenComponent<CytavanInput<string>>(0);
      item.AddComponentParameter(1, "Value", value);
      item.AddComponentParameter(2, "InputLabel", (string)_localizer[labelKey]);
      item.AddComponentParameter(3, "For", valueExpression);
      item.AddComponentParameter(4, "Placeholder", (string)_localizer[placeholderKey]);
      // Immediate makes MudBlazor push the value on each input rather than on blur, so IsModified
      // and the error clearing follow every keystroke.
      item.AddComponentParameter(5, "Immediate", true);
      item.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, val =>
      {
        // Writes the value into Model and clears the error summary, so old messages disappear as
        // soon as the user edits any field.
        setValue(val);
        _errors.Clear();
      }));
      item.AddComponentParameter(7, "MaxLength", maxLength);
      item.CloseComponent();
    }));
    builder.CloseComponent();

    builder.CloseRegion();
  }

  private void BuildCountryDropdown(RenderTreeBuilder builder)
  {
    // No label or dropdown is rendered until the country list has loaded.
    if (_countries is null)
      return;

    builder.OpenComponent<CytavanPlainText>(0);
    builder.AddComponentParameter(1, "Class", "d-block billing-info-container__dropdown-label");
    builder.AddAttribute(2, "ChildContent", (RenderFragment)(label =>
      label.AddContent(0, (string)_localizer["general_country_lbl"])));
    builder.CloseComponent();

    builder.OpenComponent<CytavanDropdown<CountryDto>>(3);
    // The lambda handles a null country, so an empty selection renders without throwing.
    builder.AddComponentParameter(4, "ToStringFunc", new Func<CountryDto, string>(c => c?.Name));
    builder.AddComponentParameter(5, "Value", Model.Country);
    builder.AddComponentParameter(6, "Placeholder", (string)_localizer["myaccount_billingInfo_country_text"]);
    // Routing selection through OnCountryChanged resets the state and reloads the state list
    // instead of only setting Model.Country.
    builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<CountryDto>(this, OnCountryChanged));
    builder.AddComponentParameter(8, "IsClient", true);
    builder.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
    {
      foreach (var country in _countries)
      {
        items.OpenComponent<CytavanDropdownItem<CountryDto>>(0);
        items.AddComponentParameter(1, "Class", "dropdown-item-divider-blue");
        items.AddComponentParameter(2, "Value", country);
        items.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, country.Name)));
        items.CloseComponent();
      }
    }));
    builder.CloseComponent();
  }

  private void BuildCountryStateDropdown(RenderTreeBuilder builder)
  {
    // Countries without states render neither the label nor the dropdown.
    if (_countryStates is null || _countryStates.Any() == false)
      return;

    builder.OpenComponent<CytavanPlainText>(0);
    builder.AddComponentParameter(1, "Class", "d-block billing-info-container__dropdown-label");
    builder.AddAttribute(2, "ChildContent", (RenderFragment)(label =>
      label.AddContent(0, (string)_localizer["myAccount_state_lbl"])));
    builder.CloseComponent();

    builder.OpenComponent<CytavanDropdown<CountryStateDto>>(3);
    builder.AddComponentParameter(4, "ToStringFunc", new Func<CountryStateDto, string>(s => s?.Name));
    builder.AddComponentParameter(5, "Value", Model.CountryState);
    builder.AddComponentParameter(6, "Placeholder", (string)_localizer["myaccount_billingInfo_state_text"]);
    builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<CountryStateDto>(this, val =>
    {
      // Sets only the state; the country and state list stay as they are.
      Model.CountryState = val;
      _errors.Clear();
    }));
    builder.AddComponentParameter(8, "IsClient", true);
    builder.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
    {
      foreach (var state in _countryStates)
      {
        items.OpenComponent<CytavanDropdownItem<CountryStateDto>>(0);
        items.AddComponentParameter(1, "Class", "dropdown-item-divider-blue");
        items.AddComponentParameter(2, "Value", state);
        items.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, state.Name)));
        items.CloseComponent();
      }
    }));
    builder.CloseComponent();
  }

  /// <summary>
  /// Writes each message on its own bold block line; an empty list renders nothing.
  /// </summary>
  private void BuildErrorSummary(RenderTreeBuilder builder)
  {
    foreach (var error in _errors)
    {
      builder.OpenComponent<CytavanPlainText>(0);
      builder.AddComponentParameter(1, "Class", "d-block");
      builder.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
      {
        text.OpenElement(0, "b");
        text.AddContent(1, error);
        text.CloseElement();
      }));
      builder.CloseComponent();
    }
  }

  private void BuildActionButtons(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "class", "d-flex flex-row justify-end");

    builder.OpenComponent<CytavanButton>(2);
    builder.AddComponentParameter(3, "Text", (string)_localizer["general_cancel_btn"]);
    builder.AddComponentParameter(4, "TextColor", "var(--tertiary-btn-color)");
    builder.AddComponentParameter(5, "Variant", Variant.Outlined);
    // Cancel resets Model from CurrentUser through DiscardChanges, which drops all unsaved edits.
    builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(DiscardChanges)));
    builder.CloseComponent();

    builder.OpenComponent<CytavanButton>(7);
    builder.AddComponentParameter(8, "Text", (string)_localizer["general_save_btn"]);
    builder.AddComponentParameter(9, "TextColor", "var(--primary-btn-color)");
    builder.AddComponentParameter(10, "Color", MudBlazor.Color.Primary);
    builder.AddComponentParameter(11, "Variant", Variant.Filled);
    builder.AddComponentParameter(12, "Class", "ml-4");
    // Save runs the full validate-and-submit path in SaveChangesAsync; the button ignores its
    // boolean result.
    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveChangesAsync)));
    builder.CloseComponent();

    builder.CloseElement();
  }

  #endregion
}
