/*
 * Computes inline styles for a user avatar image and its frame image, scaling both from one size
 * parameter. OnParametersSetAsync fills in a default avatar and size, picks a still frame image
 * when animation is off, and rebuilds both style strings on every parameter update. The remove
 * action only forwards to OnRemoveAvatar when that callback has a handler.
 */
using Microsoft.AspNetCore.Components;
using Cytavan.FrontendComponents.Extensions;

namespace Cytavan.FrontendComponents;

public partial class UserAvatar : ComponentBase
{
    private const double DefaultSize = 50;
    private const double DefaultMarginTop = -81.0;
    private const double DefaultMarginLeft = -33.5;
    private const double FrameSizeMultiplier = 2.24;

    private const string BaseAvatarRemoteUri = "https://cdn.avatars.example/avatars/default.webp?v=2";

    private string? _avatarImageStyle;
    private string? _avatarFrameStyle;
    private bool _isDefaultAvatar;

    [Parameter]
    public string? AvatarUri { get; set; } 

    [Parameter] 
    public string? AvatarFrameUri { get; set; }

    [Parameter]
    public double SizeInPixels { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public bool IsAvatarAnimated { get; set; }

    [Parameter]
    public bool IsModifiable { get; set; }

    [Parameter]
    public EventCallback OnRemoveAvatar { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // A null or empty URI is replaced by the default avatar, and _isDefaultAvatar is then set
        // by a comparison that ignores case.
        if (string.IsNullOrEmpty(AvatarUri))
        {
            AvatarUri = BaseAvatarRemoteUri;
        }

        _isDefaultAvatar = string.Equals(AvatarUri, BaseAvatarRemoteUri, StringComparison.OrdinalIgnoreCase);

        // A non-animated avatar uses the .webp file named like the .json one, so "frame.json"
        // becomes "frame.webp".
        if (AvatarFrameUri != null && AvatarFrameUri.Contains(".json") && !IsAvatarAnimated)
        {
            AvatarFrameUri = AvatarFrameUri.Replace(".json", ".webp");
        }

        SizeInPixels = SizeInPixels == 0D ? DefaultSize : SizeInPixels;

        // Margins scale linearly with size. SizeInPixels 100 gives a factor of 2, so margin-top is
        // -162px and margin-left -67px, with an image 90px wide and 100px high and a frame 224px
        // square.
        var marginTop = (SizeInPixels / DefaultSize) * DefaultMarginTop;
        var marginLeft = (SizeInPixels / DefaultSize) * DefaultMarginLeft;

        var imageSizeInPixels = SizeInPixels * 0.9;

        _avatarImageStyle =
            $"width: {imageSizeInPixels.ToInvariantString()}px; " +
            $"height: {SizeInPixels.ToInvariantString()}px; ";

        _avatarFrameStyle =
            $"width: {(SizeInPixels * FrameSizeMultiplier).ToInvariantString()}px; " +
            $"height:  {(SizeInPixels * FrameSizeMultiplier).ToInvariantString()}px; " +
            $"margin-top: {marginTop.ToInvariantString()}px;  " +
            $"margin-left: {marginLeft.ToInvariantString()}px;";
    }

    private async Task RemoveAvatarClicked()
    {
        if (OnRemoveAvatar.HasDelegate)
        {
            await OnRemoveAvatar.InvokeAsync();
        }
    }
}
