/*
 * Groups the backend endpoints into one client class per area, each method a thin wrapper that
 * passes an HTTP method, a path from ApiRoutes and an optional body to the base class's SendAsync.
 * Paths with an id go through Route and query parameters through Query. Methods with a typed
 * result use SendAsync<T>; the others only surface status and headers. Each client has the same
 * constructor parameters, and a bearer token is sent only when an authentication provider is given
 * and holds a token claim. Non-2xx answers from any method arrive as ApiException or one of its
 * typed subclasses.
 */
using Cytavan.Client.Data.Dto;
using Cytavan.Client.Services.Authentication;
using Cytavan.Models;
using Cytavan.Models.Achievements;
using Cytavan.Models.Banners;
using Cytavan.Models.Cheats;
using Cytavan.Models.Forum;
using Cytavan.Models.Game;
using Cytavan.Models.Guides;
using Cytavan.Models.Hardware;
using Cytavan.Models.Notifications;
using Cytavan.Models.Payment;
using Cytavan.Models.Statistics;
using Cytavan.Models.Ticket;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;

namespace Cytavan.Client.Data;

public partial class CytavanApiStatusClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>With includeIdentifiers the answer carries the x-vid (visitor) and x-aid (application) headers.</summary>
    public Task<SwaggerResponse> ProbeHEADAsync(bool? includeIdentifiers, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Head, Query(ApiRoutes.Status, ("includeIdentifiers", includeIdentifiers)), null, cancellationToken);
}

public partial class CytavanApiHardwareClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// The profile is serialized as JSON; the untyped SendAsync ignores any response body, so
    /// success is shown only by the absence of an ApiException.
    /// </summary>
    public Task<SwaggerResponse> UploadHardwareProfileAsync(HardwareProfileDto body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.Hardware, body, cancellationToken);
}

public partial class CytavanApiCountryClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>Headers only; x-ip-country names the caller's country when the server knows it.</summary>
    public Task<SwaggerResponse> ListAllCountriesHEADAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Head, ApiRoutes.Countries, null, cancellationToken);
}

public partial class CytavanApiGenderClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider);

public partial class CytavanApiLanguageClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider);

