/*
 * Page sizes for forum thread, category and search listings, and game card counts for website and
 * client overviews; as const values they are copied into callers at compile time.
 */
namespace Cytavan.Models.Constants;

public class ForumPageSizeConstants
{
    public const int ThreadPageSize = 7;
    public const int CategoryPageSize = 5;

    public const int AllSearchResultPageSize = 4;
    public const int CategorySearchResultPageSize = 12;
    public const int ThreadSearchResultPageSize = 5;
    public const int PostSearchResultPageSize = 7;
    
    public const int WebsiteGameCardsOnOverview = 16;
    public const int ClientGameCardsOnOverview = 8;
}
