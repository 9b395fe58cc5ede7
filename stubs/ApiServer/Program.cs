// Stands in for the Cytavan backend API and its notification hub: in-memory state seeded from seed.json.
using MessagePack;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Cytavan.ApiServer;
using Cytavan.Client.Data;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Hardware;
using Cytavan.Models.User;

ApiEndpoints.Create(args).Run();

namespace Cytavan.ApiServer
{
    public static class ApiEndpoints
    {
        internal static Account? Caller(HttpContext ctx, ApiStore store)
        {
            var auth = ctx.Request.Headers.Authorization.ToString();
            return store.ByToken(auth.StartsWith("Bearer ") ? auth[7..] : ctx.Request.Query["access_token"].ToString());
        }

        private static IResult Authorized(HttpContext ctx, ApiStore store, Func<Account, IResult> action) =>
            Caller(ctx, store) is { } account ? action(account) : Results.Unauthorized();

        /// <summary>The caller's action; its value is the JSON answer (none for null), an IResult is answered as is.</summary>
        internal static IResult Auth(HttpContext ctx, ApiStore store, Func<Account, object?> action) =>
            Authorized(ctx, store, a => action(a) switch { IResult r => r, null => Results.Ok(), var value => Results.Ok(value) });

        internal static IResult Auth(HttpContext ctx, ApiStore store, Action<Account> action) => Auth(ctx, store, a => { action(a); return null; });

        private static UserDto View(HttpContext ctx, ApiStore store, Account account)
        {
            var user = store.View(account);
            user.UserProfileDownloadLink = account.Profile == null ? null
                : $"{ctx.Request.Scheme}://{ctx.Request.Host}/{ApiRoutes.UserProfileDownload.Replace("{id}", account.ProfileKey)}";
            return user;
        }

        /// <summary>MessagePack when the caller accepts it, JSON otherwise.</summary>
        internal static IResult Negotiate<T>(HttpContext ctx, T value) =>
            ctx.Request.Headers.Accept.ToString().Contains("application/x-msgpack")
                ? Results.Bytes(MessagePackSerializer.Serialize(value), "application/x-msgpack")
                : Results.Ok(value);

