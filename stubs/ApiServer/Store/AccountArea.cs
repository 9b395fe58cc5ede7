using System.Text.Json;
using Cytavan.Client.Data;
using Cytavan.Models;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Statistics;
using Cytavan.Models.Ticket;
using Cytavan.Models.User;

namespace Cytavan.ApiServer;

public class UserAchievement
{
    public DateTime Unlocked { get; set; }
    public bool Notified { get; set; }
    /// <summary>When the user selected it for the profile; null when not selected.</summary>
    public DateTime? Selected { get; set; }
}

public class Achievement : AchievementDto
{
    /// <summary>Forum posts that unlock it (the CreateForumPosts group).</summary>
    public int? Threshold { get; set; }
    /// <summary>The survey whose submission unlocks it.</summary>
    public long? SurveyId { get; set; }
    /// <summary>The client may unlock it itself (client tour, rating).</summary>
    public bool ClientUnlockable { get; set; }
}

/// <summary>A shell notification, in the members MainLayout and NotificationItem read (MessagePack map by name).</summary>
public record Notification(long Id, string Header, string Content, string? Href, DateTime Date, string? ImageUri = null, bool IsSticky = false, string? HrefTarget = null);

public class Ticket
{
    public long Id { get; init; }
    public long UserId { get; init; }
    public TicketTypes Type { get; init; }
    public string Subject { get; init; } = "";
    public string? GameTitle { get; init; }
    /// <summary>TicketStates: 1 open (waits for support), 2 pending (waits for the user), 3 processing, 4 closed.</summary>
    public byte State { get; set; }
    public DateTime Created { get; init; }
    public DateTime Updated { get; set; }
    public List<(string? Author, string Content, DateTime Date, List<string> Files)> Comments { get; } = [];
}

public class GameStatistics
{
    public int StartCount { get; set; }
    public long PlaytimeSeconds { get; set; }
    public Dictionary<long, long> CheatActivations { get; } = [];
    public HashSet<long> Users { get; } = [];
}

public partial class Seed
{
    public List<Achievement> Achievements { get; set; } = [];
}

public partial class ApiStore
{
    public const string SupportName = "Cytavan Support";
    private const byte TicketOpen = 1, TicketPending = 2, TicketProcessing = 3, TicketClosed = 4;
    private readonly List<Achievement> _achievements = [];
    private readonly List<Ticket> _tickets = [];
    private readonly Dictionary<string, (string Name, string Type, byte[] Data)> _files = [];
    private readonly Dictionary<(long User, long Survey), string> _surveyAnswers = [];
    private readonly Dictionary<long, GameStatistics> _statistics = [];
    private long _lastNotificationId;

    /// <summary>Raised with a user id and the hub method (ClientPushNotificationType name) to send to that user.</summary>
    public event Action<long, string>? Pushed;

    /// <summary>Where the server is reached; links it hands out (avatars, invoices, attachments) start with it.</summary>
    public string BaseUri { get; set; } = "http://127.0.0.1:5080/";

    private void InitAccountArea(Seed seed) => _achievements.AddRange(seed.Achievements);

    private string Link(string route, string id) => BaseUri + route.Replace("{id}", id);

    /// <summary>The user with the members derived from the store: account type, avatar, achievements, offers.</summary>
    public UserDto View(Account a)
    {
        lock (_lock)
        {
            var u = a.User;
            if (u.AccountType != AccountTypes.Team) u.AccountType = a.PremiumUntil > DateTime.UtcNow ? AccountTypes.Premium : AccountTypes.Free;
            u.AvatarUri = a.Avatar == null ? null : Link(ApiRoutes.UserAvatar, a.AvatarKey);
            u.UnlockedAchievements = a.Achievements.Keys.Select(id => AchievementView(a, id)).ToList();
            u.UserAchievementsCount = u.UnlockedAchievements.Count;
            u.SelectedAchievements = a.Achievements.Where(x => x.Value.Selected != null).OrderBy(x => x.Value.Selected).Select(x => AchievementView(a, x.Key))
                .Select(x => new SelectedAchievementDto { Id = x.Id, Title = x.Title, IconUri = x.IconUri }).ToList();
            (u.Vouchers, u.FreeTrial) = (Offers(a), Trial(a));
            return u;
        }
    }

