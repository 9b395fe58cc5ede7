/*
 * Keeps forum categories, threads, posts, game requests and platform requests in memory, filled by
 * InitCommunity from a Seed, and builds fresh view objects from them on each call. Writes to the
 * forum first pass CheckWriter. A new thread in GameRequestCategoryId also files a GameRequest.
 * Votes on game and platform requests spend the account's GameRequestPoints, and removing a vote
 * inside its refund window gives them back. NextId numbers new items as the highest existing id
 * plus one, so an empty list starts at 1. Failed calls throw Refusal with an HTTP-style status.
 */
using Cytavan.Models;
using Cytavan.Models.Cheats;
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Forum;
using Cytavan.Models.Game;
using Cytavan.Models.Guides;
using Cytavan.Models.User;
using System.Net;
using System.Text.RegularExpressions;

namespace Cytavan.ApiServer;

public class ForumThread
{
    public long Id { get; set; }
    public long CategoryId { get; set; }
    public long UserId { get; set; }
    public string Subject { get; set; } = "";
    public DateTime Created { get; set; }
    public int Views { get; set; }
    public bool IsAnnouncement { get; set; }
    public bool IsSticky { get; set; }
    public bool IsClosed { get; set; }
}

public class ForumPost
{
    public long Id { get; set; }
    public long ThreadId { get; set; }
    public long UserId { get; set; }
    public long? QuoteId { get; set; }
    public string Content { get; set; } = "";
    public DateTime Created { get; set; }
    /// <summary>Each voter's reaction: true up, false down.</summary>
    public Dictionary<long, bool> Votes { get; } = [];
}

public class GameRequest
{
    public long Id { get; set; }
    public string GameTitle { get; set; } = "";
    public string? CoverUri { get; set; }
    public byte State { get; set; } = ApiStore.VotingOpen;
    public byte? Reason { get; set; }
    public DateTime? VotingStartDate { get; set; }
    public DateTime ChangeDate { get; set; }
    public GameRequestCategories? Category { get; set; }
    public int PlayerCount { get; set; }
    public byte Weight { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>Votes cast before the stand-in's own users.</summary>
    public int BaseVotes { get; set; }
    public long? GameId { get; set; }
    public long? ThreadId { get; set; }
    public long? CreatorId { get; set; }
    public Dictionary<long, UserGameRequestReactionDto> Votes { get; } = [];
}

public class PlatformRequest
{
    public long Id { get; set; }
    public long GameId { get; set; }
    public long PlatformId { get; set; }
    public byte State { get; set; } = ApiStore.VotingOpen;
    public byte? DeclineReason { get; set; }
    public int BaseVotes { get; set; }
    public Dictionary<long, DateTime> Votes { get; } = [];
}

public partial class Seed
{
    public List<ForumCategoryDto> ForumCategories { get; set; } = [];
    public List<ForumThread> ForumThreads { get; set; } = [];
    public List<ForumPost> ForumPosts { get; set; } = [];
    public List<GameRequest> GameRequests { get; set; } = [];
    public List<PlatformRequest> PlatformRequests { get; set; } = [];
    /// <summary>Each game's cheats; a version has the first NoOfCheats of them.</summary>
    public Dictionary<long, List<CheatDataDto>> Cheats { get; set; } = [];
}

/// <summary>A refused call: the endpoints answer it as ProblemDetails (status, title, detail).</summary>
public class Refusal(int status, string detail, string? title = null) : Exception(detail)
{
    public int Status { get; } = status;
    public string? Title { get; } = title;
}

public partial class ApiStore
{
    /// <summary>Request state 1 (game and platform requests): open for votes.</summary>
    public const byte VotingOpen = 1;
    public const long GameRequestCategoryId = 2409;
    public const int VoteRefundMinutes = 60;
    private const string NotAuthorized = "AuthorizationErrors.NotAuthorized", AccessDenied = "AuthorizationErrors.AccessDenied";
    private readonly List<ForumCategoryDto> _categories = [];
    private readonly List<ForumThread> _threads = [];
    private readonly List<ForumPost> _posts = [];
    private readonly List<GameRequest> _requests = [];
    private readonly List<PlatformRequest> _platformRequests = [];
    private Dictionary<long, List<CheatDataDto>> _cheats = [];