        /// <summary>The server on --urls (default http://127.0.0.1:5080), over the given store or one loaded from seed.json.</summary>
        public static WebApplication Create(string[] args, ApiStore? store = null)
        {
            // Content root is the build output, which holds seed.json and wwwroot (e.g. the updater's appcast).
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSingleton(store ?? ApiStore.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            builder.Services.AddSignalR().AddMessagePackProtocol();
            var app = builder.Build();
            var log = app.Logger;
            var hub = app.Services.GetRequiredService<IHubContext<NotificationHub>>();
            app.Services.GetRequiredService<ApiStore>().Pushed += (userId, method) => _ = hub.Clients.Group(NotificationHub.Group(userId)).SendAsync(method);
            // A new appcast (the updater's feed, under wwwroot) is a release: every connected client is told once, as the backend
            // does; one write raises several events, so they are told half a second after the last.
            var appcast = new FileSystemWatcher(Path.Combine(AppContext.BaseDirectory, "wwwroot", "auto-updater"), "appcast.xml") { EnableRaisingEvents = true };
            var release = new Timer(_ => hub.Clients.All.SendAsync("ClientUpdateAvailable"));
            appcast.Changed += (_, _) => release.Change(500, Timeout.Infinite);
            appcast.Created += (_, _) => release.Change(500, Timeout.Infinite);
            app.Lifetime.ApplicationStopping.Register(appcast.Dispose);
            app.UseStaticFiles();
            app.Use(async (ctx, next) =>
            {
                ctx.RequestServices.GetRequiredService<ApiStore>().BaseUri = $"{ctx.Request.Scheme}://{ctx.Request.Host}/";
                try { await next(); }
                catch (Refusal r) { await Results.Problem(r.Message, title: r.Title ?? ReasonPhrases.GetReasonPhrase(r.Status), statusCode: r.Status).ExecuteAsync(ctx); }
            });

            app.MapMethods(ApiRoutes.Status, ["GET", "HEAD"], (HttpContext ctx, ApiStore store, bool? includeIdentifiers) =>
            {
                if (includeIdentifiers == true)
                {
                    ctx.Response.Headers["x-aid"] = store.ApplicationId;
                    ctx.Response.Headers["x-vid"] = ApiStore.NewToken()[..16];
                }
                return Results.Ok();
            });

            app.MapPost(ApiRoutes.Hardware, (HardwareProfileDto profile, ApiStore store) =>
                store.AddHardwareProfile(profile) ? Results.Ok() : Results.BadRequest());

            // No address lookup here, so no x-ip-country header: the client lists the countries.
            app.MapMethods(ApiRoutes.Countries, ["GET", "HEAD"], (HttpContext ctx, ApiStore store) =>
                HttpMethods.IsHead(ctx.Request.Method) ? Results.Ok() : Results.Ok(store.SyncData.Countries));
            app.MapGet(ApiRoutes.Genders, (ApiStore store) => store.SyncData.Genders);
            app.MapGet(ApiRoutes.Languages, (ApiStore store) => store.SyncData.Languages);

            app.MapPut(ApiRoutes.UserProfile, (HttpContext ctx, ApiStore store, [FromBody] string base64) =>
                Authorized(ctx, store, a =>
                {
                    store.SetProfile(a, Convert.FromBase64String(base64));
                    return Results.Ok();
                }));
            app.MapDelete(ApiRoutes.UserProfile, (HttpContext ctx, ApiStore store) => Authorized(ctx, store, a =>
            {
                store.SetProfile(a, null);
                return Results.Ok();
            }));
            app.MapGet(ApiRoutes.UserProfileDownload, (string id, ApiStore store) =>
                store.ByProfileKey(id)?.Profile is { } profile ? Results.Bytes(profile, "application/octet-stream") : Results.NotFound());

            app.MapPost(ApiRoutes.UserLogin, (HttpContext ctx, ApiStore store, UserLoginDto login) =>
            {
                var (account, token) = store.LogIn(login);
                if (account == null)
                    return Results.Json(new[] { ApiStore.Error(string.IsNullOrEmpty(login.ExternalToken) ? AccountError.InvalidPassword : AccountError.ExternalLoginFailed) }, statusCode: 401);
                ctx.Response.Headers.WWWAuthenticate = $"Bearer {token}";
                return Results.Ok(View(ctx, store, account));
            });

            // Stand-in for the external sign-in providers: a form asks which e-mail the provider would answer with,
            // then the browser goes back to the client's login page (taken from the Referer) as the real flow does.
            app.MapGet(ApiRoutes.UserLoginExternal, (HttpContext ctx, string scheme) =>
            {
                if (!OAuthConstants.Providers.ValidSchemes.Contains(scheme) || !Uri.TryCreate(ctx.Request.Headers.Referer, UriKind.Absolute, out var back))
                    return Results.BadRequest();
                var html = $"<!DOCTYPE html><title>{scheme} sign-in (stand-in)</title><form method=post><p>Sign in with {scheme} (stand-in)</p>"
                    + $"<input type=hidden name=back value=\"{WebUtility.HtmlEncode(back.GetLeftPart(UriPartial.Authority))}\">"
                    + "<input name=email type=email placeholder=e-mail required> <button>Continue</button></form>";
                return Results.Content(html, "text/html");
            });
            app.MapPost(ApiRoutes.UserLoginExternal, (ApiStore store, string scheme, [FromForm] string email, [FromForm] string back) =>
            {
                if (!OAuthConstants.Providers.ValidSchemes.Contains(scheme)) return Results.BadRequest();
                var (account, created, toLink) = store.ExternalSignIn(scheme, email);
                var query = toLink != null ? $"extd={Uri.EscapeDataString(JsonSerializer.Serialize(toLink))}"
                    : account != null ? $"externalToken={account.User.ExternalToken}&isNewRegistration={(created ? "true" : "false")}"
                    : $"error={ApiStore.Error(AccountError.ExternalLoginFailed)}";
                return Results.Redirect($"{back.TrimEnd('/')}/login?{query}");
            }).DisableAntiforgery();

            app.MapPost(ApiRoutes.UserRegister, (ApiStore store, UserRegisterDto dto) =>
            {
                var (account, errors) = store.Register(dto);
                if (account == null) return Results.BadRequest(errors);
                log.LogInformation("Mail to {Email}: confirm with token {Token}", account.User.Email, account.VerificationToken);
                return Results.Ok();
            });

            app.MapGet(ApiRoutes.UserEmailExists, (ApiStore store, string email) => store.EmailExists(email));
            app.MapGet(ApiRoutes.UserUsernameExists, (ApiStore store, string username) => store.UsernameExists(username));

            // Answers alike whether or not an account matched, so the answer tells nothing about accounts.
            app.MapPost(ApiRoutes.UserPasswordReset, (ApiStore store, string? username, string? email) =>
            {
                if (store.RequestPasswordReset(username, email) is { } token)
                    log.LogInformation("Mail for {Account}: reset with token {Token}", username ?? email, token);
                return Results.Ok();
            });

            app.MapPost(ApiRoutes.UserVerificationEmail, (HttpContext ctx, ApiStore store) => Authorized(ctx, store, a =>
            {
                if (store.ResendVerification(a) is not { } token) return Results.BadRequest();
                log.LogInformation("Mail to {Email}: confirm with token {Token}", a.User.Email, token);
                return Results.Ok();
            }));

            app.MapGet(ApiRoutes.User, (HttpContext ctx, ApiStore store) => Authorized(ctx, store, a => Results.Ok(View(ctx, store, a))));
            // UserEditDto plus what the password and avatar forms add: password, old_password, avatar_file_data (base64; empty removes).
            app.MapPut(ApiRoutes.User, (HttpContext ctx, ApiStore store, JsonObject body) => Authorized(ctx, store, a =>
            {
                string? Text(string name) => body[name]?.GetValue<string>();
                return store.Edit(a, body.Deserialize<UserEditDto>(JsonSerializerOptions.Web)!, Text("password"), Text("old_password"), Text("avatar_file_data"))
                    is { Count: > 0 } errors ? Results.BadRequest(errors) : Results.Ok(View(ctx, store, a));
            }));

            app.MapGames();
            app.MapCommunity();
            app.MapAccountArea();
            app.MapBilling();
            app.MapHub<NotificationHub>("/hubs/cytavan/notifications");
            return app;
        }
    }

    /// <summary>The client's notification hub; a connection must carry a valid token and joins its user's group.</summary>
    public class NotificationHub(ApiStore store) : Hub
    {
        public static string Group(long userId) => $"user-{userId}";

        public override async Task OnConnectedAsync()
        {
            var account = ApiEndpoints.Caller(Context.GetHttpContext()!, store);
            if (account == null)
            {
                Context.Abort();
                return;
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, Group(account.User.Id));
            await base.OnConnectedAsync();
        }

        /// <summary>The caller's notifications, newest first.</summary>
        public List<Notification> GetNotifications() =>
            ApiEndpoints.Caller(Context.GetHttpContext()!, store) is { } account ? store.Notifications(account) : [];
    }
}
