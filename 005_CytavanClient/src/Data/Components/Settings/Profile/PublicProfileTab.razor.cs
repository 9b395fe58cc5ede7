/*
 * Renders the public profile settings tab and holds one pending edit, the avatar, until it is
 * saved or discarded. An uploaded file passes a size check and goes through the crop overlay. It
 * comes back as a data URL: the base64 payload is stored in Model.AvatarFileData and the full URL
 * drives the preview, while removing the avatar stores an empty string instead. SaveChangesAsync
 * sends that payload and pushes the returned user into the authentication provider, or turns
 * server errors into localized messages in the parent's Errors list. Username changes go through
 * their own overlay and end in a full page reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Components.Base;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.User;
using EnumExtension = Cytavan.Models.EnumExtension;

namespace Cytavan.Client.Data.Components.Settings.Profile;

public class PublicProfileTab : SettingsEditTabComponent, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element this component emits, so the style rules
    /// scoped by this value match them.
    /// </summary>
    private const string CssScope = "b-n3qi0hno1j";

    private string? _newAvatar;

    /// <summary>
    /// Lower-cased names of every ImageFormat value, used to build the upload's Accept filter; for
    /// example, values Png and Jpeg would give ".png,.jpeg".
    /// </summary>
    private readonly List<string> _allowedFormats = EnumExtension.Enumerate<ImageFormat>()
        .Select(i => i.ToString().ToLower()).ToList();

    /// <summary>
    /// Set by the reference captures in BuildRenderTree, so they stay null until the first render;
    /// the handlers that dereference them with ! are only reachable from rendered UI.
    /// </summary>
    private ChangeUsernameOverlay? _changeUsernameOverlay;
    private CropImageOverlay? _cropImageOverlay;
    private InfoOverlay? _imageTooBigOverlay;
    private InfoOverlay? _dataSavedOverlay;

    /// <summary>
    /// Not injected: both are resolved from ScopedServices in OnInitializedAsync and are unusable
    /// before that.
    /// </summary>
    private IAccountBasicInfoClientService _infoClientService { get; set; } = default!;
    private IAccountClientService _accountService { get; set; } = default!;

    [Inject] private IStringLocalizer<PublicProfileTab> _localizer { get; init; } = default!;
    [Inject] public NavigationManager Navigation { get; init; } = default!;
    [Inject] public IStorageAccessorClient Storage { get; init; } = default!;
    [Inject] private CytavanClientAuthenticationStateProvider _authProvider { get; init; } = default!;
    [Inject] private Microsoft.JSInterop.IJSRuntime _jsRuntime { get; init; } = default!;


    [CascadingParameter(Name = "CurrentUser")]
    public UserDto? CurrentUser { get; set; }

    /// <summary>
    /// Stays null until OnParametersSet first sees a user and calls DiscardChanges, which is why
    /// IsUserModified checks IsContextInitialized first.
    /// </summary>
    public PublicProfileViewModel Model { get; set; } = null!;

    [Parameter] public EventCallback OnModifiedStateChanged { get; set; }
    /// <summary>
    /// The list is owned by the parent; this tab only appends to it and never clears it.
    /// </summary>
    [Parameter] public List<string> Errors { get; set; } = null!;

    public override bool IsContextModified => IsUserModified();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Captured once at start-up, so DataSaved reloads the page the tab was opened on.
        NavigationUrlAfterSaving = Navigation.Uri;

        _infoClientService = ScopedServices.GetRequiredService<IAccountBasicInfoClientService>();
        _accountService = ScopedServices.GetRequiredService<IAccountClientService>();
    }

    protected override void OnParametersSet()
    {
        // Initializes the model only the first time a user arrives, so later parameter updates
        // from the parent do not wipe an unsaved avatar edit.
        if (CurrentUser != null && IsContextInitialized == false)
        {
            IsContextInitialized = true;
            DiscardChanges();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Subscribed once on the first render and removed in Dispose; subscribing on every render
        // would add duplicate handlers.
        if (firstRender)
            _authProvider.OnUserUpdated += AuthProviderOnUserUpdated;
    }

    private void AuthProviderOnUserUpdated(object source, UserDto user)
    {
        // Replaces the cascaded user locally, so the header and avatar reflect the update before
        // the parent re-renders.
        CurrentUser = user;

        StateHasChanged();
        OnModifiedStateChanged.InvokeAsync();
    }

    public override async Task<bool> SaveChangesAsync()
    {
        if (!IsContextModified)
        {
            return false;
        }

        await MatomoProviderJs.TrackEvent(_jsRuntime,
            MatomoEventConstants.EventCategoryMyAccount,
            MatomoEventConstants.EventActionSaveClick);

        // AvatarFileData is either a base64 payload for a new image or an empty string for
        // removal, since IsContextModified has ruled out null.
        var editModel = new PublicProfileEditModel(Model.AvatarFileData!);

        try
        {
            var result = await _accountService.EditPublicProfileAsync(editModel);

            if (!result.IsComplete)
            {
                ApplyErrors(result.Errors.Select(x => x.Message));

                return false;
            }

            // The user is updated before the model is reset. The saved image stays on show until
            // the reload, because the parent's next render hands the tab the user it started with.
            await _authProvider.UpdateCurrentUser(result.Value);

            // DiscardChanges clears both the model and _newAvatar; only the preview is restored,
            // so the saved image keeps showing while the model returns to null and the tab reports
            // unmodified.
            var savedAvatar = _newAvatar;
            DiscardChanges();
            _newAvatar = savedAvatar;

            return true;
        }
        catch (ApiException<ICollection<string>> e)
        {
            ApplyErrors(e.Result);

            return false;
        }
    }

    public override void DiscardChanges()
    {
        // Without a user the model is left as it is, but the re-render still happens.
        if (CurrentUser != null)
        {
            Model = new PublicProfileViewModel
            {
                AvatarFileData = null
            };
            _newAvatar = null;
        }

        StateHasChanged();
    }

    private async Task OpenChangeUsernameOverlayAsync()
    {
        await _changeUsernameOverlay!.OpenAsync();
    }

    private void SetCroppedImage(string image)
    {
        _newAvatar = image;

        // Keeps only the part after "base64,", so "data:image/png;base64,AAAA" stores "AAAA"; the
        // string must contain that marker or indexing [1] throws.
        Model.AvatarFileData = image.Split("base64," )[1];
        OnModifiedStateChanged.InvokeAsync();

        StateHasChanged();
    }

    private void RemoveAvatar()
    {
        // Empty string, not null, marks a requested removal: IsUserModified then reports a change
        // and the save sends an empty payload.
        Model.AvatarFileData = string.Empty;
        _newAvatar = AzureConstants.PrependCdnDomain(AccountConstants.AvatarDefaultPath);
        StateHasChanged();

        OnModifiedStateChanged.InvokeAsync();
    }

    private async Task UsernameChangedAsync(UserDto userDto)
    {
        // The username overlay is closed before the user is updated; the saved overlay that
        // follows reloads the page when it closes, through DataSaved.
        await _changeUsernameOverlay!.CloseAsync();

        await _authProvider.UpdateCurrentUser(userDto);
        await _dataSavedOverlay!.OpenAsync();

        await OnModifiedStateChanged.InvokeAsync();
    }

    private void DataSaved()
    {
        Navigation.NavigateTo(NavigationUrlAfterSaving, forceLoad: true);
    }

    private async Task UploadFileAsync(IBrowserFile imageFile)
    {
        // The limit is the configured KiB size in bytes plus 512 bytes of slack; a limit of 2 KiB,
        // for example, allows files of up to 2560 bytes.
        if (imageFile.Size > AccountConstants.MaxAvatarFileSizeKiB * 1024 + 512)
        {
            await _imageTooBigOverlay!.OpenAsync();
            return;
        }

        // The overlay is opened and the tab re-rendered before the image is handed over, so the
        // crop view is on screen while the file loads.
        await _cropImageOverlay!.OpenAsync();
        StateHasChanged();

        await _cropImageOverlay.SetImageAsync(imageFile);

        await OnModifiedStateChanged.InvokeAsync();
    }

    private bool IsUserModified()
    {
        if (!IsContextInitialized)
            return false;

        // Null means untouched; any other value, including the empty string from RemoveAvatar,
        // counts as a change.
        return Model.AvatarFileData is not null;
    }

    private void ApplyErrors(IEnumerable<string> errors)
    {
        foreach (var message in errors)
        {
            // Each message must contain a dot, and the text between the first and second dot must
            // name an AccountError value, or Enum.Parse throws.
            var error = Enum.Parse<AccountError>(message.Split('.' )[1]);

            Errors.Add(ErrorHelper.MapError(_localizer, error));
        }

        StateHasChanged();
    }

    protected override void Dispose(bool disposing)
    {
        // Detaches the handler added on first render, so a disposed tab is no longer re-rendered
        // by user updates.
        _authProvider.OnUserUpdated -= AuthProviderOnUserUpdated;

        base.Dispose(disposing);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "public-profile-container");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "public-profile-container__section");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "public-profile-container__avatar-container d-flex flex-row align-center");
        builder.AddAttribute(8, CssScope);

        // The whole avatar sits inside the upload component as its activator, so clicking the
        // avatar opens the file picker.
        builder.OpenComponent<MudBlazor.MudFileUpload<IBrowserFile>>(9);
        builder.AddComponentParameter(10, "Accept", string.Join(',', _allowedFormats.Select(f => "." + f)));
        builder.AddComponentParameter(11, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, UploadFileAsync));
        builder.AddComponentParameter(12, "Class", "public-profile-container__avatar-upload");
        builder.AddAttribute(13, "ActivatorContent",
            (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudBlazor.MudIconButton>(14);
                buttonBuilder.AddComponentParameter(15, "HtmlTag", "label");
                buttonBuilder.AddComponentParameter(17, "Class", "public-profile-container__avatar-button");
                buttonBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(avatarBuilder =>
                {
                    avatarBuilder.OpenComponent<Cytavan.FrontendComponents.UserAvatar>(19);
                    // A pending preview (cropped data URL or default avatar) takes precedence over
                    // the user's stored avatar.
                    avatarBuilder.AddComponentParameter(20, "AvatarUri", _newAvatar ?? CurrentUser?.AvatarUri);
                    avatarBuilder.AddComponentParameter(21, "AvatarFrameUri", CurrentUser?.AvatarFrameUri);
                    avatarBuilder.AddComponentParameter(22, "IsAvatarAnimated", true);
                    avatarBuilder.AddComponentParameter(23, "SizeInPixels", 105d);
                    avatarBuilder.AddComponentParameter(24, "IsModifiable", true);
                    avatarBuilder.AddComponentParameter(25, "OnRemoveAvatar", EventCallback.Factory.Create(this, RemoveAvatar));
                    avatarBuilder.CloseComponent();
                }));
                buttonBuilder.CloseComponent();
            }));
        builder.CloseComponent();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "public-profile-container__avatar-text-wrapper");
        builder.AddAttribute(29, CssScope);

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "public-profile-container__avatar-header");
        builder.AddAttribute(32, CssScope);

        builder.OpenComponent<Cytavan.FrontendComponents.Components.CytavanPlainText>(33);
        builder.AddComponentParameter(34, "Typo", MudBlazor.Typo.h2);
        builder.AddComponentParameter(35, "Class", "public-profile-container__avatar-username");
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(37, CurrentUser?.Username);
        }));
        builder.CloseComponent();

        // A null user lifts the comparison to false, so the disabled pencil with its explanatory
        // tooltip is shown until a user is known.
        if (CurrentUser?.AvailableNameChanges >= AccountConstants.MinimumRequiredNameChanges)
        {
            builder.OpenComponent<MudBlazor.MudTooltip>(38);
            builder.AddComponentParameter(39, "Text", _localizer["change_username_button"].Value);
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenElement(41, "button");
                tooltipBuilder.AddAttribute(42, "type", "button");
                tooltipBuilder.AddAttribute(43, "class", "public-profile-container__icon-button public-profile-container__icon-button--enabled");
                tooltipBuilder.AddAttribute(44, "onclick",
                    EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenChangeUsernameOverlayAsync));
                tooltipBuilder.AddAttribute(45, "aria-label", _localizer["change_username_button"].Value);
                tooltipBuilder.AddAttribute(46, CssScope);
                tooltipBuilder.AddMarkupContent(47, $"<span class=\"pencil-icon\" {CssScope}></span>");
                tooltipBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudBlazor.MudTooltip>(48);
            builder.AddComponentParameter(49, "Text", _localizer["profile_page_settings_public_profile_no_namechange"].Value);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.AddMarkupContent(51,
                    $"<div class=\"public-profile-container__icon-button public-profile-container__icon-button--disabled\" {CssScope}><span class=\"pencil-icon\" {CssScope}></span></div>");
            }));
            builder.CloseComponent();
        }

        // Closes the header, text wrapper, avatar container and first section, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "public-profile-container__section");
        builder.AddAttribute(55, CssScope);

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "public-profile-container__section-center");
        builder.AddAttribute(58, CssScope);

        builder.OpenComponent<Cytavan.FrontendComponents.Components.CytavanPlainText>(59);
        builder.AddComponentParameter(60, "Class", "public-profile-container__section-description");
        builder.AddAttribute(61, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(62, _localizer["profile_page_settings_public_page_soon"].Value);
        }));
        builder.CloseComponent();

        // Closes the centre block, the second section and the outer container, so the overlays
        // below render as siblings of the container.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ChangeUsernameOverlay>(64);
        builder.AddComponentParameter(65, "OldUsername", CurrentUser?.Username ?? string.Empty);
        builder.AddComponentParameter(66, "OnUsernameChanged", EventCallback.Factory.Create<UserDto>(this, UsernameChangedAsync));
        builder.AddComponentReferenceCapture(67, overlay => _changeUsernameOverlay = (ChangeUsernameOverlay)overlay);
        builder.CloseComponent();

        builder.OpenComponent<CropImageOverlay>(69);
        builder.AddComponentParameter(70, "OnImageCropped", EventCallback.Factory.Create<string>(this, SetCroppedImage));
        builder.AddComponentReferenceCapture(71, overlay => _cropImageOverlay = (CropImageOverlay)overlay);
        builder.CloseComponent();

        builder.OpenComponent<InfoOverlay>(73);
        builder.AddComponentParameter(74, "Message", _localizer["invalid_image_size_text"].Value);
        // Integer division turns the KiB limit into whole MiB for the message; 5120 KiB, for
        // example, is shown as 5.
        builder.AddComponentParameter(75, "Text", _localizer["max_image_size_text", AccountConstants.MaxAvatarFileSizeKiB / 1024].Value);
        builder.AddComponentReferenceCapture(76, overlay => _imageTooBigOverlay = (InfoOverlay)overlay);
        builder.CloseComponent();

        builder.OpenComponent<InfoOverlay>(78);
        builder.AddComponentParameter(79, "Message", _localizer["personal_data_save_text"].Value);
        // Closing the saved-data overlay forces a full page reload through DataSaved.
        builder.AddComponentParameter(80, "OnOverlayClose", EventCallback.Factory.Create(this, DataSaved));
        builder.AddComponentReferenceCapture(81, overlay => _dataSavedOverlay = (InfoOverlay)overlay);
        builder.CloseComponent();
    }
}