    private void InitCommunity(Seed seed)
    {
        _categories.AddRange(seed.ForumCategories);
        _threads.AddRange(seed.ForumThreads);
        _posts.AddRange(seed.ForumPosts);
        _requests.AddRange(seed.GameRequests);
        _platformRequests.AddRange(seed.PlatformRequests);
        _cheats = seed.Cheats;
    }

    private static long NextId<T>(IEnumerable<T> items, Func<T, long> id) => items.Select(id).DefaultIfEmpty().Max() + 1;

    private Account? ById(long id) => Find(a => a.User.Id == id);

    private static Refusal NotFound(string detail = "NotFound") => new(404, detail);

    /// <summary>Bans or lifts the ban of a user from writing in the forum (the team's call; tests use it).</summary>
    public void BanFromForum(long userId, bool banned = true)
    {
        lock (_lock) ById(userId)!.ForumBanned = banned;
    }

    private void CheckWriter(Account a, long claimedUserId)
    {
        if (a.ForumBanned) throw new Refusal(403, "AuthorizationErrors.BannedFromForum");
        if (claimedUserId != 0 && claimedUserId != a.User.Id) throw new Refusal(403, AccessDenied);
    }

    private ForumPostCreatorDto Creator(long userId)
    {
        var a = ById(userId);
        var u = a == null ? null : View(a);
        return new ForumPostCreatorDto
        {
            UserId = userId, Username = u?.Username ?? "[deleted]", AvatarUri = u?.AvatarUri, AvatarFrameUri = u?.AvatarFrameUri,
            PostCount = _posts.Count(p => p.UserId == userId), AccountType = u?.AccountType ?? AccountTypes.Free, SelectedAchievements = u?.SelectedAchievements ?? []
        };
    }

    private ForumCategoryDto CategoryView(ForumCategoryDto c)
    {
        var threads = _threads.Where(t => t.CategoryId == c.Id).ToList();
        var last = threads.MaxBy(t => t.Created);
        var creator = last == null ? null : Creator(last.UserId);
        return new ForumCategoryDto
        {
            Id = c.Id, Name = c.Name, ImageUri = c.ImageUri, IsGeneralCategory = c.IsGeneralCategory, ThreadCount = threads.Count,
            LastThreadDetails = last == null ? null : new ForumCategoryLastThreadDetailsDto
                { Username = creator!.Username, CreatorAvatarUri = creator.AvatarUri, CreatorFrameUri = creator.AvatarFrameUri, CreationDate = last.Created, Subject = last.Subject }
        };
    }

    private ForumThreadDto ThreadView(ForumThread t)
    {
        var posts = _posts.Where(p => p.ThreadId == t.Id).ToList();
        var last = posts.MaxBy(p => p.Created);
        var c = Creator(t.UserId);
        var lc = last == null ? null : Creator(last.UserId);
        return new ForumThreadDto
        {
            Id = t.Id, Subject = t.Subject, CreationDate = t.Created, PostCount = posts.Count, ViewCount = t.Views,
            IsAnnouncement = t.IsAnnouncement, IsSticky = t.IsSticky, IsClosed = t.IsClosed, Category = CategoryView(_categories.First(x => x.Id == t.CategoryId)),
            Creator = new ForumThreadCreatorDto
            {
                UserId = c.UserId, Username = c.Username, AvatarUri = c.AvatarUri, AvatarFrameUri = c.AvatarFrameUri,
                PostCount = c.PostCount, AccountType = c.AccountType, SelectedAchievements = c.SelectedAchievements
            },
            LastPostDetails = last == null ? null : new ForumThreadLastPostDetailsDto
            {
                CreatorUsername = lc!.Username, CreatorAvatarUri = lc.AvatarUri, CreatorAvatarFrameUri = lc.AvatarFrameUri, CreatorAccountType = lc.AccountType,
                CreationDate = last.Created, Text = last.Content, CreatorSelectedAchievements = lc.SelectedAchievements ?? []
            }
        };
    }

