/*
 * Groups the personal and billing view models and creates both, so neither starts null.
 */
namespace Cytavan.Client.Data.Objects.ViewModel;

public class ProfileSettingsWrapper
{
    public UserPersonalInfoViewModel Personal { get; set; } = new();
    public BillingInfoViewModel Billing { get; set; } = new();
}