    public Account? ByAvatarKey(string key) => Find(a => a.AvatarKey == key);

    /// <summary>Deletes the account: its tokens end; its forum posts stay under a deleted name.</summary>
    public void Delete(Account a)
    {
        lock (_lock)
        {
            _accounts.Remove(a);
            foreach (var t in _tokens.Where(t => t.Value == a).Select(t => t.Key).ToList()) _tokens.Remove(t);
        }
    }

    /// <summary>Adds a notification for the user and tells the user's client to reload (hub method ReloadClientUser).</summary>
    private void Notify(Account a, string header, string content, string? href, string? imageUri = null)
    {
        a.Notifications.Add(new Notification(++_lastNotificationId, header, content, href, DateTime.UtcNow, imageUri));
        Pushed?.Invoke(a.User.Id, "ReloadClientUser");
    }

    public List<Notification> Notifications(Account a)
    {
        lock (_lock) return a.Notifications.OrderByDescending(n => n.Date).ToList();
    }

    private AchievementDto AchievementView(Account a, long id)
    {
        var x = _achievements.First(x => x.Id == id);
        var state = a.Achievements.GetValueOrDefault(id);
        return new AchievementDto
        {
            Id = x.Id, IconUri = x.IconUri, Title = x.Title, Description = x.Description, IsPremium = x.IsPremium, IsHidden = x.IsHidden, IsMultilevel = x.IsMultilevel,
            AchievementGroup = x.AchievementGroup, AchievementLevel = x.AchievementLevel, FrameUri = x.FrameUri, IsUnlocked = state != null,
            IsSelected = state?.Selected != null, UnlockedDate = state?.Unlocked, HasBeenNotified = state?.Notified ?? false,
            AchievementProgress = x.Threshold == null ? null : Math.Min(x.Threshold.Value, _posts.Count(p => p.UserId == a.User.Id)) * 100 / x.Threshold.Value
        };
    }

    public List<AchievementDto> Achievements(Account a)
    {
        lock (_lock) return _achievements.Select(x => AchievementView(a, x.Id)).ToList();
    }

    private void Unlock(Account a, long id, bool notified)
    {
        if (!a.Achievements.TryAdd(id, new UserAchievement { Unlocked = DateTime.UtcNow, Notified = notified }) || notified) return;
        var x = _achievements.First(x => x.Id == id);
        Notify(a, "Achievement unlocked", x.Title, "/achievements", x.IconUri);
    }

    /// <summary>Unlocks the forum post achievements the user's post count has reached.</summary>
    private void CheckAchievements(Account a)
    {
        var posts = _posts.Count(p => p.UserId == a.User.Id);
        foreach (var x in _achievements.Where(x => x.Threshold <= posts)) Unlock(a, x.Id, false);
    }

    /// <summary>Unlocks an achievement the client earns itself; others are the server's to give.</summary>
    public AchievementDto UnlockAchievement(Account a, UnlockAchievementDto dto)
    {
        lock (_lock)
        {
            var x = _achievements.FirstOrDefault(x => x.Id == dto.AchievementId) ?? throw NotFound();
            if (!x.ClientUnlockable) throw new Refusal(403, AccessDenied);
            Unlock(a, x.Id, dto.UserHasBeenNotified);
            return AchievementView(a, x.Id);
        }
    }

    public void AchievementsNotified(Account a, IEnumerable<long> ids)
    {
        lock (_lock)
            foreach (var id in ids)
                if (a.Achievements.TryGetValue(id, out var s)) s.Notified = true;
    }

