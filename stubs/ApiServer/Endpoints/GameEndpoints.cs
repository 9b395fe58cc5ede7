using Microsoft.AspNetCore.Mvc;
using Cytavan.Client.Data;
using Cytavan.Models.Enums;
using Cytavan.Models.Statistics;
using Cytavan.Models.Vouchers;
using static Cytavan.ApiServer.ApiEndpoints;

namespace Cytavan.ApiServer;

/// <summary>Games: sync data, banners, cheats, guides, play statistics and surveys.</summary>
public static class GameEndpoints
{
    public static void MapGames(this WebApplication app)
    {
        app.MapGet(ApiRoutes.SyncData, (HttpContext ctx, ApiStore s) => Negotiate(ctx, s.SyncView()));
        app.MapGet(ApiRoutes.Banners, (HttpContext ctx, ApiStore s) => Auth(ctx, s, a =>
        {
            var target = s.View(a).AccountType switch { AccountTypes.Team => BannerTargetUsers.Team, AccountTypes.Free => BannerTargetUsers.Free, _ => BannerTargetUsers.Premium };
            return s.Banners.Where(b => (b.TargetUserType & target) != 0).ToList();
        }));
        app.MapGet(ApiRoutes.GameVersionCheats, (HttpContext ctx, ApiStore s, long id) => Auth(ctx, s, _ => Negotiate(ctx, s.Cheats(id))));
        app.MapGet(ApiRoutes.GuideDetails, (HttpContext ctx, ApiStore s, long id) => s.GuideDetails(id) is { } g ? Negotiate(ctx, g) : Results.NoContent());
        app.MapPost(ApiRoutes.GameStatistics, (HttpContext ctx, ApiStore s, List<GameStatUploadDto> body) => Auth(ctx, s, a => s.AddStatistics(a, body)));
        // The answer is the reward voucher; the stand-in holds none, so it has no code.
        app.MapPost(ApiRoutes.Survey, (HttpContext ctx, ApiStore s, long id, [FromBody] string body) => Auth(ctx, s, a =>
        {
            s.SubmitSurvey(a, id, body);
            return new VoucherDto();
        }));
    }
}
