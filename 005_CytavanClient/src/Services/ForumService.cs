/*
 * Wraps the generated forum API client, built with a pooled HttpClient and the authentication
 * provider, and returns each forum call as a plain list, object or service result. Read calls
 * return the response payload and let exceptions reach the caller. Write calls catch API problem
 * responses and turn the Detail text into an error result. Each passes through only the error
 * names it checks and uses DefaultError for the rest. Voting turns every failure into false.
 */
using Cytavan.Models.Constants;
using Cytavan.Models.Enums;
using Cytavan.Models.Forum;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Abstractions;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;

namespace Cytavan.Client.Services;

public class ForumService : IForumService
{
    private readonly CytavanClientAuthenticationStateProvider _authProvider;
    private readonly Data.CytavanApiForumClient _apiClient;
    private readonly HttpClient _httpClient;

    /// <summary>
    /// The HttpClient is taken from a shared pool, and the auth provider is handed on to the API
    /// client as well.
    /// </summary>
    public ForumService(CytavanClientAuthenticationStateProvider authProvider)
    {
        _authProvider = authProvider;
        _httpClient = ClientHelpers.GetPooledHttpClient();
        _apiClient = new Data.CytavanApiForumClient(Data.GlobalConfigs.BaseApiUri, _httpClient, _authProvider);
    }

    public async Task<List<ForumCategoryDto>> GetForumOverviewAsync()
    {
        var response = await _apiClient.GetForumOverviewAsync();
        // ToList copies the returned collection into a new list. A null Result would throw here.
        return response.Result.ToList();
    }

    public async Task<List<ForumThreadDto>> GetCategoryAsync(long categoryId)
    {
        var response = await _apiClient.GetCategoryAsync(categoryId);
        return response.Result.ToList();
    }

    public async Task<ForumThreadPostListDto?> GetThreadAsync(long threadId)
    {
        var response = await _apiClient.GetThreadAsync(threadId);
        // Unlike the list methods, the thread payload is returned as it comes and may be null.
        return response.Result;
    }

    public async Task<IServiceResult<ForumThreadDto>> CreateThreadAsync(ForumThreadAddDto threadData)
    {
        try
        {
            var response = await _apiClient.CreateThreadAsync(threadData);
            return new ServiceResult<ForumThreadDto>(response.Result);
        }
        catch (Data.ApiException<Data.ProblemDetails> ex)
        {
            var errorResult = ex.Result;

            // Each known Detail name is passed back unchanged as the error text. For example, a
            // Detail equal to the full name of AuthorizationErrors.IsBanned gives a result
            // carrying that same name. Both the GameRequestErrors and the AuthorizationErrors
            // AccessDenied are checked. Any other Detail, or a null one, falls through to
            // DefaultError.
            if (errorResult.Detail == GameRequestErrors.ThreadMinRequiredCategory.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.ThreadMinRequiredCategory.GetFullName());
            if (errorResult.Detail == GameRequestErrors.ThreadMaxCategoriesExceeded.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.ThreadMaxCategoriesExceeded.GetFullName());
            if (errorResult.Detail == GameRequestErrors.PostNotFound.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.PostNotFound.GetFullName());
            if (errorResult.Detail == GameRequestErrors.AccessDenied.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.AccessDenied.GetFullName());
            if (errorResult.Detail == AuthorizationErrors.NotAuthorized.GetFullName())
                return new ServiceResult<ForumThreadDto>(AuthorizationErrors.NotAuthorized.GetFullName());
            if (errorResult.Detail == AuthorizationErrors.AccessDenied.GetFullName())
                return new ServiceResult<ForumThreadDto>(AuthorizationErrors.AccessDenied.GetFullName());
            if (errorResult.Detail == AuthorizationErrors.IsBanned.GetFullName())
                return new ServiceResult<ForumThreadDto>(AuthorizationErrors.IsBanned.GetFullName());
            if (errorResult.Detail == GameRequestErrors.GameAlreadyExists.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.GameAlreadyExists.GetFullName());
            if (errorResult.Detail == GameRequestErrors.PendingRequestAlreadyExists.GetFullName())
                return new ServiceResult<ForumThreadDto>(GameRequestErrors.PendingRequestAlreadyExists.GetFullName());

            return new ServiceResult<ForumThreadDto>(ErrorConstants.DefaultError);
        }
    }

    public async Task<bool> VoteOnPostAsync(long postId, bool isUpvote)
    {
        try
        {
            // Any exception from the call becomes false, so the caller learns only whether the
            // vote went through.
            await _apiClient.VoteOnPostAsync(postId, isUpvote);
            return true;
        }
        catch (Exception)
        { 
            return false;
        }
    }

    public async Task<IServiceResult<ForumPostDto>> CreatePostAsync(long threadId, ForumPostAddDto postData)
    {
        try
        {
            // Only ApiException with ProblemDetails is caught. Other exception types still reach
            // the caller.
            var response = await _apiClient.CreatePostAsync(threadId, postData);
            return new ServiceResult<ForumPostDto>(response.Result);
        }
        catch (Data.ApiException<Data.ProblemDetails> ex)
        {
            var errorResult = ex.Result;
            // Only NotAuthorized and IsBanned are passed through for posts. Access denied and every
            // other Detail become DefaultError.
            if (errorResult.Detail == AuthorizationErrors.NotAuthorized.GetFullName())
                return new ServiceResult<ForumPostDto>(AuthorizationErrors.NotAuthorized.GetFullName());
            if (errorResult.Detail == AuthorizationErrors.IsBanned.GetFullName())
                return new ServiceResult<ForumPostDto>(AuthorizationErrors.IsBanned.GetFullName());

            return new ServiceResult<ForumPostDto>(ErrorConstants.DefaultError);
        }
    }

    public async Task<List<ForumSearchDto>> SearchForumAsync(string searchString, string tab)
    {
        // The search string and tab are sent on as given, with no checks here.
        var response = await _apiClient.SearchForumAsync(searchString, tab);
        return response.Result.ToList();
    }

    public async Task<IServiceResult<ForumPostDto>> EditPostAsync(long forumPostId, ForumPostEditDto post)
    {
        try
        {
            var response = await _apiClient.EditPostAsync(forumPostId, post);
            return new ServiceResult<ForumPostDto>(response.Result);
        }
        catch (Data.ApiException<Data.ProblemDetails> ex)
        {
            var errorResult = ex.Result;
            // Edits map only NotAuthorized. IsBanned and every other Detail, including a null one,
            // end as DefaultError.
            if (errorResult.Detail == AuthorizationErrors.NotAuthorized.GetFullName())
                return new ServiceResult<ForumPostDto>(AuthorizationErrors.NotAuthorized.GetFullName());

            return new ServiceResult<ForumPostDto>(ErrorConstants.DefaultError);
        }
    }
}