public partial class CytavanApiPaymentClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// A plain GET with the default JSON Accept header; a 204 or empty answer would give a null
    /// DTO.
    /// </summary>
    public Task<SwaggerResponse<PricingOverviewDto>> GetPricingOverviewAsync(CancellationToken cancellationToken = default) =>
        SendAsync<PricingOverviewDto>(HttpMethod.Get, ApiRoutes.PaymentPricing, null, null, cancellationToken);

    /// <summary>
    /// Prepare and update both answer a PaymentPrepareResponseDto, so the caller can handle either
    /// result the same way.
    /// </summary>
    public Task<SwaggerResponse<PaymentPrepareResponseDto>> PreparePaymentAsync(PreparePaymentDto body, CancellationToken cancellationToken = default) =>
        SendAsync<PaymentPrepareResponseDto>(HttpMethod.Post, ApiRoutes.PaymentPrepare, body, null, cancellationToken);

    /// <summary>
    /// Posts to its own update route with the update DTO instead of calling prepare again.
    /// </summary>
    public Task<SwaggerResponse<PaymentPrepareResponseDto>> UpdatePaymentAsync(UpdatePaymentDto body, CancellationToken cancellationToken = default) =>
        SendAsync<PaymentPrepareResponseDto>(HttpMethod.Post, ApiRoutes.PaymentUpdate, body, null, cancellationToken);

    /// <summary>
    /// Returns the same PaymentSetupResponseDto type as SetupSkinPaymentAsync.
    /// </summary>
    public Task<SwaggerResponse<PaymentSetupResponseDto>> SetupPaymentAsync(PaymentSetupDto body, CancellationToken cancellationToken = default) =>
        SendAsync<PaymentSetupResponseDto>(HttpMethod.Post, ApiRoutes.PaymentSetup, body, null, cancellationToken);

    /// <summary>
    /// The verify DTO goes as JSON in the body; a non-2xx status raises ApiException instead of
    /// returning a result.
    /// </summary>
    public Task<SwaggerResponse<VerifyPaymentResponseDto>> VerifyPaymentAsync(VerifyPaymentDto body, CancellationToken cancellationToken = default) =>
        SendAsync<VerifyPaymentResponseDto>(HttpMethod.Post, ApiRoutes.PaymentVerify, body, null, cancellationToken);

    /// <summary>
    /// Reads skin pricing from the skins route under the payment prefix, separate from the
    /// subscription pricing above.
    /// </summary>
    public Task<SwaggerResponse<SkinsPricingOverviewDto>> GetSkinsPricingOverviewAsync(CancellationToken cancellationToken = default) =>
        SendAsync<SkinsPricingOverviewDto>(HttpMethod.Get, ApiRoutes.SkinPricing, null, null, cancellationToken);

    /// <summary>
    /// The skin id goes only into the path, e.g. skinId 42 gives api/v1/payment/skins/42/prepare;
    /// no body is sent.
    /// </summary>
    public Task<SwaggerResponse<SkinPaymentPrepareResponseDto>> PrepareSkinPaymentAsync(long skinId, CancellationToken cancellationToken = default) =>
        SendAsync<SkinPaymentPrepareResponseDto>(HttpMethod.Post, Route(ApiRoutes.SkinPaymentPrepare, skinId), null, null, cancellationToken);

    /// <summary>
    /// Answers with the same DTO type as PrepareSkinPaymentAsync, but carries its data in a body on
    /// a fixed route.
    /// </summary>
    public Task<SwaggerResponse<SkinPaymentPrepareResponseDto>> UpdateSkinPaymentAsync(UpdateSkinPaymentDto body, CancellationToken cancellationToken = default) =>
        SendAsync<SkinPaymentPrepareResponseDto>(HttpMethod.Post, ApiRoutes.SkinPaymentUpdate, body, null, cancellationToken);

    /// <summary>
    /// The skin setup DTO differs from the subscription one, but both setup calls return
    /// PaymentSetupResponseDto.
    /// </summary>
    public Task<SwaggerResponse<PaymentSetupResponseDto>> SetupSkinPaymentAsync(SkinPaymentSetupDto body, CancellationToken cancellationToken = default) =>
        SendAsync<PaymentSetupResponseDto>(HttpMethod.Post, ApiRoutes.SkinPaymentSetup, body, null, cancellationToken);
}

public partial class CytavanApiSyncClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// Passing MessagePackType as accept asks for MessagePack; the body is decoded that way only if
    /// the response Content-Type matches exactly, else as JSON. With null the request asks for
    /// JSON.
    /// </summary>
    public Task<SwaggerResponse<DataSyncDto>> GetDataAsync(string? accept = null, CancellationToken cancellationToken = default) =>
        SendAsync<DataSyncDto>(HttpMethod.Get, ApiRoutes.SyncData, null, accept, cancellationToken);

    /// <summary>
    /// The string goes through JsonContent, so the profile text travels as a quoted JSON string
    /// inside the body.
    /// </summary>
    public Task<SwaggerResponse> UploadUserProfileAsync(string body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Put, ApiRoutes.UserProfile, body, cancellationToken);

    /// <summary>
    /// DELETE on the same path that UploadUserProfileAsync PUTs to; the path carries no id.
    /// </summary>
    public Task<SwaggerResponse> RemoveUserProfileAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Delete, ApiRoutes.UserProfile, null, cancellationToken);
}

