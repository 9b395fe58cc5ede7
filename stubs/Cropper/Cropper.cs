// Stand-in for Cropper.Blazor: a square-or-ratio crop box over the image, cropped through a canvas in the browser.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Cropper.Blazor.Models;

namespace Cropper.Blazor.Models
{
    public enum ViewMode { View_Mode_0, View_Mode_1, View_Mode_2, View_Mode_3 }
    public enum ImageSmoothingQuality { Low, Medium, High }

    public class Options
    {
        public decimal? AspectRatio { get; set; }
        public ViewMode? ViewMode { get; set; }
    }

    public class GetCroppedCanvasOptions
    {
        public decimal? MaxWidth { get; set; }
        public decimal? MaxHeight { get; set; }
        public bool? ImageSmoothingEnabled { get; set; }
        public string? ImageSmoothingQuality { get; set; }
    }
}

namespace Cropper.Blazor.Extensions
{
    public static class EnumExtensions
    {
        public static string ToEnumString(this ImageSmoothingQuality value) => value.ToString().ToLowerInvariant();
    }
}

namespace Cropper.Blazor.Components
{
    public class CropperComponent : ComponentBase
    {
        private readonly string _id = "cropper-" + Guid.NewGuid().ToString("N");
        private IJSObjectReference? _module;

        [Inject] private IJSRuntime JsRuntime { get; set; } = null!;
        [Parameter] public Options? Options { get; set; }
        [Parameter] public string? Src { get; set; }

        /// <summary>Reads the file (at most maxAllowedSize bytes) into a data URL for Src.</summary>
        public async Task<string> GetImageUsingStreamingAsync(IBrowserFile file, long maxAllowedSize)
        {
            using var ms = new MemoryStream();
            await file.OpenReadStream(maxAllowedSize).CopyToAsync(ms);
            return $"data:{file.ContentType};base64,{Convert.ToBase64String(ms.ToArray())}";
        }

        /// <summary>The centred crop box of the aspect ratio (largest that fits), scaled down to the max size; cropped from the
        /// image it loaded (Src), which it keeps when the page no longer shows it.</summary>
        public async Task<string> GetCroppedCanvasDataURLAsync(GetCroppedCanvasOptions options, string type = "image/png", float number = 1)
        {
            _module ??= await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Cropper.Blazor/cropper.js");
            return await _module.InvokeAsync<string>("crop", Src, (double?)Options?.AspectRatio, (double?)options.MaxWidth,
                (double?)options.MaxHeight, options.ImageSmoothingEnabled ?? true, options.ImageSmoothingQuality ?? "low", type);
        }

        public void Clear() => Src = null;
        public void Reset() => Src = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "id", _id);
            builder.AddAttribute(2, "src", Src);
            builder.AddAttribute(3, "style", "max-width:100%;max-height:300px;display:block");
            builder.CloseElement();
        }
    }
}