    /// <summary>Toggles an unlocked achievement on the profile; at most UserAchievementShownAllCount (3) are selected.</summary>
    public void SelectAchievement(Account a, long id)
    {
        lock (_lock)
        {
            var s = a.Achievements.GetValueOrDefault(id) ?? throw new Refusal(400, "AchievementNotUnlocked");
            if (s.Selected != null) s.Selected = null;
            else if (a.Achievements.Values.Count(x => x.Selected != null) >= 3) throw new Refusal(400, "TooManyAchievementsSelected");
            else s.Selected = DateTime.UtcNow;
        }
    }

    private static TicketOverviewDto Overview(Ticket t) => new()
    {
        TicketId = t.Id, GameTitle = t.GameTitle, TicketState = (TicketStates)t.State, TicketType = t.Type, Subject = t.Subject, CreationDate = t.Created, LastUpdatedDate = t.Updated
    };

    public List<TicketOverviewDto> Tickets(Account a)
    {
        lock (_lock) return _tickets.Where(t => t.UserId == a.User.Id).OrderByDescending(t => t.Updated).Select(Overview).ToList();
    }

    private Ticket OwnTicket(Account a, long id) => _tickets.FirstOrDefault(t => t.Id == id && t.UserId == a.User.Id) ?? throw NotFound();

    public TicketConversationDto Ticket(Account a, long id)
    {
        lock (_lock)
        {
            var t = OwnTicket(a, id);
            return new TicketConversationDto
            {
                TicketId = t.Id, TicketState = (TicketStates)t.State, Subject = t.Subject,
                TicketComments = t.Comments.Select(c => new TicketCommentDto
                {
                    Username = c.Author ?? SupportName, UserAvatarUri = c.Author == null ? null : View(a).AvatarUri, Content = c.Content, EntryDate = c.Date,
                    TicketCommentAttachments = c.Files.Select(f => new TicketCommentAttachmentDto { FileName = _files[f].Name, FileUrl = Link(ApiRoutes.TicketAttachment, f) }).ToList()
                }).ToList()
            };
        }
    }

    public (string Name, string Type, byte[] Data)? TicketFile(string key)
    {
        lock (_lock) return _files.TryGetValue(key, out var f) ? f : null;
    }

    /// <summary>Checks content and attachments (TicketConstants) and stores the files; returns their keys.</summary>
    private List<string> Files(string? content, List<TicketAttachmentDto>? attachments)
    {
        attachments ??= [];
        if (string.IsNullOrWhiteSpace(content) || content == TicketConstants.InvalidTicketContent || attachments.Count > TicketConstants.MaxNumberOfAttachments)
            throw new Refusal(400, ErrorConstants.DefaultError);
        var files = attachments.Select(f =>
        {
            byte[] data;
            try { data = Convert.FromBase64String(f.FileContent ?? ""); } catch (FormatException) { throw new Refusal(400, ErrorConstants.DefaultError); }
            if (data.Length > TicketConstants.MaxAttachmentSize || !TicketConstants.AttachmentAllowedExtensions.Contains(Path.GetExtension(f.FileName ?? "").ToLowerInvariant()))
                throw new Refusal(400, ErrorConstants.DefaultError);
            return (Key: NewToken(), Name: Path.GetFileName(f.FileName!), Type: f.ContentType ?? "application/octet-stream", Data: data);
        }).ToList();
        foreach (var f in files) _files[f.Key] = (f.Name, f.Type, f.Data);
        return files.Select(f => f.Key).ToList();
    }

    /// <summary>Files a ticket; the stand-in support desk acknowledges it at once (processing) and notifies the author.</summary>
    public long CreateTicket(Account a, TicketCreateDto dto)
    {
        lock (_lock)
        {
            var length = dto.Subject?.Trim().Length ?? 0;
            if ((int)dto.TicketType <= 0 || !Enum.IsDefined(dto.TicketType) || length < TicketConstants.MinSubjectLength || length > TicketConstants.MaxSubjectLength)
                throw new Refusal(400, ErrorConstants.DefaultError);
            var now = DateTime.UtcNow;
            var t = new Ticket { Id = NextId(_tickets, x => x.Id), UserId = a.User.Id, Type = dto.TicketType, Subject = dto.Subject.Trim(), GameTitle = dto.GameTitle, State = TicketOpen, Created = now, Updated = now };
            t.Comments.Add((a.User.Username, dto.Content, now, Files(dto.Content, dto.FileAttachments)));
            _tickets.Add(t);
            Answer(t, $"<p>Thank you, we received your request #{t.Id} and are looking into it.</p>", TicketProcessing);
            return t.Id;
        }
    }