public partial class CytavanApiUserClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>On success the token comes back in the WWW-Authenticate header ("Bearer token").</summary>
    public Task<SwaggerResponse<UserDto>> LogInAsync(UserLoginDto body, CancellationToken cancellationToken = default) =>
        SendAsync<UserDto>(HttpMethod.Post, ApiRoutes.UserLogin, body, null, cancellationToken);

    /// <summary>Refusals come as ApiException&lt;ICollection&lt;string&gt;&gt; with AccountError names.</summary>
    public Task<SwaggerResponse> RegisterAsync(UserRegisterDto body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.UserRegister, body, cancellationToken);

    /// <summary>
    /// Query escapes the address, e.g. a+b@x becomes email=a%2Bb%40x; an empty or 204 answer gives
    /// false, the default of bool.
    /// </summary>
    public Task<SwaggerResponse<bool>> CheckEmailExistsAsync(string email, CancellationToken cancellationToken = default) =>
        SendAsync<bool>(HttpMethod.Get, Query(ApiRoutes.UserEmailExists, ("email", email)), null, null, cancellationToken);

    /// <summary>
    /// Works like CheckEmailExistsAsync, with the escaped name sent as the username parameter.
    /// </summary>
    public Task<SwaggerResponse<bool>> CheckUsernameExistsAsync(string username, CancellationToken cancellationToken = default) =>
        SendAsync<bool>(HttpMethod.Get, Query(ApiRoutes.UserUsernameExists, ("username", username)), null, null, cancellationToken);

    /// <summary>
    /// Either value may be null because Query drops null pairs: only a username sends
    /// ?username=..., and neither leaves a bare "?".
    /// </summary>
    public Task<SwaggerResponse> RequestPasswordResetAsync(string? username, string? email, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, Query(ApiRoutes.UserPasswordReset, ("username", username), ("email", email)), null, cancellationToken);

    /// <summary>
    /// No body or id is sent, so the request carries only the bearer token, if the provider has
    /// one.
    /// </summary>
    public Task<SwaggerResponse> ResendVerificationEmailAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.UserVerificationEmail, null, cancellationToken);

    /// <summary>
    /// GET on the bare user path; the same path is used with PUT by EditUserAsync and DELETE by
    /// DeleteUserAsync.
    /// </summary>
    public Task<SwaggerResponse<UserDto>> GetUserAsync(CancellationToken cancellationToken = default) =>
        SendAsync<UserDto>(HttpMethod.Get, ApiRoutes.User, null, null, cancellationToken);

    /// <summary>
    /// PUT returns the user DTO as the server answers it after the edit.
    /// </summary>
    public Task<SwaggerResponse<UserDto>> EditUserAsync(UserEditDto body, CancellationToken cancellationToken = default) =>
        SendAsync<UserDto>(HttpMethod.Put, ApiRoutes.User, body, null, cancellationToken);

    /// <summary>
    /// Reads the premium overview DTO with a plain GET on the user premium route.
    /// </summary>
    public Task<SwaggerResponse<PremiumOverviewDto>> ListPremiumPurchasesAsync(CancellationToken cancellationToken = default) =>
        SendAsync<PremiumOverviewDto>(HttpMethod.Get, ApiRoutes.UserPremium, null, null, cancellationToken);

    /// <summary>
    /// The reference is escaped into the path; the answer is read as a string through JSON (or
    /// MessagePack if so marked), so a body that fails to decode raises ApiException.
    /// </summary>
    public Task<SwaggerResponse<string>> DownloadInvoiceAsync(string invoiceReference, CancellationToken cancellationToken = default) =>
        SendAsync<string>(HttpMethod.Get, Route(ApiRoutes.UserInvoice, invoiceReference), null, null, cancellationToken);

    /// <summary>
    /// Body-less POST; success is shown only by a 2xx status.
    /// </summary>
    public Task<SwaggerResponse> CancelSubscriptionAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.UserSubscriptionCancel, null, cancellationToken);

    /// <summary>
    /// DELETE on the user path with no body; only status and headers come back.
    /// </summary>
    public Task<SwaggerResponse> DeleteUserAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Delete, ApiRoutes.User, null, cancellationToken);

    /// <summary>Refusals come as ApiException&lt;ProblemDetails&gt;.</summary>
    public Task<SwaggerResponse<VoucherRedemptionResultDto>> RedeemItemVoucherAsync(string code, CancellationToken cancellationToken = default) =>
        SendAsync<VoucherRedemptionResultDto>(HttpMethod.Post, Route(ApiRoutes.UserVoucher, code), null, null, cancellationToken);

    /// <summary>
    /// Body-less POST on the free-trial notified route; no result is read.
    /// </summary>
    public Task<SwaggerResponse> FreeTrialUserHasBeenNotifiedAsync(CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.UserFreeTrialNotified, null, cancellationToken);

    /// <summary>
    /// A 204 or empty answer gives null here, not an empty collection.
    /// </summary>
    public Task<SwaggerResponse<ICollection<AchievementDto>>> ListAchievementsAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<AchievementDto>>(HttpMethod.Get, ApiRoutes.UserAchievements, null, null, cancellationToken);

    /// <summary>
    /// The ids are sent as one JSON array, e.g. [3, 7]; an empty sequence still sends [].
    /// </summary>
    public Task<SwaggerResponse> AchievementUserHasBeenNotifiedAsync(IEnumerable<long> body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.UserAchievementsNotified, body, cancellationToken);

    /// <summary>
    /// The achievement id travels only in the path, via Route.
    /// </summary>
    public Task<SwaggerResponse> SelectAchievementAsync(long achievementId, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, Route(ApiRoutes.UserAchievementSelect, achievementId), null, cancellationToken);

    /// <summary>
    /// Returns the unlocked achievement as an AchievementDto read from the response.
    /// </summary>
    public Task<SwaggerResponse<AchievementDto>> UnlockAchievementAsync(UnlockAchievementDto body, CancellationToken cancellationToken = default) =>
        SendAsync<AchievementDto>(HttpMethod.Post, ApiRoutes.UserAchievementUnlock, body, null, cancellationToken);

    /// <summary>
    /// As with ListAchievementsAsync, an empty answer yields null rather than an empty collection.
    /// </summary>
    public Task<SwaggerResponse<ICollection<NotificationDto>>> ListNotificationsAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<NotificationDto>>(HttpMethod.Get, ApiRoutes.UserNotifications, null, null, cancellationToken);
}

