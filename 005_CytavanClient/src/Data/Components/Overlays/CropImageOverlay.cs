/*
 * Lets the user crop an uploaded image to a square inside an overlay and hands the result back as
 * a data URL. A caller passes a browser file to SetImageAsync, which streams it into the cropper
 * as its source and records its MIME type. The OK button runs ReturnCroppedImage, which closes the
 * overlay, exports the crop, raises OnImageCropped, and then resets the cropper and stored state.
 * _componentSrc is static, so every instance of this overlay shares one image source.
 */
using Cropper.Blazor.Components;
using Cropper.Blazor.Extensions;
using Cropper.Blazor.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Base;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Constants;

namespace Cytavan.Client.Data.Components.Overlays;

public class CropImageOverlay : OverlayComponent
{
    private static string _componentSrc = string.Empty;
    /// <summary>
    /// Replaced by the rendered cropper through the reference capture in BuildRenderTree.
    /// </summary>
    private CropperComponent _cropperComponent = new();
    /// <summary>
    /// Overwritten by the uploaded file's content type and set back to PNG after each crop.
    /// </summary>
    private string _format = "image/png";

    [Inject] private IStringLocalizer<CropImageOverlay> _localizer { get; init; } = null!;
    private Options _options = null!;

    // ReSharper disable once RedundantDefaultMemberInitializer
    [Parameter] public EventCallback<string> OnImageCropped { get; set; } = default!;

    /// <summary>
    /// An aspect ratio of one keeps the crop box square.
    /// </summary>
    protected override void OnInitialized()
    {
        // initialize options
        _options = new Options
        {
            AspectRatio = decimal.One,
            ViewMode = ViewMode.View_Mode_2
        };
    }

    public async Task SetImageAsync(IBrowserFile image)
    {
        // read image and convert to url and then tell component to use that source
        var maxLoadSizeBytes = AccountConstants.MaxAvatarFileSizeKiB * 1024 + 512;
        _componentSrc = await _cropperComponent.GetImageUsingStreamingAsync(image, maxLoadSizeBytes);
        _format = image.ContentType;
        // Re-renders so that the new Src is passed to the cropper.
        StateHasChanged();
    }


    public async Task ReturnCroppedImage()
    {
        const int magicValue = 250;

        await CloseAsync();

        // Caps the output at 250 px per side, so a 1000×1000 selection comes out as 250×250.
        var opts = new GetCroppedCanvasOptions
        {
            MaxHeight = magicValue,
            MaxWidth = magicValue,
            ImageSmoothingQuality = ImageSmoothingQuality.High.ToEnumString(),
            ImageSmoothingEnabled = true
        };


        // Encodes the crop in the uploaded file's format.
        var src = await _cropperComponent.GetCroppedCanvasDataURLAsync(opts, _format);

        // call the callback with the new image then proceed to clean up the overlay

        await OnImageCropped.InvokeAsync(src);

        // Runs after the callback so the next image starts with a fresh crop box.
        _cropperComponent.Clear();
        _cropperComponent.Reset();

        _format = "image/png";
        _componentSrc = string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "data-saved-overlay");
        builder.AddComponentParameter(3, "OnOverlayClose", EventCallback.Factory.Create(this, OnOverlayClose));
        // The body is rebuilt on each render and reads the current options and source.
        builder.AddComponentParameter(4, "Body", (RenderFragment)(body =>
        {
            body.OpenElement(5, "div");
            body.AddAttribute(6, "class", "d-flex flex-column align-center px-4 pb-4");

            body.OpenElement(7, "div");
            body.AddAttribute(8, "class", "mt-14");
            body.AddAttribute(9, "style", "max-height: 300px; max-width: 300px;");
            body.OpenComponent<CropperComponent>(10);
            body.AddComponentParameter(11, "Options", _options);
            body.AddComponentParameter(12, "Src", _componentSrc);
            body.AddComponentReferenceCapture(13, value => _cropperComponent = (CropperComponent)value);
            body.CloseComponent();
            body.CloseElement();

            body.OpenComponent<CytavanButton>(15);
            body.AddComponentParameter(16, "Text", _localizer["general_ok_button_text"].Value);
            body.AddComponentParameter(17, "TextColor", "var(--primary-btn-color)");
            body.AddComponentParameter(18, "Variant", Variant.Filled);
            body.AddComponentParameter(19, "Color", Color.Primary);
            body.AddComponentParameter(20, "Class", "mt-7");
            body.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReturnCroppedImage));
            body.CloseComponent();

            body.CloseElement();
        }));
        // Stores the rendered overlay in _overlay.
        builder.AddComponentReferenceCapture(22, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }
}
