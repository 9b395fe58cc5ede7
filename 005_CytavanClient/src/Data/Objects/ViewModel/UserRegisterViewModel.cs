/*
 * Holds registration form input: username, email, a password with its confirmation, an optional
 * country and two agreement flags. Strings start empty and the flags start false, and none of the
 * properties has validation attributes.
 */
using Cytavan.Models.Country;
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class UserRegisterViewModel
    {
        public string Username { get; set; } = "";
        public string Email { get; set; } = "";
        public string Password { get; set; } = "";
        public string ConfirmPassword { get; set; } = "";
        public CountryDto? Country { get; set; }
        public bool IsAgreeWithPolicy { get; set; } = false;
        public bool IsAgreeAboutNews { get; set; } = false;
    }
}
