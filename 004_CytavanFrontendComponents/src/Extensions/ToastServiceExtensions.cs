/*
 * Shows a toast whose content is a bold title with an optional body line, mapping the local
 * variant enum onto the toast library's levels by a plain cast.
 */
using Microsoft.AspNetCore.Components;

namespace Cytavan.FrontendComponents.Extensions;

public enum ToastVariant
{
    /// <summary>
    /// Each member holds the matching ToastLevel value, so the cast in ShowToast maps them one to
    /// one.
    /// </summary>
    Info = ToastLevel.Info,
    Success = ToastLevel.Success,
    Warning = ToastLevel.Warning,
    Error = ToastLevel.Error
}

public static class ToastServiceExtensions
{
    /// <summary>
    /// Shows a toast with a bold title and an optional body line below it.
    /// </summary>
    public static void ShowToast(this IToastService toastService, ToastVariant variant, string title, string? body = null)
    {
        toastService.ShowToast((ToastLevel)variant, builder =>
        {
            builder.OpenElement(0, "b");
            builder.AddContent(1, title);
            builder.CloseElement();
            if (body != null)
            {
                builder.AddMarkupContent(2, "<br />");
                builder.AddContent(3, body);
            }
        });
    }
}
