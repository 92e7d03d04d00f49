namespace CalviTor.Patch.Core.Utilities.Messaging
{
    /// <summary>
    /// Marks a message that an <see cref="ICorePublisher"/> can deliver.
    /// </summary>
    public interface ICoreMessage
    {
    }
}
