/*
 * Wraps a Quill editor that runs in JavaScript as a MudBlazor component. After the first render it
 * creates the editor through QuillService and loads the starting content. From then on the script
 * calls the JSInvokable callbacks to push Delta or HTML changes and image additions or removals
 * back into the parameters and their Changed callbacks. Picked image files are uploaded through
 * USEMSService into UploadedImages, and UploadEditorImagesAsync later stores each image not yet
 * uploaded in a file group. ContentType decides whether Content or HtmlContent is kept in sync,
 * while Value is raised on every HTML change.
 */
using Cytavan.FrontendComponents.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.FrontendComponents.Services;
using Cytavan.FrontendComponents.Extensions;
using ApiErrorResponse = Cytavan.Models.ApiErrorResponse;

namespace Cytavan.FrontendComponents.Components;

public partial class CytavanRichTextEditor : MudComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Quill Delta content; it is updated from the script only while ContentType is Delta, and it
    /// also receives the string the script returns whenever HTML is loaded.
    /// </summary>
    [Parameter] 
    public string Content { get; set; } = null!;

    /// <summary>
    /// HTML form of the content; it is raised through HtmlContentChanged only while ContentType is
    /// Html, and it is filled from the script's reply when Delta content is loaded.
    /// </summary>
    [Parameter]
    public string HtmlContent { get; set; } = null!;

    [Parameter]
    public bool ParseLinks { get; set; } = false;

    [Parameter]
    public EventCallback<string> ContentChanged { get; set; }
    
    [Parameter] 
    public bool DisableToolBar { get; set; } = false;

    /// <summary>
    /// Receives the URLs the script reports as removed, after they have already been pruned from
    /// UploadedImages.
    /// </summary>
    [Parameter] 
    public Func<List<string>, Task>? OnImagesRemoved { get; set; }

    [Parameter] 
    public Func<List<string?>, Task>? OnImagesAdded { get; set; }

    [Parameter] 
    public string? Placeholder { get; set; }
    
    [Inject] 
    public QuillService QuillService { get; set; } = null!;

    [Inject] 
    public IStringLocalizer<CytavanResources> CytavanLocalizer { get; set; } = null!;

    [Inject] 
    public USEMSService USEMSService { get; set; } = null!;

    [Inject] 
    public IToastService ToastService { get; set; } = null!;
    
    /// <summary>
    /// Images uploaded through this editor; adding or removing images assigns a new list here
    /// rather than editing the old one, and UploadedImagesChanged announces it.
    /// </summary>
    [Parameter] 
    public IReadOnlyList<UploadedImage>? UploadedImages { get; set; }

    [Parameter] 
    public EventCallback<IReadOnlyList<UploadedImage>> UploadedImagesChanged { get; set; }
    
    /// <summary>
    /// Chooses which form, Delta or Html, the editor loads at start and keeps in sync through its
    /// Changed callback.
    /// </summary>
    [Parameter]
    public ContentVerbosityType ContentType { get; set; } = ContentVerbosityType.Delta;

    [Parameter] 
    public EventCallback<string> HtmlContentChanged { get; set; }

    /// <summary>
    /// The HTML content for callers that bind it as Value/ValueChanged; it is raised on every change
    /// whatever ContentType is.
    /// </summary>
    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public string? InitialHtmlString { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public bool IsChildContentVisible { get; set; }

    /// <summary>
    /// Attachments are offered only when enabled, writable and someone listens to FilesChanged.
    /// </summary>
    [Parameter]
    public bool FileAttachmentEnabled { get; set; } = true;

    [Parameter]
    public EventCallback<IReadOnlyList<IBrowserFile>> FilesChanged { get; set; }

    /// <summary>
    /// The default puts no limit on size; the limit only feeds HasError and never blocks a file.
    /// </summary>
    [Parameter]
    public long MaxFileSize { get; set; } = long.MaxValue;

    [Parameter]
    public int MaximumFileCount { get; set; } = int.MaxValue;

    /// <summary>
    /// True while the picked attachments break MaximumFileCount or MaxFileSize.
    /// </summary>
    public bool HasError { get; private set; }

    /// <summary>
    /// Holds the last set of picked attachments; each pick replaces it rather than appending.
    /// </summary>
    private IReadOnlyList<IBrowserFile> _attachments = [];
    /// <summary>
    /// Lets the script call the JSInvokable callbacks; it is created on first render and disposed
    /// in DisposeAsync.
    /// </summary>
    private DotNetObjectReference<CytavanRichTextEditor>? _dotNetRef;
    private ElementReference _editorReference;
    private MudFileUpload<IReadOnlyList<IBrowserFile>> _mudFileUploadReference;
    private List<IBrowserFile> _images = [];
    /// <summary>
    /// Set around the uploads in OnSelectedFilesChanged and pushed to the markup through
    /// StateHasChanged.
    /// </summary>
    private bool _isImagesUploading = false;
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;
    
        _dotNetRef = DotNetObjectReference.Create(this);
        // The placeholder falls back to a localized resource string, and the toolbar is turned off
        // when either DisableToolBar or ReadOnly is set.
        await QuillService.CreateQuillAsync(_editorReference, Placeholder ?? CytavanLocalizer["Login_UserName"].Value, DisableToolBar || ReadOnly, "snow", ParseLinks, _dotNetRef);

        // Cases are tried in order, so in Delta mode a non-null Content wins over Value and
        // InitialHtmlString; when no case matches, the editor starts empty.
        switch (ContentType)
        {
            case ContentVerbosityType.Delta when Content != null: 
                HtmlContent = await QuillService.LoadContentAsync(_editorReference, Content);
                break;
            case ContentVerbosityType.Delta when (Value ?? InitialHtmlString) != null:
                // Value is preferred over InitialHtmlString. With Content null and Value
                // "<p>a</p>", HtmlContent becomes "<p>a</p>" and Content becomes the string the
                // script returns for it.
                Content = await QuillService.SetHtmlAsync(_editorReference, HtmlContent = Value ?? InitialHtmlString);
                break;
            case ContentVerbosityType.Html when HtmlContent != null:
                Content = await QuillService.SetHtmlAsync(_editorReference, HtmlContent);
                break;
        }
    }
    
    /// <summary>
    /// Loads content after start without itself raising a Changed callback; Delta input refreshes
    /// HtmlContent, and HTML input refreshes Content from the script's reply.
    /// </summary>
    public async Task LoadContent(string content, ContentVerbosityType type)
    {
        switch (type)
        {
            case ContentVerbosityType.Delta: 
                HtmlContent = await QuillService.LoadContentAsync(_editorReference, content);
                break;
            case ContentVerbosityType.Html:
                Content = await QuillService.SetHtmlAsync(_editorReference, content);
                break;
        }
    }
    /// <summary>
    /// Replaces the editor's HTML without raising ValueChanged; the caller keeps its own copy.
    /// </summary>
    public async Task SetContentAsync(string html)
    {
        Value = html;
        Content = await QuillService.SetHtmlAsync(_editorReference, html);
    }

    private async Task OnAttachmentsChanged(InputFileChangeEventArgs args)
    {
        // int.MaxValue lifts the count cap of GetMultipleFiles, so that call does not throw on
        // many files and the limits are checked on the next line instead.
        _attachments = args.GetMultipleFiles(int.MaxValue);
        // With MaximumFileCount 2 and three files picked, HasError becomes true, yet FilesChanged
        // still receives all three.
        HasError = _attachments.Count > MaximumFileCount || _attachments.Any(f => f.Size > MaxFileSize);
        await FilesChanged.InvokeAsync(_attachments);
    }

    private async Task OnSelectedFilesChanged(IReadOnlyList<IBrowserFile> files)
    {
        // The flag is rendered before the first upload is awaited, so the uploading state shows at
        // once.
        _isImagesUploading = true;
        await InvokeAsync(StateHasChanged);

        Exception? exception = null;
        
        try
        {
            // Works on a copy so that UploadedImages changes only after every file in the batch is
            // done.
            var uploadedLocalImages = UploadedImages is not null
                ? UploadedImages.ToList()
                : [];
    
            UploadedImage? newImage = null;
            
            foreach (var file in files)
            {
                
                // An empty file stops the whole batch; the finally block still runs, and images
                // uploaded earlier in this batch are not added to UploadedImages.
                if (file.Size <= 0)
                {
                    ToastService.ShowToast(
                        ToastVariant.Warning,
                        @CytavanLocalizer["Common_EmptyFileErrorTitle"],
                        @CytavanLocalizer["Common_EmptyFileErrorBody"]);
                    return;
                }

                newImage = await USEMSService.UploadImageAsync(file);

                uploadedLocalImages.Add(newImage);
            }

            // newImage stays null when files is empty, so nothing is published and no success
            // toast appears.
            if (newImage == null)
                return;
            
            UploadedImages = uploadedLocalImages;
            
            if (UploadedImagesChanged.HasDelegate)
                await UploadedImagesChanged.InvokeAsync(UploadedImages);
            
            ToastService.ShowToast(ToastVariant.Success,CytavanLocalizer["CytavanRichTextEditor_ImagesAddedSuccessfully"]);
        }
        catch (ApiErrorResponse ex)
        {
            exception = ex;
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            // This cleanup runs after success, an early return or a failure alike. The caught
            // exception is rethrown only afterwards, so the uploading flag is cleared and the
            // upload control's selection is emptied first.
            _isImagesUploading = false;
            await InvokeAsync(StateHasChanged);
            await _mudFileUploadReference.ClearAsync();

            if (exception is not null)
                throw exception;
        }
    }

    /// <summary>
    /// Stores every image not yet marked IsUploaded in the given file group and marks it uploaded,
    /// so a second call sends only new images. It assigns UploadedImages but does not raise
    /// UploadedImagesChanged.
    /// </summary>
    public async Task<List<UploadedImage>> UploadEditorImagesAsync(Guid fileGroupId, bool isFileGroupPermanent = true)
    {
        var uploadedLocalImages = UploadedImages is not null ? UploadedImages.ToList() : [];

        for (var i = 0; i < uploadedLocalImages.Count; i++)
        {
            var image = uploadedLocalImages[i];
            if (image.IsUploaded)
                continue;


            var uploadFile = image.ToUploadFile();
            
            // A new image id is sent only for a permanent file group; otherwise imageId is null.
            var uploadedFile = await USEMSService.UploadFileAsync(
                uploadFile,
                fileGroupId: fileGroupId,
                imageId: isFileGroupPermanent? Guid.NewGuid() : null
            );

            // The hash goes into the query string, so "a.png" with hash "f1" becomes "a.png?h=f1";
            // removal matching ignores everything after "?", so this URL still matches.
            image.ImageUrl = $"{uploadedLocalImages[i].ImageUrl}?h={uploadedFile.FileHash}";
            image.FileId = uploadedFile.FileId;
            image.IsUploaded = true;
        }

        UploadedImages = uploadedLocalImages;

        return uploadedLocalImages;
    }

    public async ValueTask DisposeAsync()
    {
        _dotNetRef?.Dispose();
        GC.SuppressFinalize(this);
    }

    [JSInvokable]
    public async Task CallbackOnContentTextChange(string quillContent)
    {
        // Delta changes are dropped unless ContentType is Delta.
        if (ContentType != ContentVerbosityType.Delta)
            return;
        
        Content = quillContent;
        if (ContentChanged.HasDelegate)
            await ContentChanged.InvokeAsync(Content);
    }

    [JSInvokable]
    public async Task CallbackOnHtmlContentTextChange(string quillContent)
    {
        // Value is assigned only when ValueChanged has a listener, and this happens in every
        // ContentType, before the Html check below.
        if (ValueChanged.HasDelegate)
            await ValueChanged.InvokeAsync(Value = quillContent);

        if (ContentType != ContentVerbosityType.Html)
            return;
        
        HtmlContent = quillContent;
        if (HtmlContentChanged.HasDelegate)
            await HtmlContentChanged.InvokeAsync(HtmlContent);
    }

    [JSInvokable]
    public async Task CallbackOnImagesRemove(List<string> urls)
    {
        // The image list is pruned before OnImagesRemoved runs, so that callback already sees the
        // updated UploadedImages.
        await CallbackOnUploadImagesRemoved(urls);
        if(OnImagesRemoved != null)
            await OnImagesRemoved(urls);
    }
    
    [JSInvokable]
    public async Task CallbackOnImagesAdd(List<string?> urls)
    {
        if(OnImagesAdded != null)
            await OnImagesAdded(urls);
    }
    
    private async Task CallbackOnUploadImagesRemoved(List<string> urls)
    {
        if (UploadedImages is null || urls.Count == 0)
            return;

        // URLs are compared without their query string and ignoring case, so "Img.png?h=1" and
        // "img.png" match.
        var urlSet = new HashSet<string>(
            urls.Select(x => BelongsToImage(x)),
            StringComparer.OrdinalIgnoreCase);

        if (urlSet.Count == 0)
            return;

        var filteredImages = UploadedImages
            .Where(img => !urlSet.Contains(BelongsToImage(img.ImageUrl!)))
            .ToList();

        // An unchanged count means none of the URLs matched, so no change event is raised.
        if (filteredImages.Count == UploadedImages.Count)
            return;

        UploadedImages = filteredImages;

        if (UploadedImagesChanged.HasDelegate)
            await UploadedImagesChanged.InvokeAsync(UploadedImages);

        // Returns the part before the first "?", or the whole string when it has none.
        string? BelongsToImage(string s) => s.Split('?').FirstOrDefault();
    }
}