public partial class CytavanApiBannerClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// GET on the banners route; null on a 204 or empty body.
    /// </summary>
    public Task<SwaggerResponse<ICollection<BannerDto>>> GetBannersAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<BannerDto>>(HttpMethod.Get, ApiRoutes.Banners, null, null, cancellationToken);
}

public partial class CytavanApiStatisticsClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// The uploads go as one JSON array of GameStatUploadDto; only status and headers come back.
    /// </summary>
    public Task<SwaggerResponse> UploadGameStatisticsAsync(IEnumerable<GameStatUploadDto> body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.GameStatistics, body, cancellationToken);
}

public partial class CytavanApiSurveyClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>Sends the SurveyJS result JSON; the answer is the reward voucher, if any.</summary>
    public Task<SwaggerResponse<VoucherDto>> SubmitAsync(long surveyId, string body, CancellationToken cancellationToken = default) =>
        SendAsync<VoucherDto>(HttpMethod.Post, Route(ApiRoutes.Survey, surveyId), body, null, cancellationToken);
}

public partial class CytavanApiGameClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>The cheats of one game version as the signed-in user may use them.</summary>
    public Task<SwaggerResponse<CheatClientDto>> GetCheatsAsync(long versionId, CancellationToken cancellationToken = default) =>
        SendAsync<CheatClientDto>(HttpMethod.Get, Route(ApiRoutes.GameVersionCheats, versionId), null, null, cancellationToken);

    /// <summary>
    /// accept is passed through as in GetDataAsync, so the guide can be asked for as MessagePack;
    /// null keeps JSON.
    /// </summary>
    public Task<SwaggerResponse<GuideDetailsDto>> GetGuideDetailsAsync(long guideId, string? accept, CancellationToken cancellationToken = default) =>
        SendAsync<GuideDetailsDto>(HttpMethod.Get, Route(ApiRoutes.GuideDetails, guideId), null, accept, cancellationToken);
}