    private ForumPostDto PostView(ForumPost p, long viewerId)
    {
        var quote = _posts.FirstOrDefault(x => x.Id == p.QuoteId);
        return new ForumPostDto
        {
            Id = p.Id, Content = p.Content, Likes = p.Votes.Values.Count(v => v), Dislikes = p.Votes.Values.Count(v => !v),
            CreationDate = p.Created, Creator = Creator(p.UserId), ReactionByUser = p.Votes.TryGetValue(viewerId, out var v) ? v : null,
            Quote = quote == null ? null : new ForumPostQuoteDto { Content = quote.Content, CreationDate = quote.Created, Creator = Creator(quote.UserId) },
            Thread = ThreadView(_threads.First(t => t.Id == p.ThreadId))
        };
    }

    /// <summary>A category's threads as its pages list them: announcements, then sticky ones, then by latest activity.</summary>
    private List<ForumThread> CategoryThreads(long categoryId) => _threads.Where(t => t.CategoryId == categoryId)
        .OrderByDescending(t => t.IsAnnouncement).ThenByDescending(t => t.IsSticky)
        .ThenByDescending(t => _posts.Where(p => p.ThreadId == t.Id).Select(p => p.Created).DefaultIfEmpty(t.Created).Max()).ToList();

    public List<ForumCategoryDto> ForumOverview()
    {
        lock (_lock) return _categories.Select(CategoryView).OrderByDescending(c => c.LastThreadDetails?.CreationDate).ToList();
    }

    public List<ForumThreadDto> ForumCategory(long categoryId)
    {
        lock (_lock)
            return _categories.Any(c => c.Id == categoryId) ? CategoryThreads(categoryId).Select(ThreadView).ToList() : throw NotFound();
    }

    /// <summary>The thread with all its posts (the pages page them); counts a view. PageNumber is the thread's page in its category.</summary>
    public ForumThreadPostListDto ForumThread(long threadId, Account viewer)
    {
        lock (_lock)
        {
            var t = _threads.FirstOrDefault(x => x.Id == threadId) ?? throw NotFound();
            t.Views++;
            var v = ThreadView(t);
            return new ForumThreadPostListDto
            {
                Id = t.Id, Subject = t.Subject, CreationDate = t.Created, PostCount = v.PostCount, ViewCount = t.Views, IsAnnouncement = t.IsAnnouncement,
                IsSticky = t.IsSticky, IsClosed = t.IsClosed, Creator = v.Creator, ForumCategory = v.Category,
                Posts = _posts.Where(p => p.ThreadId == t.Id).OrderBy(p => p.Created).Select(p => PostView(p, viewer.User.Id)).ToList(),
                PageNumber = CategoryThreads(t.CategoryId).IndexOf(t) / ForumPageSizeConstants.CategoryPageSize + 1
            };
        }
    }

