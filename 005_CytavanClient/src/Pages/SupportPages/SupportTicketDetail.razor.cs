/*
 * Razor page showing one support ticket as a conversation and letting the signed-in user post a
 * reply with attachments. Both lifecycle hooks call InitializeDataAsync, which loads the
 * conversation once through the ticket client and builds the breadcrumb trail;
 * _isContextInitialized guards that load and switches the render between a loading animation and
 * the thread. BuildRenderTree renders the first comment, then each later comment styled by author,
 * then either a closed-ticket notice or a reply form. The reply form feeds _model through the
 * editor's callbacks and SetFileAttachmentsAsync, and SendComment posts _model and then fully
 * reloads the page so the new comment is fetched.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Components.Support;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Dto;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Ticket;
using Cytavan.Models.User;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace Cytavan.Client.Pages.SupportPages
{
    /// <summary>
    /// Only authorized users reach this page, and the route only matches a numeric ticket id, which
    /// binds to TicketId.
    /// </summary>
    [Authorize]
    [Route("/support/ticket-details/{ticketId:long}")]
    public class SupportTicketDetail : ComponentBase
    {
        /// <summary>
        /// Attribute name added without a value to every plain element and embedded in the loading
        /// markup, so scoped styles for this page match the generated HTML; it must stay identical
        /// in all those places.
        /// </summary>
        private const string CssScope = "b-dyebch7ktl";

        /// <summary>
        /// Avatar frame shown on every comment not written by the current user, since those
        /// comments carry no frame of their own.
        /// </summary>
        private const string DefaultTeamAvatarFrameUri = "https://cdn.media.example/avatars/frames/default_team.webp";

        /// <summary>
        /// Read from the "ticket_type" query string and parsed into TicketTypes when the first
        /// comment is rendered, so it must be the exact name of an enum member.
        /// </summary>
        [Parameter, SupplyParameterFromQuery(Name = "ticket_type")]
        public string TicketType { get; init; } = string.Empty;

        [Parameter]
        public long TicketId { get; init; }

        [Inject]
        private NavigationManager _navigation { get; init; }

        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private CytavanApiTicketClient _ticketService { get; init; }

        [Inject]
        private IJSRuntime _jsRuntime { get; init; }

        /// <summary>
        /// Cascaded from an ancestor and may still be null on the first pass; the data load waits
        /// until it is set.
        /// </summary>
        [CascadingParameter(Name = "CurrentUser")]
        public UserDto CurrentUser { get; set; }

        /// <summary>
        /// Filled by the component reference capture in the reply form; SendComment reads its
        /// HasError before posting.
        /// </summary>
        private CytavanRichTextEditor _richTextEditor { get; set; }

        private List<BreadcrumbItem> _ticketBreadcrumbItems = new ();

        /// <summary>
        /// Reply being composed; the editor writes Content and SetFileAttachmentsAsync writes
        /// FileAttachments.
        /// </summary>
        private TicketAnswerDto _model { get; set; } = new();

        private string _cultureString = System.Globalization.CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// Starts as an empty conversation so rendering before the load finishes reads no null
        /// object.
        /// </summary>
        private TicketConversationDto _ticket = new();

        /// <summary>
        /// Set after the first load attempt, success or failure, so later parameter updates do not
        /// refetch the conversation.
        /// </summary>
        private bool _isContextInitialized { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Starts the editor empty rather than null, because this value is passed straight to
            // the editor's Value parameter.
            _model.Content = "";

            await InitializeDataAsync();

            if (_cultureString?.ToLower() == "en")
            {
                _cultureString += "-001";
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Runs on every parameter update as well, which is how the load happens once
            // CurrentUser is cascaded after the first initialization.
            await InitializeDataAsync();
        }

        /// <summary>
        /// Sends the user back to the ticket list when the id or type is missing, then fetches the
        /// conversation only when a user is known, the id is non-zero and no earlier attempt ran.
        /// </summary>
        private async Task InitializeDataAsync()
        {
            if (TicketId == 0 || TicketType == null)
            {
                _navigation.NavigateTo("/support/tickets", false);
            }

            if (CurrentUser != null && !_isContextInitialized && TicketId != 0)
            {
                try
                {
                    // A thrown call sends the user back to the list; the breadcrumbs and the flag
                    // are still set afterwards.
                    var response = await _ticketService.GetConversationAsync(TicketId);

                    _ticket = response.Result;
                }
                catch
                {
                    _navigation.NavigateTo("/support/tickets", false);
                }

                // Two crumbs: a link back to the ticket list and a disabled crumb showing the
                // ticket subject.
                _ticketBreadcrumbItems =
                [
                    new BreadcrumbItem(_localizer["support_breadcrumb"], href: "/support/tickets"),
                    new BreadcrumbItem(_ticket?.Subject, null, disabled: true)
                ];

                _isContextInitialized = true;
            }
        }

        /// <summary>
        /// Handler for the send button; skipped until the conversation is loaded or while the
        /// editor reports an error.
        /// </summary>
        private async Task SendComment()
        {
            if (!_isContextInitialized || _richTextEditor.HasError)
            {
                return;
            }

            // The analytics event is recorded before the answer is posted, so it is sent even when
            // posting fails.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategorySupport, MatomoEventConstants.EventActionCommentSupportTicket); 
            await _ticketService.AnswerTicketAsync(TicketId, _model);

            // Forced full reload of the current address; a soft navigation would keep
            // _isContextInitialized set and the new comment would not be fetched.
            _navigation.NavigateTo(_navigation.Uri, true);
        }

        /// <summary>
        /// Called by the editor whenever its file selection changes; the whole attachment list is
        /// replaced on each call, not appended to.
        /// </summary>
        private async Task SetFileAttachmentsAsync(IEnumerable<IBrowserFile> _browserFiles)
        {
            if (_browserFiles == null)
            {
                // A null selection clears the attachments so nothing is sent with the reply.
                _model.FileAttachments = null;
                return;
            }

            // Files whose type cannot be resolved come back null and are dropped without notice,
            // so the list can be shorter than the selection.
            _model.FileAttachments = new List<TicketAttachmentDto>();
            foreach (var file in _browserFiles)
            {
                var attachment = await GetAttachmentDto(file);
                if (attachment != null)
                {
                    _model.FileAttachments.Add(attachment);
                }
            }

            // The upload event is tracked only after a non-null selection has been processed.
            await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategorySupport, MatomoEventConstants.EventActionUploadFiles); 
        }

        /// <summary>
        /// Uses the browser's content type and falls back to a lookup by file name; with neither,
        /// it returns null and the file is skipped.
        /// </summary>
        private static async Task<TicketAttachmentDto> GetAttachmentDto(IBrowserFile file)
        {
            var mimeType = file.ContentType;

            if (string.IsNullOrWhiteSpace(mimeType))
            {
                if (!MimeTypeHelper.TryGetMimeType(file.Name, out mimeType))
                {
                    return null;
                }
            }

            using var stream = new MemoryStream();

            // OpenReadStream caps the read at MaxAttachmentSize and throws for larger files, so
            // the size limit holds here as well as in the editor.
            await file.OpenReadStream(TicketConstants.MaxAttachmentSize).CopyToAsync(stream);

            return new TicketAttachmentDto
            {
                ContentType = mimeType,
                FileName = file.Name,
                FileContent = Convert.ToBase64String(stream.ToArray())
            };
        }

        /// <summary>
        /// Hand-written render tree; each sequence number is a fixed constant per call site that
        /// Blazor uses to diff renders, so numbers must stay unique and must not be computed or
        /// reused when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the window title from the support header and ticket-details texts joined by a
            // colon.
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["support_header_text"]} : {_localizer["support_ticket_details_text"]}");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "support-ticket-container");
            builder.AddAttribute(5, CssScope);

            builder.OpenComponent<CytavanPlainText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.h2);
            builder.AddComponentParameter(8, "Class", "support-ticket-container__page-title");
            // Heading shows the loaded subject; it is blank while _ticket is still the empty
            // placeholder.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(title => title.AddContent(10, _ticket?.Subject)));
            builder.CloseComponent();

            // Help box with two side-by-side links of half width each: one to the support FAQ page
            // and one to the ticket list.
            builder.OpenComponent<MudPaper>(12);
            builder.AddComponentParameter(13, "Elevation", 0);
            builder.AddComponentParameter(14, "Class", "pa-2 support-ticket-container__support-help-box");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(16);
                paper.AddComponentParameter(17, "Spacing", 1);
                paper.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(19);
                    grid.AddComponentParameter(20, "xs", 6);
                    grid.AddAttribute(21, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(22, "a");
                        item.AddAttribute(23, "href", "/support");
                        item.AddAttribute(24, CssScope);
                        item.OpenComponent<CytavanPlainText>(25);
                        item.AddComponentParameter(26, "Typo", Typo.inherit);
                        item.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                        {
                            text.OpenElement(28, "b");
                            text.AddAttribute(29, CssScope);
                            text.AddContent(30, (string)_localizer["support_faq_lbl_text"]);
                            text.CloseElement();
                        }));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(32);
                    grid.AddComponentParameter(33, "xs", 6);
                    grid.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(35, "a");
                        item.AddAttribute(36, "href", "/support/tickets");
                        item.AddAttribute(37, CssScope);
                        item.OpenComponent<CytavanPlainText>(38);
                        item.AddComponentParameter(39, "Typo", Typo.inherit);
                        item.AddComponentParameter(40, "Class", "support-ticket-container__support-help-box__first-child");
                        item.AddAttribute(41, "ChildContent", (RenderFragment)(text =>
                        {
                            text.OpenElement(42, "b");
                            text.AddAttribute(43, CssScope);
                            text.AddContent(44, (string)_localizer["support_header_text"]);
                            text.CloseElement();
                        }));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            // Breadcrumb items come from InitializeDataAsync and are empty until the load runs.
            builder.OpenComponent<MudBreadcrumbs>(46);
            builder.AddComponentParameter(47, "Items", _ticketBreadcrumbItems);
            builder.AddComponentParameter(48, "Class", "support-ticket-container__hierarchy");
            // Each crumb is drawn as a bold link to its Href; the subject crumb has no Href.
            builder.AddAttribute(49, "ItemTemplate", (RenderFragment<BreadcrumbItem>)(breadcrumb => link =>
            {
                link.OpenComponent<MudLink>(50);
                link.AddComponentParameter(51, "Href", breadcrumb.Href);
                link.AddComponentParameter(52, "Typo", Typo.subtitle1);
                link.AddAttribute(53, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(54, "b");
                    text.AddAttribute(55, CssScope);
                    text.AddContent(56, breadcrumb.Text);
                    text.CloseElement();
                }));
                link.CloseComponent();
            }));
            builder.AddAttribute(57, "SeparatorTemplate", (RenderFragment)(separator =>
            {
                separator.OpenComponent<MudIcon>(58);
                separator.AddComponentParameter(59, "Icon", "client-breadcrumb-separator-arrow-icon");
                separator.AddComponentParameter(60, "Size", Size.Small);
                separator.CloseComponent();
            }));
            builder.CloseComponent();

            // Until the load attempt has run, only the loading animation in the else branch is
            // shown below the breadcrumbs.
            if (_isContextInitialized)
            {
                // The first comment is the ticket's opening message; a missing list or empty
                // thread gives blank content and DateTime.MinValue.
                var firstComment = _ticket.TicketComments?.FirstOrDefault();
                // The opening message is always shown with the current user's avatar, frame, name
                // and account type, not with data from the comment itself.
                var commentModel = new TicketCommentViewClientModel(
                    "support-ticket-container__ticket",
                    CurrentUser?.AvatarUri ?? "",
                    CurrentUser?.AvatarFrameUri ?? "",
                    CurrentUser?.Username ?? "",
                    CurrentUser?.AccountType ?? default(AccountTypes),
                    firstComment?.Content ?? "",
                    firstComment != null ? firstComment.EntryDate : DateTime.MinValue,
                    firstComment?.TicketCommentAttachments);

                builder.OpenComponent<TicketCommentClient>(61);
                builder.AddComponentParameter(62, "Model", commentModel);
                // Only the first comment gets the ticket-type model; Enum.Parse throws if
                // TicketType is not a member name.
                builder.AddComponentParameter(63, "FirstCommentModel", new FirstTicketCommentViewClientModel(Enum.Parse<TicketTypes>(TicketType)));
                builder.CloseComponent();

                // Later comments are the replies; a null comment list renders no replies.
                var answers = _ticket.TicketComments?.Skip(1) ?? new List<TicketCommentDto>();

                foreach (var comment in answers)
                {
                    // Author is decided by exact username match: for comments by user, support,
                    // user, the second gets the dark team style and the first and third get the
                    // light user style.
                    if (comment.Username == CurrentUser?.Username)
                    {
                        commentModel = new TicketCommentViewClientModel(
                            "support-ticket-container__ticket",
                            comment.UserAvatarUri ?? "",
                            CurrentUser?.AvatarFrameUri ?? "",
                            comment.Username ?? "",
                            CurrentUser?.AccountType ?? default(AccountTypes),
                            comment.Content ?? "",
                            comment.EntryDate,
                            comment.TicketCommentAttachments);
                    }
                    else
                    {
                        // Replies by anyone else are styled as team answers with the default frame
                        // and the Team account type.
                        commentModel = new TicketCommentViewClientModel(
                            "support-ticket-container__ticket-dark",
                            comment.UserAvatarUri ?? "",
                            DefaultTeamAvatarFrameUri,
                            comment.Username ?? "",
                            AccountTypes.Team,
                            comment.Content ?? "",
                            comment.EntryDate,
                            comment.TicketCommentAttachments);
                    }

                    builder.OpenComponent<TicketCommentClient>(64);
                    builder.AddComponentParameter(65, "Model", commentModel);
                    builder.CloseComponent();
                }

                // A closed ticket shows a notice and a back button instead of the reply form, so
                // no reply can be posted from this page.
                if (_ticket.TicketState == TicketStates.Closed)
                {
                    builder.OpenComponent<MudPaper>(66);
                    builder.AddComponentParameter(67, "Elevation", 0);
                    builder.AddComponentParameter(68, "Class", "support-ticket-container__ticket-closed-message");
                    builder.AddAttribute(69, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<MudDivider>(70);
                        paper.CloseComponent();
                        paper.OpenComponent<CytavanPlainText>(72);
                        paper.AddComponentParameter(73, "Typo", Typo.h3);
                        paper.AddAttribute(74, "ChildContent", (RenderFragment)(text => text.AddContent(75, (string)_localizer["ticket_closed_message_text"])));
                        paper.CloseComponent();
                    }));
                    builder.CloseComponent();

                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "support-ticket-container__ticket-closed-btn");
                    builder.AddAttribute(78, CssScope);
                    builder.OpenComponent<CytavanButton>(79);
                    builder.AddComponentParameter(80, "Text", (string)_localizer["general_back_btn"]);
                    builder.AddComponentParameter(81, "TextColor", "var(--tertiary-btn-color)");
                    builder.AddComponentParameter(82, "Variant", Variant.Outlined);
                    // Back button returns to the ticket list without a full reload.
                    builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigation.NavigateTo("/support/tickets", false)));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenComponent<MudPaper>(84);
                    builder.AddComponentParameter(85, "Elevation", 0);
                    builder.AddComponentParameter(86, "Class", "support-ticket-container__message-form");
                    builder.AddAttribute(87, "ChildContent", (RenderFragment)(form =>
                    {
                        form.OpenElement(88, "div");
                        form.AddAttribute(89, CssScope);

                        // Avatar of the person replying, sized at 60 pixels; its class marks it as
                        // a desktop-only item.
                        form.OpenComponent<UserAvatar>(90);
                        form.AddComponentParameter(91, "AvatarUri", CurrentUser?.AvatarUri);
                        form.AddComponentParameter(92, "AvatarFrameUri", CurrentUser?.AvatarFrameUri);
                        form.AddComponentParameter(93, "SizeInPixels", 60d);
                        form.AddComponentParameter(94, "Class", "desktop-item mr-8");
                        form.CloseComponent();

                        // Rich text editor holding the reply; its file limits come from the same
                        // constants used when the files are read.
                        form.OpenComponent<CytavanRichTextEditor>(96);
                        // A method taking IEnumerable is accepted for this IReadOnlyList callback
                        // because the method group converts to the delegate.
                        form.AddComponentParameter(97, "FilesChanged", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, SetFileAttachmentsAsync));
                        form.AddComponentParameter(98, "MaxFileSize", TicketConstants.MaxAttachmentSize);
                        form.AddComponentParameter(99, "MaximumFileCount", TicketConstants.MaxNumberOfAttachments);
                        form.AddComponentParameter(100, "Value", _model.Content);
                        // Writes each edit back into _model so SendComment posts the latest text.
                        form.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Content = value));
                        // Captures the rendered editor instance; it exists only while the form is
                        // shown, which is also the only place the send button appears.
                        form.AddComponentReferenceCapture(102, editor => _richTextEditor = (CytavanRichTextEditor)editor);
                        form.CloseComponent();

                        form.CloseElement();

                        form.OpenElement(104, "div");
                        form.AddAttribute(105, "class", "d-flex flex-row align-center justify-end support-ticket-container__message-form_btns");
                        form.AddAttribute(106, CssScope);

                        form.OpenComponent<CytavanButton>(107);
                        form.AddComponentParameter(108, "Text", (string)_localizer["general_back_btn"]);
                        form.AddComponentParameter(109, "TextColor", "var(--tertiary-btn-color)");
                        form.AddComponentParameter(110, "Variant", Variant.Outlined);
                        form.AddComponentParameter(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigation.NavigateTo("/support/tickets", false)));
                        form.AddComponentParameter(112, "Class", "mr-2");
                        form.CloseComponent();

                        form.OpenComponent<CytavanButton>(114);
                        form.AddComponentParameter(115, "Text", (string)_localizer["general_send_btn"]);
                        // Send triggers SendComment, which does nothing while the editor reports
                        // an error.
                        form.AddComponentParameter(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendComment));
                        form.AddComponentParameter(117, "TextColor", "var(--primary-btn-color)");
                        form.AddComponentParameter(118, "Color", Color.Primary);
                        form.AddComponentParameter(119, "Variant", Variant.Filled);
                        form.AddComponentParameter(120, "Class", "ml-2");
                        form.CloseComponent();

                        form.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }
            else
            {
                // Loading placeholder shown until InitializeDataAsync has run; its markup carries
                // the same scope attribute as CssScope.
                builder.OpenComponent<MudPaper>(121);
                builder.AddComponentParameter(122, "Elevation", 0);
                builder.AddComponentParameter(123, "Class", "d-flex justify-center pt-16 mt-16 support-ticket-container__message-form");
                builder.AddAttribute(124, "ChildContent", (RenderFragment)(paper =>
                    paper.AddMarkupContent(125, "<dotlottie-player src=\"/animations/general-loading-animation.json\" background=\"Transparent\" speed=\"1\" style=\"max-width: 35px; margin-top: 10px;\" direction=\"1\" mode=\"normal\" loop autoplay b-dyebch7ktl></dotlottie-player>")));
                builder.CloseComponent();
            }

            // Closes the outer container opened at the top, so every branch above must leave its
            // own elements and components closed.
            builder.CloseElement();
        }
    }
}
