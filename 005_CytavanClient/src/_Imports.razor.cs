/*
 * Empty class whose Execute method does nothing when called.
 */
namespace Cytavan.Client
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