    /// <summary>A new thread with its first post; in the game request category it also files the game request.</summary>
    public ForumThreadDto CreateThread(Account a, ForumThreadAddDto dto)
    {
        lock (_lock)
        {
            CheckWriter(a, dto.UserId);
            if (_categories.All(c => c.Id != dto.CategoryId)) throw NotFound(ErrorConstants.DefaultError);
            if (string.IsNullOrWhiteSpace(dto.Subject) || string.IsNullOrWhiteSpace(dto.Content)) throw new Refusal(400, ErrorConstants.DefaultError);
            var title = dto.Subject.Trim();
            if (dto.CategoryId == GameRequestCategoryId)
            {
                if (View(a).AccountType == AccountTypes.Free) throw new Refusal(403, "GameRequestErrors.FreeUserCannotRequestGames");
                if (SyncData.Games.Any(g => g.Titles.Any(x => Same(x.Title, title)))) throw new Refusal(409, "GameRequestErrors.GameAlreadyExists");
                if (_requests.Any(r => r.IsActive && r.State == VotingOpen && Same(r.GameTitle, title))) throw new Refusal(409, "GameRequestErrors.PendingRequestAlreadyExists");
            }
            var now = DateTime.UtcNow;
            var t = new ForumThread { Id = NextId(_threads, x => x.Id), CategoryId = dto.CategoryId, UserId = a.User.Id, Subject = title, Created = now };
            _threads.Add(t);
            AddPost(a, new ForumPost { ThreadId = t.Id, Content = ToBBCode(dto.Content) });
            if (dto.CategoryId == GameRequestCategoryId)
                _requests.Add(new GameRequest { Id = NextId(_requests, r => r.Id), GameTitle = title, VotingStartDate = now, ChangeDate = now, Weight = 1, ThreadId = t.Id, CreatorId = a.User.Id });
            return ThreadView(t);
        }
    }

