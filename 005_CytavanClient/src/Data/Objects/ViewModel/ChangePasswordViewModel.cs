/*
 * Holds the old, new and confirmation passwords for a change form, each starting as an empty
 * string rather than null.
 */
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class ChangePasswordViewModel
    {
        public string OldPassword { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmPassword { get; set; } = string.Empty;
    }
}
