namespace CalviTor.Patch.Core.Utilities.Messaging
{
    public interface ICorePublisher
    {
        /// <summary>
        /// Delivers the message to its listeners before returning.
        /// </summary>
        void PublishImmediate<T>(T message) where T : ICoreMessage;
    }
}
