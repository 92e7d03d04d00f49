/*
 * Message that carries the new base folder; PathService publishes it whenever the base is set.
 */
using CalviTor.Patch.Core.Utilities.Messaging;

namespace CalviTor.Patch.Core.IO.Paths.Messages
{
    public readonly struct BasePathChangedMessage : ICoreMessage
    {
        public readonly BasePath BasePath;

        public BasePathChangedMessage(BasePath basePath)
        {
            BasePath = basePath;
        }
    }
}
