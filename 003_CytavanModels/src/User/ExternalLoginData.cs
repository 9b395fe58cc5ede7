/*
 * Holds a login scheme, an external account id and an optional email.
 */
namespace Cytavan.Models.User;

public class ExternalLoginData
{
    public string Scheme { get; set; } = null!;

    public string ExternalId { get; set; } = null!;

    public string? Email { get; set; } = null!;
}