public partial class CytavanApiForumClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// GET of all forum categories as one collection.
    /// </summary>
    public Task<SwaggerResponse<ICollection<ForumCategoryDto>>> GetForumOverviewAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<ForumCategoryDto>>(HttpMethod.Get, ApiRoutes.Forum, null, null, cancellationToken);

    /// <summary>
    /// The category id goes into the path, and the answer is the collection of that category's
    /// threads.
    /// </summary>
    public Task<SwaggerResponse<ICollection<ForumThreadDto>>> GetCategoryAsync(long categoryId, CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<ForumThreadDto>>(HttpMethod.Get, Route(ApiRoutes.ForumCategory, categoryId), null, null, cancellationToken);

    /// <summary>
    /// The thread id goes into the path; the answer bundles the thread's posts in one DTO.
    /// </summary>
    public Task<SwaggerResponse<ForumThreadPostListDto>> GetThreadAsync(long threadId, CancellationToken cancellationToken = default) =>
        SendAsync<ForumThreadPostListDto>(HttpMethod.Get, Route(ApiRoutes.ForumThread, threadId), null, null, cancellationToken);

    /// <summary>Create and edit refusals come as ApiException&lt;ProblemDetails&gt; whose Detail names the error.</summary>
    public Task<SwaggerResponse<ForumThreadDto>> CreateThreadAsync(ForumThreadAddDto body, CancellationToken cancellationToken = default) =>
        SendAsync<ForumThreadDto>(HttpMethod.Post, ApiRoutes.ForumThreads, body, null, cancellationToken);

    /// <summary>
    /// Thread id in the path, new post in the body; the created post comes back as ForumPostDto.
    /// </summary>
    public Task<SwaggerResponse<ForumPostDto>> CreatePostAsync(long threadId, ForumPostAddDto body, CancellationToken cancellationToken = default) =>
        SendAsync<ForumPostDto>(HttpMethod.Post, Route(ApiRoutes.ForumThreadPosts, threadId), body, null, cancellationToken);

    /// <summary>
    /// PUT on the post's own path by post id, not by thread id.
    /// </summary>
    public Task<SwaggerResponse<ForumPostDto>> EditPostAsync(long postId, ForumPostEditDto body, CancellationToken cancellationToken = default) =>
        SendAsync<ForumPostDto>(HttpMethod.Put, Route(ApiRoutes.ForumPost, postId), body, null, cancellationToken);

    /// <summary>
    /// Both id and flag travel in the URL: postId 5 with isUpvote false gives
    /// api/v1/forum/posts/5/vote?isUpvote=false, as Query lowercases booleans.
    /// </summary>
    public Task<SwaggerResponse> VoteOnPostAsync(long postId, bool isUpvote, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, Query(Route(ApiRoutes.ForumPostVote, postId), ("isUpvote", isUpvote)), null, cancellationToken);

    /// <summary>
    /// Both values are escaped, so a search for "a&amp;b" arrives as the single parameter
    /// searchString=a%26b.
    /// </summary>
    public Task<SwaggerResponse<ICollection<ForumSearchDto>>> SearchForumAsync(string searchString, string tab, CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<ForumSearchDto>>(HttpMethod.Get, Query(ApiRoutes.ForumSearch, ("searchString", searchString), ("tab", tab)), null, null, cancellationToken);
}

public partial class CytavanApiGameRequestClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// GET with no parameters; the whole list of requests is returned in one collection.
    /// </summary>
    public Task<SwaggerResponse<ICollection<GameRequestDto>>> SearchGameRequestsAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<GameRequestDto>>(HttpMethod.Get, ApiRoutes.GameRequests, null, null, cancellationToken);

    /// <summary>
    /// The request id goes into the path via Route.
    /// </summary>
    public Task<SwaggerResponse<GameRequestDto>> GetGameRequestByIdAsync(long gameRequestId, CancellationToken cancellationToken = default) =>
        SendAsync<GameRequestDto>(HttpMethod.Get, Route(ApiRoutes.GameRequest, gameRequestId), null, null, cancellationToken);

    /// <summary>
    /// Casting a vote POSTs a body to a fixed route, while removal DELETEs by request id in the
    /// path.
    /// </summary>
    public Task<SwaggerResponse> VoteOnGameRequestAsync(GameRequestVoteDto body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, ApiRoutes.GameRequestVote, body, cancellationToken);

    /// <summary>
    /// DELETE by the game request id; only status and headers come back.
    /// </summary>
    public Task<SwaggerResponse> RemoveVoteOnGameRequestAsync(long gameRequestId, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Delete, Route(ApiRoutes.GameRequestVoteRemove, gameRequestId), null, cancellationToken);
}

public partial class CytavanApiGamePlatformRequestClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// The path id is a game id, and the answer is the vote info of that game's platform requests.
    /// </summary>
    public Task<SwaggerResponse<ICollection<GamePlatformRequestVoteInfoDto>>> FetchGamePlatformRequestAsync(long gameId, CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<GamePlatformRequestVoteInfoDto>>(HttpMethod.Get, Route(ApiRoutes.GamePlatformRequests, gameId), null, null, cancellationToken);

    /// <summary>
    /// Returns the same collection type as the fetch call, so the caller can take the list from
    /// this response.
    /// </summary>
    public Task<SwaggerResponse<ICollection<GamePlatformRequestVoteInfoDto>>> VoteOnGamePlatformRequestAsync(GamePlatformRequestVoteDto body, CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<GamePlatformRequestVoteInfoDto>>(HttpMethod.Post, ApiRoutes.GamePlatformRequestVote, body, null, cancellationToken);

    /// <summary>
    /// A DELETE that still reads a typed body; here the path id is the platform request id, not the
    /// game id.
    /// </summary>
    public Task<SwaggerResponse<ICollection<GamePlatformRequestVoteInfoDto>>> RemoveVoteOnGamePlatformRequestAsync(long gamePlatformRequestId, CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<GamePlatformRequestVoteInfoDto>>(HttpMethod.Delete, Route(ApiRoutes.GamePlatformRequestVoteRemove, gamePlatformRequestId), null, null, cancellationToken);
}

public partial class CytavanApiTicketClient(string baseUrl, HttpClient httpClient, CytavanClientAuthenticationStateProvider? authProvider = null)
    : CytavanApiClientBase(baseUrl, httpClient, authProvider)
{
    /// <summary>
    /// GET of the user's ticket overviews with no parameters.
    /// </summary>
    public Task<SwaggerResponse<ICollection<TicketOverviewDto>>> GetTicketOverviewAsync(CancellationToken cancellationToken = default) =>
        SendAsync<ICollection<TicketOverviewDto>>(HttpMethod.Get, ApiRoutes.Tickets, null, null, cancellationToken);

    /// <summary>
    /// The ticket id goes into the path, and the whole conversation comes back as one DTO.
    /// </summary>
    public Task<SwaggerResponse<TicketConversationDto>> GetConversationAsync(long ticketId, CancellationToken cancellationToken = default) =>
        SendAsync<TicketConversationDto>(HttpMethod.Get, Route(ApiRoutes.Ticket, ticketId), null, null, cancellationToken);

    /// <summary>Answers the new ticket's id.</summary>
    public Task<SwaggerResponse<long>> CreateTicketAsync(TicketCreateDto body, CancellationToken cancellationToken = default) =>
        SendAsync<long>(HttpMethod.Post, ApiRoutes.Tickets, body, null, cancellationToken);

    /// <summary>
    /// The answer DTO is posted to the ticket's answers route; no result body is read.
    /// </summary>
    public Task<SwaggerResponse> AnswerTicketAsync(long ticketId, TicketAnswerDto body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, Route(ApiRoutes.TicketAnswers, ticketId), body, cancellationToken);
}
