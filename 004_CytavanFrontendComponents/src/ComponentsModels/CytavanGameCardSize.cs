/*
 * Gives the two size choices for a game card: Small and Large.
 */
namespace Cytavan.FrontendComponents.ComponentsModels;

public enum CytavanGameCardSize
{
    Small,
    Large
}
