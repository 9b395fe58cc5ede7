/*
 * Builds, by hand with a RenderTreeBuilder, an authorized page where a signed-in user picks a
 * ticket category from chips, types a subject and a rich-text message, names a game when the
 * category is Game, attaches files, and submits a new support ticket. OnInitializedAsync seeds the
 * shared _model from the current user and the ticketType and gameId query values. During
 * rendering, component references are captured and callbacks are wired so that chip, input and
 * editor changes write straight into _model. Those callbacks also flip the error class and style
 * fields that the render methods read on the next render. CreateNewTicketAsync validates through
 * the captured components and ValidateData, sends _model, and navigates to the new ticket or back
 * to the list.
 */
using System.Globalization;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Cytavan.Client.Data;
using Cytavan.Client.Data.Components;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services.Interfaces;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Chips;
using Cytavan.FrontendComponents.ComponentsModels;
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Ticket;
using Cytavan.Models.User;

namespace Cytavan.Client.Pages.SupportPages
{
    [Authorize]
    [Route("/support/new-ticket")]
    public class SupportNewTicket : ComponentBase
    {
        /// <summary>
        /// CSS class appended to each inline error message to hide it; setting the matching field
        /// to an empty string instead makes the message visible.
        /// </summary>
        private const string HiddenClass = "support-new-ticket-container__hidden";
        /// <summary>
        /// Holds one chip per TicketTypes value. It is filled once in OnInitializedAsync and passed
        /// to the chips filter as its full set of choices.
        /// </summary>
        private readonly ICollection<TicketTypeChipModel> _ticketTypes = [];
        private List<BreadcrumbItem> _ticketBreadcrumbItems = [];
        /// <summary>
        /// The single DTO that every form callback writes into and that CreateNewTicketAsync sends.
        /// </summary>
        private TicketCreateDto _model { get; set; } = new();
        /// <summary>
        /// Replaced as a whole, never mutated in place, by OnInitializedAsync and SetTicketType.
        /// Its first item decides _model.TicketType.
        /// </summary>
        private ICollection<TicketTypeChipModel> _selectedTicketTypes = [];

        /// <summary>
        /// Assigned by the reference capture in BuildCategoryContent, so it stays null until the
        /// first render.
        /// </summary>
        private CytavanChipsFilter<TicketTypeChipModel> _cytavanChipsFilter;
        /// <summary>
        /// Assigned only while the Game section is rendered. CreateNewTicketAsync therefore checks
        /// it for null before validating.
        /// </summary>
        private MudAutocomplete<string> _autocomplete;
        /// <summary>
        /// Starts as a plain instance so ValidateData can read HasError before the rendered
        /// editor's reference replaces it.
        /// </summary>
        private CytavanRichTextEditor _richTextEditor = new();
        /// <summary>
        /// This class/style pair drives the message error text and the editor border.
        /// OnMessageChanged sets both values, while ValidateData sets them only to show the error.
        /// </summary>
        private string _richTextEditorErrorClass = HiddenClass;
        private string _richTextEditorErrorStyle;
        /// <summary>
        /// Category error pair: the class shows or hides the "category required" text, and the
        /// style is applied to every chip as a red border.
        /// </summary>
        private string _ticketCategoryErrorClass = HiddenClass;
        private string _ticketCategoryChipErrorStyle;
        private CytavanInput<string> _subjectInput;
        /// <summary>
        /// Read once when the component is created, from the UI culture in effect at that moment.
        /// </summary>
        private string _cultureString = CultureInfo.CurrentUICulture.Name;

        [Inject]
        private IStringLocalizer _localizer { get; init; }

        [Inject]
        private IGameClientService _gameClientService { get; init; }

        [Inject]
        private CytavanApiTicketClient _ticketService { get; init; }

        [Inject]
        private NavigationManager _navigation { get; init; }

        [Inject]
        private IJSRuntime _jsRuntime { get; init; }

        [CascadingParameter(Name = "CurrentUser")]
        public UserDto CurrentUser { get; set; }

        [Parameter]
        [SupplyParameterFromQuery(Name = "ticketType")]
        public string InitialTicketType { get; set; }

        [Parameter]
        [SupplyParameterFromQuery(Name = "gameId")]
        public long? InitialGameId { get; set; }

