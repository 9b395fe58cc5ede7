/*
 * Renders one support-ticket comment inside a flat MudPaper: author avatar, name, account-type
 * badge, the comment HTML in a read-only editor, downloadable attachments and the entry date.
 * BuildRenderTree only creates the paper and hands it BuildPaperContent as child content, and that
 * method does the real work from Model. When FirstCommentModel is also set, the content gains a
 * first-comment class and a chip showing the ticket type. Most class names are built from
 * Model.ParentCssClass, so the parent chooses the prefix the styles depend on.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;
using Cytavan.Client.Data.Objects;
using Cytavan.FrontendComponents;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Chips;
using Cytavan.FrontendComponents.ComponentsModels;
using Cytavan.FrontendComponents.Services;
using Cytavan.Models;
using Cytavan.Models.Enums;
using Cytavan.Models.Ticket;

namespace Cytavan.Client.Data.Components.Support;

public class TicketCommentClient : ComponentBase
{
    /// <summary>
    /// Scope attribute added to each rendered element and repeated literally in the inline markup
    /// strings. Both places must match.
    /// </summary>
    private const string CssScope = "b-lk8s1r9f2r";

    [Parameter]
    public TicketCommentViewClientModel Model { get; set; }

    [Parameter]
    public FirstTicketCommentViewClientModel FirstCommentModel { get; set; }

    // Property
    #region Injects

    [Inject]
    public FileService FileService { get; set; }
    
    [Inject]
    private IStringLocalizer _localizer { get; init; }

    #endregion

    // Functions
    #region OnEvent

    private static async Task DownloadFileAsync(string fileUrl)
    {
        // Asks the platform, through the MAUI Browser API, to open the URL in a browser.
        await Browser.OpenAsync(fileUrl);
    }
    
    #endregion

    #region Getter

    /// <summary>
    /// Maps the three known account types to localized names. Any other value throws
    /// ArgumentOutOfRangeException during rendering, so a new AccountTypes member needs a case
    /// here.
    /// </summary>
    private string GetAccountTypeDisplayName(AccountTypes accountType) =>
        accountType switch
        {
            AccountTypes.Team => _localizer["AccountTypes.Team"],
            AccountTypes.Free => _localizer["AccountTypes.Free"],
            AccountTypes.Premium => _localizer["AccountTypes.Premium"],
            _ => throw new ArgumentOutOfRangeException(nameof(accountType)),
        };

    #endregion

    #region Render

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        // The parent prefix drives the class names. For example, ParentCssClass "ticket" gives
        // "mt-3 ticket" here, and "ticket__main-content" and "ticket__date pt-2" further down.
        builder.AddComponentParameter(2, "Class", "mt-3 " + Model.ParentCssClass);
        // The method group becomes a RenderFragment, so BuildPaperContent runs with the paper's
        // builder whenever MudPaper renders its children.
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildPaperContent);
        builder.CloseComponent();
    }

    private void BuildPaperContent(RenderTreeBuilder builder)
    {
        var parentCssClass = Model.ParentCssClass;

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", parentCssClass + "__main-content");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "div");
        // The wrapper div is always rendered, and only its class depends on FirstCommentModel, so
        // the tree shape is the same either way.
        builder.AddAttribute(8, "class", FirstCommentModel != null ? parentCssClass + "__main-content__first-comment" : "");
        builder.AddAttribute(9, CssScope);

        if (FirstCommentModel != null)
        {
            var ticketType = FirstCommentModel.TicketType;
            builder.OpenComponent<CytavanChip>(10);
            builder.AddComponentParameter(11, "Value", new TicketTypeChipModel(ticketType));
            // Both values come from the enum name. A member named Abc would give icon class "abc"
            // and localizer key "SupportCategoryAbc".
            builder.AddComponentParameter(12, "IconClass", ticketType.ToString().ToLower() ?? "");
            builder.AddComponentParameter(13, "Text", (string)_localizer[$"SupportCategory{ticketType}"]);
            // Disabled and not tabbable, so the chip is display-only.
            builder.AddComponentParameter(14, "IsDisabled", true);
            builder.AddComponentParameter(15, "IsTabbable", false);
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex flex-row align-center");
        builder.AddAttribute(18, CssScope);

        builder.OpenComponent<UserAvatar>(19);
        builder.AddComponentParameter(20, "AvatarUri", Model.AvatarUri);
        builder.AddComponentParameter(21, "AvatarFrameUri", Model.AvatarFrameUri);
        builder.AddComponentParameter(22, "SizeInPixels", 48d);
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\r\n                ");

        builder.OpenComponent<CytavanPlainText>(24);
        builder.AddComponentParameter(25, "Class", "d-block ml-4");
        builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(nameBuilder =>
        {
            nameBuilder.OpenElement(27, "b");
            nameBuilder.AddAttribute(28, CssScope);
            nameBuilder.AddContent(29, Model.Username);
            nameBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(30, "\r\n                ");

        builder.OpenElement(31, "div");
        // The badge class is "account-state " plus the lowercased enum name, so Premium gives
        // "account-state premium". The badge text comes from GetAccountTypeDisplayName.
        builder.AddAttribute(32, "class", "account-state " + Model.AccountType.ToString().ToLower());
        builder.AddAttribute(33, CssScope);
        builder.AddContent(34, GetAccountTypeDisplayName(Model.AccountType));
        builder.CloseElement();

        builder.CloseElement();
        // Closes the avatar row and then the first-comment wrapper. The editor and attachments
        // that follow stay inside the main-content div.
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n\r\n        ");

        builder.OpenComponent<CytavanRichTextEditor>(36);
        builder.AddComponentParameter(37, "ReadOnly", true);
        // The stored HTML is shown read-only, so it cannot be edited here.
        builder.AddComponentParameter(38, "InitialHtmlString", Model.Content);
        builder.CloseComponent();

        if (Model.Attachments != null && Model.Attachments.Count > 0)
        {
            foreach (var attachment in Model.Attachments)
            {
                // Attachments whose URL is null, empty or whitespace are skipped, with neither an
                // entry nor a line break.
                if (string.IsNullOrWhiteSpace(attachment.FileUrl))
                    continue;

                builder.OpenElement(39, "div");
                // Each pass captures its own attachment, so a click opens that file's URL.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFileAsync(attachment.FileUrl)));
                builder.AddAttribute(41, "class", "support-ticket-container__ticket__main-content__file");
                builder.AddAttribute(42, CssScope);
                builder.AddMarkupContent(43, "<div class=\"support-ticket-container__ticket__main-content__file__attached-icon\" b-lk8s1r9f2r></div>\r\n                        ");
                builder.OpenComponent<CytavanPlainText>(44);
                builder.AddComponentParameter(45, "ChildContent", (RenderFragment)(fileBuilder => fileBuilder.AddContent(46, attachment.FileName)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(47, "\r\n                    <br b-lk8s1r9f2r>");
            }
        }

        // Closes main-content. The date block below is its sibling inside the paper.
        builder.CloseElement();
        builder.AddMarkupContent(48, "\r\n\r\n    ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", parentCssClass + "__date pt-2");
        builder.AddAttribute(51, CssScope);

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "d-flex flex-row align-center " + parentCssClass + "__date__content");
        builder.AddAttribute(54, CssScope);

        builder.OpenComponent<MudIcon>(55);
        builder.AddComponentParameter(56, "Icon", "calendar-icon");
        builder.AddComponentParameter(57, "Size", Size.Small);
        builder.AddComponentParameter(58, "Class", "mr-1");
        builder.CloseComponent();
        builder.AddMarkupContent(59, "\r\n            ");

        builder.OpenComponent<CytavanPlainText>(60);
        // ToShortDateString formats EntryDate in the current culture's short date format.
        builder.AddComponentParameter(61, "ChildContent", (RenderFragment)(dateBuilder => dateBuilder.AddContent(62, Model.EntryDate.ToShortDateString())));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
}
