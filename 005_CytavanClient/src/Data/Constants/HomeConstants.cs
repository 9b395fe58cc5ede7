/*
 * Holds home page counts: games per slide, a cap on my games and a version count.
 */
namespace Cytavan.Client.Data.Constants;

public class HomeConstants
{
	public HomeConstants()
	{
	}

	public static readonly int HomeGameCountPerSlide = 3;
	public static readonly int HomeMyGamesMaxCount = 60;
    public static readonly int LatestGameVersionCount = 100;
}
