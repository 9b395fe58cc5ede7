/*
 * Describes one cookie category with enabled and required flags and its providers. The provider
 * list has no initializer, so it starts null.
 */
using System.Collections.Generic;

namespace Cytavan.Client.Data.Objects.ViewModel;

public class CookiesSettingViewModel
{
    public string Name { get; set; }
    public string Key { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsRequired { get; set; }
    public List<CookiesProviderViewModel> Providers { get; set; }
}