        /// <summary>
        /// Recomputed on each read, and each read runs ValidateData. Reading it therefore also
        /// switches on error visuals as a side effect.
        /// </summary>
        private bool _isDataValid => ValidateData();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Defaults notifications to on only for users with a confirmed email. Other users
            // never see the checkbox, so their value stays false.
            _model.ReceiveNotifications = CurrentUser.EmailConfirmed;

            // The second crumb has no link and is flagged disabled, so it shows the current page
            // as plain text while the first crumb links back to the ticket list.
            _ticketBreadcrumbItems =
            [
                new BreadcrumbItem((string)_localizer["support_header_text"], "/support/tickets", false),
                new BreadcrumbItem((string)_localizer["supportnewticket_title"], null, true)
            ];

            // Turns a bare "en" into "en-001". Names that already carry a region, such as "en-US",
            // are left unchanged.
            if (_cultureString.Equals("en", StringComparison.InvariantCultureIgnoreCase))
            {
                _cultureString += "-001";
            }

            // One chip per enum member, in the order Enum.GetValues returns them, which is the
            // order the chips are rendered in.
            foreach (TicketTypes type in Enum.GetValues<TicketTypes>())
            {
                _ticketTypes.Add(new TicketTypeChipModel(type));
            }

            // Parses the query value case-insensitively, so "game" and "Game" both work. A missing
            // or unknown name fails the parse and nothing is preselected.
            if (Enum.TryParse<TicketTypes>(InitialTicketType, true, out var initialTicketType))
            {
                // Enum.TryParse also accepts numeric strings. For example, "99" parses but matches
                // no chip, so this lookup keeps an undefined value out of the selection.
                var isValidTicketType =
                    _ticketTypes.FirstOrDefault(ticketType => ticketType.TicketType == initialTicketType);

                if (isValidTicketType is not null)
                {
                    _selectedTicketTypes = [isValidTicketType];
                    _model.TicketType = isValidTicketType.TicketType;
                }
            }

            // The game title is only pre-filled when the preselected category is Game and a gameId
            // was supplied. Otherwise the query gameId is ignored.
            if (_selectedTicketTypes.Any(ticketType => ticketType.TicketType == TicketTypes.Game))
            {
                if (InitialGameId is not null)
                {
                    var result = await _gameClientService.GetGameDetailsAsync(InitialGameId.Value);

                    // If the lookup returns null, the title stays null and the user must pick a
                    // game in the autocomplete.
                    _model.GameTitle = result?.Name;
                }
            }
        }

        /// <summary>
        /// Runs when the send button is clicked. It first forces the subject and game fields to
        /// validate so their required errors appear even if the user never touched them. It then
        /// applies ValidateData, trims fields that do not apply, posts the ticket and navigates.
        /// </summary>
        private async Task CreateNewTicketAsync()
        {
            if (_subjectInput is not null)
            {
                await _subjectInput.Validate();
            }

            // The autocomplete only exists when Game is selected, so it is validated only in that
            // case.
            if (_model.TicketType == TicketTypes.Game && _autocomplete is not null)
            {
                await _autocomplete.Validate();
            }

            // Reading _isDataValid here also lights up the message and category error visuals
            // before the method returns.
            if (!_isDataValid) return;

            // Clears a title left over from an earlier Game selection so it is not sent with
            // another category.
            if (_model.TicketType != TicketTypes.Game) _model.GameTitle = null;

            // An empty list is sent as null. A null list makes this comparison false and is left
            // unchanged.
            if (_model.FileAttachments?.Count == 0) _model.FileAttachments = null;

            var response = await _ticketService.CreateTicketAsync(_model);

            var id = response.Result;

            // A zero id is treated as "no ticket created", and the user is sent to the ticket list
            // instead of a details page.
            if (id == 0)
            {
                _navigation?.NavigateTo("/support/tickets");

                return;
            }

            // Example: id 42 with type Game navigates to
            // /support/ticket-details/42?ticket_type=Game.
            _navigation?.NavigateTo($"/support/ticket-details/{id}?ticket_type={_model.TicketType}");
        }