    /// <summary>The user's comment; it reopens the ticket for support. A closed ticket takes no comments.</summary>
    public void CommentTicket(Account a, long id, string? content, List<TicketAttachmentDto>? attachments)
    {
        lock (_lock)
        {
            var t = OwnTicket(a, id);
            if (t.State == TicketClosed) throw new Refusal(400, ErrorConstants.DefaultError);
            t.Comments.Add((a.User.Username, content!, DateTime.UtcNow, Files(content, attachments)));
            (t.State, t.Updated) = (TicketOpen, DateTime.UtcNow);
        }
    }

    private void Answer(Ticket t, string content, byte state)
    {
        t.Comments.Add((null, content, DateTime.UtcNow, []));
        (t.State, t.Updated) = (state, DateTime.UtcNow);
        if (ById(t.UserId) is { } a)
            Notify(a, "Your ticket was answered", t.Subject, $"/support/ticket-details/{t.Id}?ticket_type={t.Type}");
    }

    /// <summary>Support's answer (tests use it): the ticket then waits for the user, or is closed.</summary>
    public void AnswerTicket(long ticketId, string content, bool close = false)
    {
        lock (_lock) Answer(_tickets.First(t => t.Id == ticketId), content, close ? TicketClosed : TicketPending);
    }

    /// <summary>Stores a submitted survey (SurveyJS result JSON) once per user; unlocks the achievement tied to it.</summary>
    public void SubmitSurvey(Account a, long surveyId, string? result)
    {
        lock (_lock)
        {
            if (SyncData.Surveys.All(s => s.Id != surveyId)) throw NotFound();
            if (a.User.CompletedSurveys?.Contains(surveyId) == true) throw new Refusal(409, "SurveyAlreadyCompleted");
            try { JsonDocument.Parse(result ?? "").Dispose(); } catch (JsonException) { throw new Refusal(400, ErrorConstants.DefaultError); }
            _surveyAnswers[(a.User.Id, surveyId)] = result!;
            (a.User.CompletedSurveys ??= []).Add(surveyId);
            foreach (var x in _achievements.Where(x => x.SurveyId == surveyId)) Unlock(a, x.Id, false);
        }
    }

    public string? SurveyAnswer(long userId, long surveyId)
    {
        lock (_lock) return _surveyAnswers.GetValueOrDefault((userId, surveyId));
    }

    /// <summary>Adds a user's uploaded play statistics; a game's first uploader counts towards its user count.</summary>
    public void AddStatistics(Account a, IEnumerable<GameStatUploadDto> uploads)
    {
        lock (_lock)
            foreach (var u in uploads)
            {
                var game = SyncData.Games.FirstOrDefault(g => g.Id == u.GameId);
                if (game == null || u.StartCount < 0 || u.PlaytimeSeconds < 0) continue;
                var s = _statistics.TryGetValue(u.GameId, out var x) ? x : _statistics[u.GameId] = new GameStatistics();
                (s.StartCount, s.PlaytimeSeconds) = (s.StartCount + u.StartCount, s.PlaytimeSeconds + u.PlaytimeSeconds);
                foreach (var c in u.CheatStats ?? []) s.CheatActivations[c.CheatId] = s.CheatActivations.GetValueOrDefault(c.CheatId) + c.ActivationCount;
                if (s.Users.Add(a.User.Id)) game.TopGameUserCount++;
            }
    }

    public GameStatistics? Statistics(long gameId)
    {
        lock (_lock) return _statistics.GetValueOrDefault(gameId);
    }
}
