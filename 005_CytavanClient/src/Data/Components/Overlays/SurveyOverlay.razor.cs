/*
 * Hosts a SurveyContent inside a CytavanOverlay and closes itself once the survey reports
 * Submitted. SurveyContent writes SurveyStatus and Voucher back through its Changed callbacks.
 * Those callbacks re-render this component, and the following OnAfterRenderAsync pass performs the
 * automatic close. The parent receives the voucher only if its Code is set. Manual closes report
 * null. Opening requires SurveyId, because without it the body has no survey to show.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Enums;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Interfaces;
using Cytavan.Models.Vouchers;


namespace Cytavan.Client.Data.Components.Overlays;


public partial class SurveyOverlay: ComponentBase, ICytavanOverlay, IAsyncDisposable
{
    [Inject] private IStringLocalizer<SurveyOverlay> _localizer { get; init; } = null!;

    /// <summary>
    /// Set on the automatic close and reset by OpenAsync, so each opening can close itself at most
    /// once.
    /// </summary>
    private bool _overlayClosed = false;
    /// <summary>
    /// Gets the voucher after a submitted survey with a Code, otherwise null.
    /// </summary>
    [Parameter] public EventCallback<VoucherDto?> OnOverlayClose { get; init; } = default!;

    /// <summary>
    /// Only Submitted triggers the automatic close. Error and Finished each render a Close button,
    /// and other values render no button.
    /// </summary>
    public SurveyStatus SurveyStatus { get; set; } = SurveyStatus.Unpublished;
    public long? SurveyId { get; set; }

    /// <summary>
    /// Starts as an empty instance, so the Code check in OnAfterRenderAsync has an object to read
    /// before any VoucherChanged arrives.
    /// </summary>
    public VoucherDto Voucher { get; set; } = new();

    /// <summary>
    /// Closes the overlay once the bound status reaches Submitted. The _overlayClosed flag is set
    /// first because the close callback's re-render of the parent and StateHasChanged below cause
    /// more renders and more passes here. Without the flag, the overlay would close and the
    /// callback would fire on every later render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (SurveyStatus == SurveyStatus.Submitted && !_overlayClosed)
        {
            _overlayClosed = true;
            await _overlay.CloseAsync();
            // Example: if the survey was submitted but Voucher.Code is still null, the parent gets
            // null, the same as a manual close.
            await OnOverlayClose.InvokeAsync(Voucher.Code == null ? null : Voucher);
            StateHasChanged();
        }
    }

    public async Task OpenAsync()
    {
        // With no SurveyId, BuildBody would render no SurveyContent, so the overlay stays shut.
        if (!SurveyId.HasValue)
            return;

        await _overlay.OpenAsync();
        StateHasChanged();
        // Clearing the flag lets a later Submitted status close this opening.
        _overlayClosed = false;
    }

    public async Task CloseAsync()
    {
        await _overlay.CloseAsync();
        // Always reports null, even if a voucher has been received.
        await OnOverlayClose.InvokeAsync(null);
        StateHasChanged();
    }

    /// <summary>
    /// Always resolves to false.
    /// </summary>
    public Task<bool> DisplayPreconditionAsync()
        => Task.FromResult(false);

    public async Task DoNotShowClicked()
    {
        // Forwards to the SurveyContent instance captured during rendering.
        await _surveyContent.DoNotShowClicked();

    }

    /// <summary>
    /// Holds nothing to release; it only suppresses finalization.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        return ValueTask.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CytavanOverlay>(0);
        builder.AddComponentParameter(1, "EnableCloseButton", true);
        builder.AddComponentParameter(2, "Class", "default-overlay survey-overlay");
        builder.AddAttribute(3, "Body", (RenderFragment)BuildBody);
        // Replaces the field-initialized _overlay with the rendered instance after each render.
        builder.AddComponentReferenceCapture(33, value => _overlay = (CytavanOverlay)value);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        // SurveyContent exists only while SurveyId is set. Its status and voucher bindings are the
        // only paths that change SurveyStatus and Voucher here.
        if (SurveyId.HasValue)
        {
            builder.OpenComponent<SurveyContent>(4);
            builder.AddComponentParameter(5, "SurveyId", SurveyId.Value);
            builder.AddComponentParameter(6, "SurveyStatus", SurveyStatus);
            // Writes the child's status back. The callback targets this component, so it
            // re-renders and OnAfterRenderAsync checks for Submitted.
            builder.AddComponentParameter(7, "SurveyStatusChanged",
                EventCallback.Factory.Create<SurveyStatus>(this, value => SurveyStatus = value));
            builder.AddComponentParameter(8, "Voucher", Voucher);
            builder.AddComponentParameter(9, "VoucherChanged",
                EventCallback.Factory.Create<VoucherDto>(this, value => Voucher = value));
            builder.AddComponentReferenceCapture(10, value => _surveyContent = (SurveyContent)value);
            builder.CloseComponent();
        }

        // Error and Finished build the same centered outlined Close button, which calls CloseAsync
        // and sends null to the parent. The two cases differ only in the wrapper class and
        // sequence numbers.
        switch (SurveyStatus)
        {
            case SurveyStatus.Error:
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "survey-overlay-error-content");
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "d-flex align-center justify-center mt-5");
                builder.OpenComponent<CytavanButton>(17);
                builder.AddComponentParameter(18, "Text", _localizer["general_close_btn_txt"].Value);
                builder.AddComponentParameter(19, "TextColor", "var(--tertiary-btn-color)");
                builder.AddComponentParameter(20, "Variant", Variant.Outlined);
                builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                break;
            case SurveyStatus.Finished:
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "survey-overlay-success-content");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "d-flex align-center justify-center mt-5");
                builder.OpenComponent<CytavanButton>(28);
                builder.AddComponentParameter(29, "Text", _localizer["general_close_btn_txt"].Value);
                builder.AddComponentParameter(30, "TextColor", "var(--tertiary-btn-color)");
                builder.AddComponentParameter(31, "Variant", Variant.Outlined);
                builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                break;
        }
    }
}


public partial class SurveyOverlay
{
    /// <summary>
    /// Field initializers give both references objects before the first render. The reference
    /// captures in the render tree replace them with the rendered components.
    /// </summary>
    private CytavanOverlay _overlay = new();
    private SurveyContent _surveyContent = new();
}
