using System.Text.Json.Serialization;
using Cytavan.Client.Data;
using Cytavan.Models.Achievements;
using Cytavan.Models.Ticket;
using static Cytavan.ApiServer.ApiEndpoints;

namespace Cytavan.ApiServer;

/// <summary>Account deletion and avatar, notifications, achievements, support tickets.</summary>
public static class AccountEndpoints
{
    private record TicketAnswer([property: JsonPropertyName("content")] string? Content, [property: JsonPropertyName("file_attachments")] List<TicketAttachmentDto>? FileAttachments);

    public static void MapAccountArea(this WebApplication app)
    {
        app.MapDelete(ApiRoutes.User, (HttpContext ctx, ApiStore s) => Auth(ctx, s, s.Delete));
        app.MapGet(ApiRoutes.UserAvatar, (ApiStore s, string id) => s.ByAvatarKey(id)?.Avatar is { } image ? Results.Bytes(image, "image/png") : Results.NotFound());

        app.MapGet(ApiRoutes.UserNotifications, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => s.Notifications(a)));
        app.MapGet(ApiRoutes.UserAchievements, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => s.Achievements(a)));
        app.MapPost(ApiRoutes.UserAchievementsNotified, (HttpContext ctx, ApiStore s, List<long> body) => Auth(ctx, s, a => s.AchievementsNotified(a, body)));
        app.MapPost(ApiRoutes.UserAchievementSelect, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.SelectAchievement(a, id)));
        app.MapPost(ApiRoutes.UserAchievementUnlock, (HttpContext ctx, ApiStore s, UnlockAchievementDto body) => Auth(ctx, s, a => s.UnlockAchievement(a, body)));

        app.MapGet(ApiRoutes.Tickets, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a => s.Tickets(a)));
        app.MapGet(ApiRoutes.Ticket, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, a => s.Ticket(a, id)));
        app.MapPost(ApiRoutes.Tickets, (HttpContext ctx, ApiStore s, TicketCreateDto body) => Auth(ctx, s, a => s.CreateTicket(a, body)));
        app.MapPost(ApiRoutes.TicketAnswers, (HttpContext ctx, ApiStore s, long id, TicketAnswer body) => Auth(ctx, s, a => s.CommentTicket(a, id, body.Content, body.FileAttachments)));
        app.MapGet(ApiRoutes.TicketAttachment, (ApiStore s, string id) => s.TicketFile(id) is { } f ? Results.File(f.Data, f.Type, f.Name) : Results.NotFound());
    }
}
