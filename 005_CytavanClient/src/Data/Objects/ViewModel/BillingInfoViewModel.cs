/*
 * Holds billing form values: a country and a state object plus name and address text. Nothing has
 * an initializer, so every property starts null.
 */
using Cytavan.Models.Country;



namespace Cytavan.Client.Data.Objects.ViewModel;

public class BillingInfoViewModel
{
    public CountryDto Country { get; set; }
    public CountryStateDto CountryState { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Zipcode { get; set; }
    public string City { get; set; }
    public string Street { get; set; }
}
