/*
 * Holds filters for searching game requests: free text, a set of request states, and a sort order
 * that defaults to TopGames.
 */
using System.Collections.Generic;
using Cytavan.Models.Enums;

namespace Cytavan.Models.Game;
public class FilterGameRequestModel
{
    public string SearchString { get; set; }
    public IEnumerable<GameRequestStates> States { get; set; }
    public GameSearchSort Sort { get; set; } = GameSearchSort.TopGames;
    public FilterGameRequestModel()
    {
        // States starts as an empty list, so callers can enumerate it without a null check.
        States = new List<GameRequestStates>();
    }
}
