/*
 * Holds take and page sizes for the game-explore views, plus a free-cheat count, a search-result
 * clip size and a game ID.
 */
namespace Cytavan.Client.Data.Constants;

public class GameExploreConstants
{
	public static readonly int Take4 = 4;
	public static readonly int Take6 = 6;
	public static readonly int Take8 = 8;
	public static readonly int PageSize = 15;
	public static readonly int FreeCheats = 1;
	public static readonly int SearchResultOverflowClipSize = 50;
	public static readonly long YourGameId = 4200;
}
