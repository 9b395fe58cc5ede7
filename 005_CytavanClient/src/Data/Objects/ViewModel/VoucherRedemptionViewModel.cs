/*
 * Binds a voucher code that is required and at most 23 characters long, with one shared error
 * message for both rules.
 */
using System.ComponentModel.DataAnnotations;

namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class VoucherRedemptionViewModel
    {
        [Required(ErrorMessage = "The provided code is not valid. Please verify and try again.")]
        [StringLength(23, ErrorMessage = "The provided code is not valid. Please verify and try again.")]
        public string? Code { get; set; }
    }
}