        /// <summary>
        /// Callback for the chips filter. Only the first selected chip counts, so the model holds
        /// one category even if several are passed.
        /// </summary>
        private void SetTicketType(IEnumerable<TicketTypeChipModel> ticketTypes)
        {
            _selectedTicketTypes = ticketTypes.ToList();
            // An empty selection falls back to the enum's default value, which this page treats as
            // "no category". For example, deselecting the only chip leads to default and shows the
            // error.
            _model.TicketType = _selectedTicketTypes.FirstOrDefault()?.TicketType ?? default(TicketTypes);

            if (_model.TicketType == default(TicketTypes))
            {
                // Showing the error clears the hiding class and gives every chip a red border. The
                // else branch reverses both.
                _ticketCategoryErrorClass = string.Empty;
                _ticketCategoryChipErrorStyle = "border: 1px solid var(--error-color);";
            }
            else
            {
                _ticketCategoryErrorClass = HiddenClass;
                _ticketCategoryChipErrorStyle = string.Empty;
            }
        }

        /// <summary>
        /// Callback for the editor's file list. Null clears the attachments. A non-empty list
        /// rebuilds them from scratch, replacing earlier ones. An empty list leaves the current
        /// attachments as they are.
        /// </summary>
        private async Task SetFileAttachmentsAsync(IEnumerable<IBrowserFile> _browserFiles)
        {
            if (_browserFiles is null)
            {
                _model.FileAttachments = null;

                return;
            }

            if (_browserFiles.Any())
            {
                // Starts a fresh list so each change reflects exactly the files passed in this
                // call.
                _model.FileAttachments = [];

                foreach (var file in _browserFiles)
                {
                    var attachment = await GetAttachmentDto(file);

                    // Files whose content type cannot be determined come back as null and are
                    // skipped without any message.
                    if (attachment is not null)
                    {
                        _model.FileAttachments.Add(attachment);
                    }
                }
                
                // Reports an upload event through the JS runtime once per non-empty file change,
                // after all files are read.
                await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategorySupport, MatomoEventConstants.EventActionUploadFiles);
            }
        }

        /// <summary>
        /// Turns a browser file into a DTO with base64 content. It returns null when the content
        /// type is blank and cannot be inferred from the file name.
        /// </summary>
        private static async Task<TicketAttachmentDto> GetAttachmentDto(IBrowserFile file)
        {
            var contentType = file.ContentType;

            if (string.IsNullOrWhiteSpace(contentType))
            {
                // Falls back to guessing the type from the file name. If that also fails, the file
                // is dropped.
                if(!MimeTypeHelper.TryGetMimeType(file.Name, out contentType))
                {
                    return null;
                }
            }

            // Buffers the whole file in memory before encoding. Base64 then grows it by a third,
            // for example 3 bytes become 4 characters.
            using var fileStream = new MemoryStream();

            // The size limit is passed to OpenReadStream, which throws for larger files. The
            // exception propagates out of SetFileAttachmentsAsync.
            await file.OpenReadStream(TicketConstants.MaxAttachmentSize).CopyToAsync(fileStream);

            return new TicketAttachmentDto
            {
                ContentType = contentType,
                FileName = file.Name,
                FileContent = Convert.ToBase64String(fileStream.ToArray())
            };
        }

        /// <summary>
        /// Search function for the game autocomplete: it queries by title, sorted by top games, and
        /// returns only the names.
        /// </summary>
        private async Task<IEnumerable<string>> SearchGameAsync(string title)
        {
            var result = await _gameClientService.GameSearchAsync(
                _jsRuntime,
                title,
                null,
                null, GameSearchSort.TopGames);

            // OfType<string> drops games whose name is null, so the dropdown never shows empty
            // entries.
            return result.Select(game => game.Name).OfType<string>();
        }

        /// <summary>
        /// Editor callback that stores the text and updates the error visuals on every change.
        /// Unlike ValidateData, it also hides them again once the content becomes valid.
        /// </summary>
        private void OnMessageChanged(string message)
        {
            _model.Content = message;

            // Content equal to TicketConstants.InvalidTicketContent is treated the same as empty.
            if (string.IsNullOrWhiteSpace(_model.Content) ||
                _model.Content == TicketConstants.InvalidTicketContent)
            {
                _richTextEditorErrorStyle = $"border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
                _richTextEditorErrorClass = string.Empty;

                return;
            }

            _richTextEditorErrorStyle = string.Empty;
            _richTextEditorErrorClass = HiddenClass;
        }

        /// <summary>
        /// Returns whether the form can be submitted. The first two blocks only ever switch error
        /// visuals on; hiding them is left to OnMessageChanged and SetTicketType.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(_model.Content) ||
                _model.Content == TicketConstants.InvalidTicketContent)
            {
                _richTextEditorErrorStyle = $"border: 1px solid var(--error-color); border-radius: var(--default-border-radius);";
                _richTextEditorErrorClass = string.Empty;
            }

            if (_model.TicketType == default(TicketTypes))
            {
                _ticketCategoryErrorClass = string.Empty;
                _ticketCategoryChipErrorStyle = "border: 1px solid var(--error-color);";
            }

            // Also rejects a subject that is empty or whitespace, an editor reporting HasError,
            // and content made of just an empty paragraph holding a line break, which passes the
            // whitespace check. These cases set no visuals here.
            if (string.IsNullOrWhiteSpace(_model.Content) ||
                _model.TicketType == default(TicketTypes) ||
                _model.Content == "<p><br></p>" ||
                string.IsNullOrWhiteSpace(_model.Subject) ||
                _richTextEditor.HasError)
                    return false;

            // The game title is required only for Game tickets. Other categories pass without it.
            if (_model.TicketType == TicketTypes.Game && string.IsNullOrWhiteSpace(_model.GameTitle))
                return false;

            return true;
        }

        /// <summary>
        /// Renders the window title, heading, help links, breadcrumbs and the form. The sequence
        /// numbers are fixed per source position so Blazor's diff can match elements between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MauiPageTitle>(0);
            builder.AddComponentParameter(1, "WindowTitle", $"{_localizer["support_header_text"]} : {_localizer["support_new_ticket_breadcrumb_lbl_text"]}");
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "support-new-ticket-container");

            builder.OpenComponent<CytavanPlainText>(4);
            builder.AddComponentParameter(5, "Typo", Typo.h2);
            builder.AddComponentParameter(6, "Class", "support-new-ticket-container__page-title");
            builder.AddAttribute(7, "ChildContent", LocalizedText("supportnewticket_title"));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(8);
            builder.AddComponentParameter(9, "Elevation", 0);
            builder.AddComponentParameter(10, "Class", "pa-2 support-new-ticket-container__support-help-box");
            builder.AddAttribute(11, "ChildContent", new RenderFragment(BuildHelpBox));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(12);
            // The crumb list is built once in OnInitializedAsync and reused on every render.
            builder.AddComponentParameter(13, "Items", _ticketBreadcrumbItems);
            builder.AddComponentParameter(14, "Class", "support-new-ticket-container__hierarchy");
            // Each crumb renders as a link with bold text. The disabled crumb has a null Href.
            builder.AddAttribute(15, "ItemTemplate", (RenderFragment<BreadcrumbItem>)(item => link =>
            {
                link.OpenComponent<MudLink>(0);
                link.AddComponentParameter(1, "Href", item.Href);
                link.AddComponentParameter(2, "Typo", Typo.subtitle1);
                link.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(0, "b");
                    text.AddContent(1, item.Text);
                    text.CloseElement();
                }));
                link.CloseComponent();
            }));
            builder.AddAttribute(16, "SeparatorTemplate", (RenderFragment)(separator =>
            {
                separator.OpenComponent<MudIcon>(0);
                separator.AddComponentParameter(1, "Icon", "client-breadcrumb-separator-arrow-icon");
                separator.AddComponentParameter(2, "Size", Size.Small);
                separator.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudForm>(17);
            builder.AddComponentParameter(18, "Model", _model);
            // Zero delay makes MudForm validate field changes immediately.
            builder.AddComponentParameter(19, "ValidationDelay", 0);
            builder.AddAttribute(20, "ChildContent", new RenderFragment(BuildForm));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Two half-width grid items, each linking to another support page.
        /// </summary>
        private void BuildHelpBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                // The second argument acts as a region sequence. OpenRegion in BuildHelpLink gives
                // each call its own sequence space, so both calls can reuse the same inner
                // numbers.
                BuildHelpLink(grid, 0, "/support", "support_faq_lbl_text", null);
                BuildHelpLink(grid, 1, "/support/tickets", "support_header_text", "support-new-ticket-container__support-help-box__first-child");
            }));
            builder.CloseComponent();
        }

        private void BuildHelpLink(RenderTreeBuilder builder, int sequence, string href, string textKey, string cssClass)
        {
            // The region keeps the fixed inner sequence numbers 0 to 5 distinct per call when this
            // helper runs more than once in the same parent.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 6);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(0, "a");
                item.AddAttribute(1, "href", href);
                item.OpenComponent<CytavanPlainText>(2);
                item.AddComponentParameter(3, "Typo", Typo.inherit);
                // The Class parameter is only added when a class is given. Sequence 4 is simply
                // skipped otherwise, which the diff allows.
                if (cssClass is not null)
                {
                    item.AddComponentParameter(4, "Class", cssClass);
                }
                item.AddAttribute(5, "ChildContent", BoldText(textKey));
                item.CloseComponent();
                item.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lays out the form as two titled panels: category chips first, then the message section.
        /// </summary>
        private void BuildForm(RenderTreeBuilder form)
        {
            form.OpenComponent<CytavanPlainText>(0);
            form.AddComponentParameter(1, "Typo", Typo.h3);
            form.AddComponentParameter(2, "Class", "support-new-ticket-container__subtitle");
            form.AddAttribute(3, "ChildContent", LocalizedText("supportnewticket_category_text"));
            form.CloseComponent();

            form.OpenComponent<MudPaper>(4);
            form.AddComponentParameter(5, "Elevation", 0);
            form.AddComponentParameter(6, "Class", "support-new-ticket-container__form-category-content");
            form.AddAttribute(7, "ChildContent", new RenderFragment(BuildCategoryContent));
            form.CloseComponent();

            form.OpenComponent<CytavanPlainText>(8);
            form.AddComponentParameter(9, "Typo", Typo.h3);
            form.AddComponentParameter(10, "Class", "support-new-ticket-container__subtitle");
            form.AddAttribute(11, "ChildContent", LocalizedText("supportnewticket_message_text"));
            form.CloseComponent();

            form.OpenComponent<MudPaper>(12);
            form.AddComponentParameter(13, "Elevation", 0);
            form.AddComponentParameter(14, "Class", "support-new-ticket-container__form-message-content");
            form.AddAttribute(15, "ChildContent", new RenderFragment(BuildMessageContent));
            form.CloseComponent();
        }

        /// <summary>
        /// Renders the category chips and the "category required" text. Both read the error fields
        /// set by SetTicketType and ValidateData.
        /// </summary>
        private void BuildCategoryContent(RenderTreeBuilder content)
        {
            content.OpenComponent<CytavanChipsFilter<TicketTypeChipModel>>(0);
            content.AddComponentParameter(1, "Values", (IEnumerable<TicketTypeChipModel>)_ticketTypes);
            content.AddComponentParameter(2, "Selected", _selectedTicketTypes);
            content.AddComponentParameter(3, "OnSelectedChanged", EventCallback.Factory.Create<IEnumerable<TicketTypeChipModel>>(this, SetTicketType));
            content.AddComponentParameter(4, "Class", "d-flex");
            content.AddAttribute(5, "Chip", (RenderFragment<ChipFilterItem<TicketTypeChipModel>>)(chip => chipBuilder =>
            {
                chipBuilder.OpenComponent<CytavanChip>(0);
                chipBuilder.AddComponentParameter(1, "Value", chip.Item);
                // The icon class is the lower-cased enum name; for example, Game gives "game".
                chipBuilder.AddComponentParameter(2, "IconClass", chip.Item.TicketType.ToString().ToLower());
                chipBuilder.AddComponentParameter(3, "ChipStyles", _ticketCategoryChipErrorStyle);
                // The label key is built from the enum name; for example, Game looks up
                // "SupportCategoryGame".
                chipBuilder.AddComponentParameter(4, "Text", (string)_localizer[$"SupportCategory{chip.Item.TicketType}"]);
                chipBuilder.AddComponentParameter(5, "IsTabbable", true);
                // Clicking a chip forwards the add or remove flag and the chip's item to the
                // filter instance captured below, rather than changing the selection here.
                chipBuilder.AddComponentParameter(6, "OnSelected", EventCallback.Factory.Create<bool>(this,
                    new Func<bool, Task>(add => _cytavanChipsFilter.OnSelected(Array.Empty<object>(), add, chip.Item))));
                chipBuilder.CloseComponent();
            }));
            content.AddComponentReferenceCapture(6, component => _cytavanChipsFilter = (CytavanChipsFilter<TicketTypeChipModel>)component);
            content.CloseComponent();

            content.OpenComponent<CytavanPlainText>(7);
            // With _ticketCategoryErrorClass empty, the hiding class is dropped and the message
            // shows.
            content.AddComponentParameter(8, "Class", "support-new-ticket-container__error-message mt-2 " + _ticketCategoryErrorClass);
            content.AddAttribute(9, "ChildContent", BoldText("supportnewticket_category_required_text"));
            content.CloseComponent();
        }

        /// <summary>
        /// Renders the game picker (Game only), subject, message editor, error text, the
        /// notification checkbox and the buttons. Numbering resumes at 24 after the Game block, so
        /// the later elements keep stable sequences whether or not that block is rendered.
        /// </summary>
        private void BuildMessageContent(RenderTreeBuilder content)
        {
            if (_model.TicketType == TicketTypes.Game)
            {
                content.OpenComponent<CytavanPlainText>(0);
                content.AddComponentParameter(1, "Class", "support-new-ticket-container__form-message-content__games-label");
                content.AddAttribute(2, "ChildContent", LocalizedText("supportnewticket_gamename_text"));
                content.CloseComponent();

                content.OpenElement(3, "div");
                content.AddAttribute(4, "class", "search-bar-wrapper");
                content.OpenComponent<MudAutocomplete<string>>(5);
                content.AddComponentParameter(6, "Placeholder", (string)_localizer["supportnewticket_enter_game_text"]);
                // Adapts SearchGameAsync to the autocomplete's two-argument search signature.
                content.AddComponentParameter(7, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<string>>>((value, _) => SearchGameAsync(value)));
                content.AddComponentParameter(8, "IconSize", Size.Large);
                content.AddComponentParameter(9, "Adornment", Adornment.Start);
                content.AddComponentParameter(10, "AdornmentIcon", "client");
                content.AddComponentParameter(11, "ShowProgressIndicator", true);
                content.AddComponentParameter(12, "Variant", Variant.Outlined);
                content.AddComponentParameter(13, "DebounceInterval", 250);
                // Caps the number of dropdown entries shown from one search.
                content.AddComponentParameter(14, "MaxItems", (int?)GameExploreConstants.SearchResultOverflowClipSize);
                content.AddComponentParameter(15, "Class", "support-games-list");
                content.AddComponentParameter(16, "Required", true);
                content.AddComponentParameter(17, "RequiredError", (string)_localizer["supportnewticket_gamename_required_text"]);
                content.AddComponentParameter(18, "Immediate", true);
                content.AddComponentParameter(19, "Value", _model.GameTitle);
                // Writes each chosen or typed title straight into the model. Immediate makes this
                // happen on input rather than on blur.
                content.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.GameTitle = value));
                content.AddAttribute(21, "ItemTemplate", (RenderFragment<string>)(title => item =>
                {
                    item.OpenComponent<CytavanPlainText>(0);
                    item.AddComponentParameter(1, "Class", "cytavan-dropdown-item");
                    item.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
                    item.CloseComponent();
                }));
                content.AddComponentReferenceCapture(22, component => _autocomplete = (MudAutocomplete<string>)component);
                content.CloseComponent();
                content.AddMarkupContent(23, "<div class=\"client-search-icon\"></div>");
                content.CloseElement();
            }

            content.OpenComponent<CytavanInput<string>>(24);
            content.AddComponentParameter(25, "Label", (string)_localizer["general_subject_lbl_text"]);
            content.AddComponentParameter(26, "Placeholder", (string)_localizer["supportnewticket_enter_subject_text"]);
            content.AddComponentParameter(27, "Required", true);
            content.AddComponentParameter(28, "RequiredError", (string)_localizer["supportnewticket_subject_required_text"]);
            content.AddComponentParameter(29, "Immediate", true);
            // The subject length is limited in the input. ValidateData checks only that the
            // subject is not blank.
            content.AddComponentParameter(30, "MaxLength", TicketConstants.MaxSubjectLength);
            content.AddComponentParameter(31, "Value", _model.Subject);
            content.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Subject = value));
            content.AddComponentReferenceCapture(33, component => _subjectInput = (CytavanInput<string>)component);
            content.CloseComponent();

            content.OpenComponent<CytavanPlainText>(34);
            content.AddComponentParameter(35, "Class", "support-new-ticket-container__form-message-content__message-label");
            content.AddAttribute(36, "ChildContent", LocalizedText("supportnewticket_message_text"));
            content.CloseComponent();

            content.OpenComponent<CytavanRichTextEditor>(37);
            content.AddComponentParameter(38, "Value", _model.Content);
            // The border style comes from the error fields, so an invalid message shows a red
            // outline around the editor.
            content.AddComponentParameter(39, "Style", _richTextEditorErrorStyle);
            content.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, OnMessageChanged));
            // File changes are routed through SetFileAttachmentsAsync, so attachments are read and
            // encoded as soon as they are picked, not at submit time.
            content.AddComponentParameter(41, "FilesChanged", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this,
                new Func<IReadOnlyList<IBrowserFile>, Task>(SetFileAttachmentsAsync)));
            content.AddComponentParameter(42, "MaxFileSize", TicketConstants.MaxAttachmentSize);
            content.AddComponentParameter(43, "MaximumFileCount", TicketConstants.MaxNumberOfAttachments);
            content.AddComponentReferenceCapture(44, component => _richTextEditor = (CytavanRichTextEditor)component);
            content.CloseComponent();

            content.OpenComponent<CytavanPlainText>(45);
            content.AddComponentParameter(46, "Typo", Typo.button);
            content.AddComponentParameter(47, "Class", "support-new-ticket-container__error-message " + _richTextEditorErrorClass);
            content.AddAttribute(48, "ChildContent", BoldText("supportnewticket_message_required_text"));
            content.CloseComponent();

            content.OpenElement(49, "div");
            content.AddAttribute(50, "class", "support-new-ticket-container__form-message-content__btns");

            // The checkbox is shown only to users with a confirmed email, matching the default set
            // in OnInitializedAsync.
            if (CurrentUser.EmailConfirmed)
            {
                content.OpenComponent<MudCheckBox<bool>>(51);
                content.AddComponentParameter(52, "Label", (string)_localizer["ticket_notifications_checkmark_text"]);
                content.AddComponentParameter(53, "Class", "email-checkbox");
                content.AddComponentParameter(54, "Size", Size.Small);
                content.AddComponentParameter(55, "Value", _model.ReceiveNotifications);
                content.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.ReceiveNotifications = value));
                content.CloseComponent();
            }

            content.OpenElement(57, "div");
            content.AddAttribute(58, "class", "d-flex flex-row align-center");

            content.OpenComponent<CytavanButton>(59);
            content.AddComponentParameter(60, "Text", (string)_localizer["general_back_btn"]);
            content.AddComponentParameter(61, "TextColor", "var(--tertiary-btn-color)");
            content.AddComponentParameter(62, "Variant", Variant.Outlined);
            // The back button discards the draft and goes to the ticket list without any
            // confirmation.
            content.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigation.NavigateTo("/support/tickets")));
            content.AddComponentParameter(64, "Class", "mr-2");
            content.CloseComponent();

            content.OpenComponent<CytavanButton>(65);
            content.AddComponentParameter(66, "Text", (string)_localizer["general_send_btn"]);
            content.AddComponentParameter(67, "TextColor", "var(--primary-btn-color)");
            content.AddComponentParameter(68, "Color", Color.Primary);
            content.AddComponentParameter(69, "Variant", Variant.Filled);
            // The send button runs CreateNewTicketAsync, which may stay on the page if validation
            // fails.
            content.AddComponentParameter(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewTicketAsync));
            content.AddComponentParameter(71, "Class", "ml-2");
            content.CloseComponent();

            content.CloseElement();
            content.CloseElement();
        }

        /// <summary>
        /// Returns a fragment that looks up the key at render time, so the text follows the
        /// localizer each time it renders.
        /// </summary>
        private RenderFragment LocalizedText(string key) => builder =>
            builder.AddContent(0, (string)_localizer[key]);

        /// <summary>
        /// Same lookup as LocalizedText, wrapped in a b element; it is used for the error messages
        /// and help links.
        /// </summary>
        private RenderFragment BoldText(string key) => builder =>
        {
            builder.OpenElement(0, "b");
            builder.AddContent(1, (string)_localizer[key]);
            builder.CloseElement();
        };
    }
}
