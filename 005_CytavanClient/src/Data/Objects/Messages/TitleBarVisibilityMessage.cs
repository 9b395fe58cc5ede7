/*
 * Carries one flag, IsVisible, which defaults to false.
 */
namespace Cytavan.Client.Data.Objects.Messages
{
    internal class TitleBarVisibilityMessage
    {
        public bool IsVisible { get; set; }
    }
}
