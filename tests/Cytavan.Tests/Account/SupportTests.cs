using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Cytavan.ApiServer;
using Cytavan.Client.Data;
using Cytavan.Client.Pages.SupportPages;
using Cytavan.Client.Services.Authentication;
using Cytavan.FrontendComponents.Components;
using Cytavan.Models.Enums;
using Cytavan.Models.Ticket;
using Cytavan.Models.User;
using Cytavan.Tests.Client;
using Cytavan.Tests.FrontendComponents;

namespace Cytavan.Tests.Account;

/// <summary>FAQ, new ticket, ticket details and the ticket rules, against the API stand-in.</summary>
public class SupportTests : ClientTestContext
{
    private async Task<UserDto> SignIn(string user, string password)
    {
        await Services.GetRequiredService<CytavanClientAuthenticationStateProvider>().LoginAsync("hw-support", user, password);
        // Each sign-in renders a popover provider, which the chips, the autocomplete and the
        // editor may need.
        Render<MudBlazor.MudPopoverProvider>();
        return CytavanClientAuthenticationStateProvider.CurrentUser!;
    }

    [Fact]
    public async Task Faq_shows_one_panel_per_header_with_its_own_text()
    {
        // This is registered before SignIn, because its first service lookup builds the provider
        // and bUnit then takes no more registrations.
        Services.AddSingleton<IStringLocalizer>(new FaqLocalizer());
        await SignIn("demo", "Cytavan#Demo1");
        var page = Render<Faq>();
        // The localizer lists two header keys, so the page must build exactly two panels.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".faq .mud-expand-panel").Count));
        // The second panel shows header 2, so each panel uses its own index and not the first
        // one's text.
        Assert.Contains("client_faq_how_to_header_2", page.FindAll(".faq .mud-expand-panel")[1].TextContent);
    }

    [Fact]
    public async Task New_ticket_with_an_attachment_is_filed_and_opened()
    {
        var user = await SignIn("demo", "Cytavan#Demo1");
        var page = Render<SupportNewTicket>(p => p.Add(x => x.CurrentUser, user));
        // Category chips show their resource key; Single fails if a category appears twice.
        page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("SupportCategoryPayment")).Click();
        page.FindComponent<CytavanInput<string>>().Find("input").Input("Refund please");
        var editor = page.FindComponent<CytavanRichTextEditor>();
        await page.InvokeAsync(() => editor.Instance.CallbackOnHtmlContentTextChange("<p>Charged twice.</p>"));
        // The last InputFile of the editor takes the attachment.
        editor.FindComponents<InputFile>()[^1].UploadFiles(InputFileContent.CreateFromText("log line", "client.log"));
        // The last button on the page submits the ticket.
        page.FindAll("button").Last().Click();

        var nav = Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.Contains("/support/ticket-details/", nav.Uri));
        // The id is the last path segment before the query, so
        // ".../support/ticket-details/42?ticket_type=Client" gives 42.
        var id = long.Parse(nav.Uri.Split('/').Last().Split('?')[0]);
        var ticket = (await Services.GetRequiredService<CytavanApiTicketClient>().GetConversationAsync(id)).Result;
        Assert.Equal("Refund please", ticket.Subject);
        // The attachment belongs to the first comment, the one the ticket was opened with.
        Assert.Equal("client.log", ticket.TicketComments[0].TicketCommentAttachments.Single().FileName);
    }

    [Fact]
    public async Task A_game_ticket_searches_the_games_by_name()
    {
        var user = await SignIn("demo", "Cytavan#Demo1");
        var page = Render<SupportNewTicket>(p => p.Add(x => x.CurrentUser, user));
        page.FindAll(".mud-chip").Single(c => c.TextContent.Contains("SupportCategoryGame")).Click();
        var search = page.FindComponent<MudBlazor.MudAutocomplete<string>>().Instance.SearchFunc;
        // Only the seeded game whose name contains "Neon" is offered.
        Assert.Equal(["Neon Drift"], await search("Neon", CancellationToken.None));
    }

    [Fact]
    public async Task Ticket_details_show_the_conversation()
    {
        var user = await SignIn("demo", "Cytavan#Demo1");
        var tickets = Services.GetRequiredService<CytavanApiTicketClient>();
        var id = (await tickets.CreateTicketAsync(new TicketCreateDto { TicketType = TicketTypes.Client, Subject = "Crash", Content = "<p>On start.</p>" })).Result;
        // The address carries ticket_type, which is not passed as a component parameter, so it is
        // set before rendering.
        Services.GetRequiredService<NavigationManager>().NavigateTo($"/support/ticket-details/{id}?ticket_type=Client");
        var page = Render<SupportTicketDetail>(p => p.Add(x => x.TicketId, id).Add(x => x.CurrentUser, user));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindComponents<Cytavan.Client.Data.Components.Support.TicketCommentClient>().Count));
    }

    [Fact]
    public async Task A_ticket_is_its_authors_only_and_a_closed_one_takes_no_comment()
    {
        await SignIn("demo", "Cytavan#Demo1");
        var tickets = Services.GetRequiredService<CytavanApiTicketClient>();
        var id = (await tickets.CreateTicketAsync(new TicketCreateDto { TicketType = TicketTypes.Website, Subject = "Mine", Content = "<p>x</p>" })).Result;

        await SignIn("kai", "Cytavan#Kai3");
        // Another user neither sees the ticket in the overview nor can open its conversation.
        Assert.DoesNotContain((await tickets.GetTicketOverviewAsync()).Result, t => t.TicketId == id);
        await Assert.ThrowsAnyAsync<ApiException>(() => tickets.GetConversationAsync(id));

        // The test signs back in as the author, so the next rejection comes from the closed state
        // and not from authorship.
        await SignIn("demo", "Cytavan#Demo1");
        // The store closes the ticket directly, as an answer with close set.
        ApiServerFixture.Store.AnswerTicket(id, "<p>Solved.</p>", close: true);
        await Assert.ThrowsAnyAsync<ApiException>(() => tickets.AnswerTicketAsync(id, new() { Content = "<p>One more.</p>" }));
    }

    /// <summary>
    /// Only GetAllStrings is given: two header and content pairs whose values are their keys.
    /// </summary>
    private sealed class FaqLocalizer : KeyLocalizer, IStringLocalizer
    {
        IEnumerable<LocalizedString> IStringLocalizer.GetAllStrings(bool includeParentCultures) =>
            new[] { "client_faq_how_to_header_1", "client_faq_how_to_content_1", "client_faq_how_to_header_2", "client_faq_how_to_content_2" }
                .Select(k => new LocalizedString(k, k));
    }
}
