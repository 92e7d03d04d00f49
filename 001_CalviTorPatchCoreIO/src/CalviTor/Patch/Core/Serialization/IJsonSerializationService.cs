namespace CalviTor.Patch.Core.Serialization
{
    public interface IJsonSerializationService
    {
        string Serialize(object value);

        /// <summary>
        /// Gives null or default when the text is not valid JSON for T.
        /// </summary>
        T? Deserialize<T>(string json);

        /// <summary>
        /// Reads the stream from its current position; null or default as for a string.
        /// </summary>
        T? Deserialize<T>(Stream stream);
    }
}
