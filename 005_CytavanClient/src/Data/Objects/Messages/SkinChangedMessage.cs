/*
 * Wraps a SkinTitlebarColorModel as a toolkit messenger message, carrying new titlebar colors to
 * recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Cytavan.Client.Data.Objects.Messages;
internal class SkinChangedMessage : ValueChangedMessage<SkinTitlebarColorModel>
{
    public SkinChangedMessage(SkinTitlebarColorModel colorModel) : base(colorModel)
    {
    }
}
