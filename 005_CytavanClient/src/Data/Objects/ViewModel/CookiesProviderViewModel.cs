/*
 * Describes one cookie provider row: its name, cookie, duration and purposes, all as text.
 */
namespace Cytavan.Client.Data.Objects.ViewModel;

public class CookiesProviderViewModel
{
    public string Name { get; set; }
    public string Cookie { get; set; }
    public string Duration { get; set; }
    public string Purposes { get; set; }
}