    /// <summary>
    /// The editor's HTML as the forum stores it: the marks that the client decodes as BBCode, paragraphs as [br], literal
    /// brackets escaped, everything else as plain text.
    /// </summary>
    private static string ToBBCode(string html)
    {
        var text = html.Replace("[", "\\[").Replace("]", "\\]").Replace("<p><br></p>", "<p></p>");
        text = Regex.Replace(text, @"</p>\s*<p[^>]*>|<br\s*/?>", "[br]");
        text = Regex.Replace(text, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>", "[url=$1]").Replace("</a>", "[/url]");
        foreach (var (tag, code) in new[] { ("strong", "b"), ("b", "b"), ("em", "i"), ("i", "i"), ("u", "u"), ("s", "s"), ("del", "s") })
            text = Regex.Replace(text, $"<(/?){tag}(\\s[^>]*)?>", $"[$1{code}]");
        return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
    }

    private ForumPost AddPost(Account a, ForumPost p)
    {
        (p.Id, p.UserId, p.Created) = (NextId(_posts, x => x.Id), a.User.Id, DateTime.UtcNow);
        _posts.Add(p);
        CheckAchievements(a);
        return p;
    }

    /// <summary>A post in the given thread by the caller; a quote must come from the same thread.</summary>
    public ForumPostDto CreatePost(Account a, long threadId, ForumPostAddDto dto)
    {
        lock (_lock)
        {
            CheckWriter(a, dto.UserId);
            var t = _threads.FirstOrDefault(x => x.Id == threadId) ?? throw NotFound("GameRequestErrors.PostNotFound");
            if (t.IsClosed) throw new Refusal(403, AccessDenied);
            if ((dto.ThreadId != 0 && dto.ThreadId != threadId) || string.IsNullOrWhiteSpace(dto.Content)
                || (dto.QuoteId != null && !_posts.Any(p => p.Id == dto.QuoteId && p.ThreadId == threadId)))
                throw new Refusal(400, ErrorConstants.DefaultError);
            return PostView(AddPost(a, new ForumPost { ThreadId = threadId, QuoteId = dto.QuoteId, Content = ToBBCode(dto.Content) }), a.User.Id);
        }
    }

    /// <summary>Only the post's creator edits it, while its thread is open.</summary>
    public ForumPostDto EditPost(Account a, long postId, ForumPostEditDto dto)
    {
        lock (_lock)
        {
            var p = _posts.FirstOrDefault(x => x.Id == postId) ?? throw NotFound("GameRequestErrors.PostNotFound");
            CheckWriter(a, dto.UserId);
            if (p.UserId != a.User.Id) throw new Refusal(403, NotAuthorized);
            if (_threads.First(t => t.Id == p.ThreadId).IsClosed) throw new Refusal(403, AccessDenied);
            if (string.IsNullOrWhiteSpace(dto.Content)) throw new Refusal(400, ErrorConstants.DefaultError);
            p.Content = ToBBCode(dto.Content);
            return PostView(p, a.User.Id);
        }
    }

    /// <summary>One reaction per user: the same vote again takes it back, the other vote replaces it.</summary>
    public void VoteOnPost(Account a, long postId, bool isUpvote)
    {
        lock (_lock)
        {
            var p = _posts.FirstOrDefault(x => x.Id == postId) ?? throw NotFound("GameRequestErrors.PostNotFound");
            CheckWriter(a, 0);
            if (p.Votes.TryGetValue(a.User.Id, out var v) && v == isUpvote) p.Votes.Remove(a.User.Id);
            else p.Votes[a.User.Id] = isUpvote;
        }
    }

    /// <summary>Categories by name, threads by subject, posts by content; the tab picks the kinds.</summary>
    public List<ForumSearchDto> SearchForum(Account a, string? text, string? tab)
    {
        text = text?.Trim();
        string[] tabs = [ForumSearchTabsConstants.All, ForumSearchTabsConstants.Categories, ForumSearchTabsConstants.Threads, ForumSearchTabsConstants.Posts];
        if (text is not { Length: >= 3 } || !tabs.Contains(tab)) throw new Refusal(400, ErrorConstants.DefaultError);
        bool Has(string? s) => s?.Contains(text, StringComparison.OrdinalIgnoreCase) == true;
        bool Tab(string t) => tab == ForumSearchTabsConstants.All || tab == t;
        lock (_lock)
            return [
                .. Tab(ForumSearchTabsConstants.Categories) ? _categories.Where(c => Has(c.Name)).Select(c => new ForumSearchDto { ResultType = ForumSearchResultType.Category, Category = CategoryView(c) }) : [],
                .. Tab(ForumSearchTabsConstants.Threads) ? _threads.Where(t => Has(t.Subject)).Select(t => new ForumSearchDto { ResultType = ForumSearchResultType.Thread, Thread = ThreadView(t) }) : [],
                .. Tab(ForumSearchTabsConstants.Posts) ? _posts.Where(p => Has(p.Content)).Select(p => new ForumSearchDto { ResultType = ForumSearchResultType.Post, Post = PostView(p, a.User.Id) }) : []
            ];
    }

    private GameRequestDto RequestView(GameRequest r, long viewerId) => new()
    {
        Id = r.Id, GameTitle = r.GameTitle, IsActive = r.IsActive, Weight = r.Weight, RequestState = (GameRequestStates)r.State, RequestReason = (GameRequestReasons?)r.Reason,
        CoverUri = r.CoverUri, VotesCount = r.BaseVotes + r.Votes.Values.Sum(v => v.VotesCount), VotingStartDate = r.VotingStartDate,
        UserReaction = r.Votes.GetValueOrDefault(viewerId), LastVoteDate = r.Votes.Values.Max(v => v.VoteStartDate), ChangeDate = r.ChangeDate,
        Category = r.Category, PlayerCount = r.PlayerCount
    };

    public List<GameRequestDto> GameRequests(Account viewer)
    {
        lock (_lock) return _requests.Where(r => r.IsActive).Select(r => RequestView(r, viewer.User.Id)).OrderByDescending(r => r.VotesCount).ToList();
    }

    public GameRequestDto GameRequest(Account viewer, long id)
    {
        lock (_lock) return RequestView(_requests.FirstOrDefault(r => r.Id == id && r.IsActive) ?? throw NotFound("GameRequestErrors.NotFound"), viewer.User.Id);
    }

    /// <summary>The game requests as the sync data carries them.</summary>
    private List<GameRequestSyncDto> RequestSync() => _requests.Select(r => new GameRequestSyncDto
    {
        Id = r.Id, GameTitle = r.GameTitle, CoverUri = r.CoverUri, Weight = r.Weight, State = r.State, Reason = r.Reason,
        VotingStartDate = r.VotingStartDate, ChangeDate = r.ChangeDate, GameId = r.GameId, IsActive = r.IsActive
    }).ToList();

    /// <summary>The sync data with the game requests as they stand now.</summary>
    public DataSyncDto SyncView()
    {
        lock (_lock)
        {
            SyncData.GameRequests = RequestSync();
            return SyncData;
        }
    }

    /// <summary>A version's cheats (as many as it counts) with the game's free-cheat period and the version's patch state.</summary>
    public CheatClientDto Cheats(long versionId)
    {
        var (g, v) = SyncData.Games.SelectMany(g => g.Versions.Concat(g.PrereleaseVersions ?? []).Select(v => (g, v))).FirstOrDefault(x => x.v.Id == versionId);
        if (v == null) throw NotFound();
        return new CheatClientDto
        {
            GameId = g.Id, Cheats = _cheats.GetValueOrDefault(g.Id, []).Take(v.NoOfCheats).ToList(), PlatformUpdates = { [(GamePlatforms)v.GamePlatformId] = PatchUpdateStatus.Green },
            FreeCheatsStartDate = g.FreeCheatsStartDate, FreeCheatsEndDate = g.FreeCheatsEndDate, CheatRecommendationStartDate = g.ActiveDate ?? v.TimeCreated
        };
    }

    /// <summary>A published guide in the base language; null while it is unpublished or empty.</summary>
    public GuideDetailsDto? GuideDetails(long guideId)
    {
        var g = SyncData.Guides.FirstOrDefault(g => g.Id == guideId) ?? throw NotFound();
        if (g.PublishDate > DateTime.UtcNow || g.GuideChapters.Count == 0) return null;
        return new GuideDetailsDto
        {
            Title = g.Title, Subtitle = g.Subtitle, ThumbnailUri = g.ThumbnailUri, LanguageId = 1,
            GuideChapters = g.GuideChapters.OrderBy(c => c.ChapterNumber).Select(c => new GuideChapterDto { ChapterNumber = c.ChapterNumber, Title = c.Title, Content = c.Content }).ToList()
        };
    }

    private bool CanVote(Account a) => View(a).AccountType != AccountTypes.Free;

    private void Spend(Account a, int points)
    {
        if (a.User.GameRequestPoints < points) throw new Refusal(400, "GameRequestErrors.NotEnoughPoints");
        a.User.GameRequestPoints -= points;
    }

    /// <summary>A premium vote (one point, or two for a double vote) on a request open for votes, once per user.</summary>
    public void VoteOnGameRequest(Account a, GameRequestVoteDto dto)
    {
        lock (_lock)
        {
            var r = _requests.FirstOrDefault(x => x.Id == dto.GameRequestId && x.IsActive) ?? throw NotFound("GameRequestErrors.NotFound");
            if (!CanVote(a)) throw new Refusal(403, AccessDenied);
            if (r.State != VotingOpen || r.VotingStartDate > DateTime.UtcNow) throw new Refusal(403, "GameRequestErrors.AccessDenied");
            if (r.Votes.ContainsKey(a.User.Id)) throw new Refusal(409, "GameRequestErrors.AlreadyVotedOnRequest");
            var amount = dto.IsDoubleVote ? 2 : 1;
            Spend(a, amount);
            r.Votes[a.User.Id] = new UserGameRequestReactionDto { VoteStartDate = DateTime.UtcNow, VotesCount = amount };
        }
    }

    /// <summary>Takes a vote back and refunds its points, within VoteRefundMinutes of casting it.</summary>
    public void RemoveGameRequestVote(Account a, long requestId)
    {
        lock (_lock)
        {
            var r = _requests.FirstOrDefault(x => x.Id == requestId) ?? throw NotFound("GameRequestErrors.NotFound");
            if (!r.Votes.TryGetValue(a.User.Id, out var vote)) throw NotFound("GameRequestErrors.NotFound");
            if (vote.VoteStartDate?.AddMinutes(VoteRefundMinutes) < DateTime.UtcNow) throw new Refusal(403, "GameRequestErrors.AccessDenied");
            r.Votes.Remove(a.User.Id);
            a.User.GameRequestPoints += vote.VotesCount;
        }
    }

    /// <summary>The team's decision on a request (tests use it); its voters and creator are notified.</summary>
    public void SetGameRequestState(long requestId, byte state, byte? reason = null)
    {
        lock (_lock)
        {
            var r = _requests.First(x => x.Id == requestId);
            (r.State, r.Reason, r.ChangeDate) = (state, reason, DateTime.UtcNow);
            foreach (var id in r.Votes.Keys.Append(r.CreatorId ?? 0).Distinct())
                if (ById(id) is { } a)
                    Notify(a, "Game request update", $"{r.GameTitle}: {(GameRequestStates)state}", "/game-requests", r.CoverUri);
        }
    }

    private List<GamePlatformRequestVoteInfoDto> PlatformRequests(long gameId, long viewerId) => _platformRequests.Where(r => r.GameId == gameId)
        .Select(r => new GamePlatformRequestVoteInfoDto
        {
            GamePlatformRequestId = r.Id, PlatformId = r.PlatformId, VoteCount = r.BaseVotes + r.Votes.Count,
            RequestState = (GamePlatformRequestStates)r.State, RequestDeclineReason = (GamePlatformRequestDeclineReasons?)r.DeclineReason,
            UserCanVote = r.State == VotingOpen && !r.Votes.ContainsKey(viewerId),
            UserCanRemoveVote = r.Votes.TryGetValue(viewerId, out var d) && d.AddMinutes(GamePlatformRequestConstants.MaximumVoteRefundMinutes) > DateTime.UtcNow
        }).ToList();

    public List<GamePlatformRequestVoteInfoDto> PlatformRequests(Account viewer, long gameId)
    {
        lock (_lock) return PlatformRequests(gameId, viewer.User.Id);
    }

    /// <summary>A premium vote (one point) for a default platform the game lacks; the first vote files the request.</summary>
    public List<GamePlatformRequestVoteInfoDto> VoteOnPlatformRequest(Account a, GamePlatformRequestVoteDto dto)
    {
        lock (_lock)
        {
            var game = SyncData.Games.FirstOrDefault(g => g.Id == dto.GameId) ?? throw NotFound();
            if (!GamePlatformRequestConstants.DefaultRequestPlatforms.Contains((GamePlatforms)dto.PlatformId)
                || game.Versions.Any(v => v.GamePlatformId == dto.PlatformId)) throw new Refusal(400, ErrorConstants.DefaultError);
            if (!CanVote(a)) throw new Refusal(403, AccessDenied);
            var r = _platformRequests.FirstOrDefault(x => x.GameId == dto.GameId && x.PlatformId == dto.PlatformId);
            if (r is { State: not VotingOpen }) throw new Refusal(403, AccessDenied);
            if (r?.Votes.ContainsKey(a.User.Id) == true) throw new Refusal(409, "GameRequestErrors.AlreadyVotedOnRequest");
            Spend(a, 1);
            if (r == null) _platformRequests.Add(r = new PlatformRequest { Id = NextId(_platformRequests, x => x.Id), GameId = dto.GameId, PlatformId = dto.PlatformId });
            r.Votes[a.User.Id] = DateTime.UtcNow;
            return PlatformRequests(dto.GameId, a.User.Id);
        }
    }

    public List<GamePlatformRequestVoteInfoDto> RemovePlatformRequestVote(Account a, long requestId)
    {
        lock (_lock)
        {
            var r = _platformRequests.FirstOrDefault(x => x.Id == requestId) ?? throw NotFound();
            if (!r.Votes.TryGetValue(a.User.Id, out var date)) throw NotFound();
            if (date.AddMinutes(GamePlatformRequestConstants.MaximumVoteRefundMinutes) < DateTime.UtcNow) throw new Refusal(403, AccessDenied);
            r.Votes.Remove(a.User.Id);
            a.User.GameRequestPoints++;
            return PlatformRequests(r.GameId, a.User.Id);
        }
    }
}
