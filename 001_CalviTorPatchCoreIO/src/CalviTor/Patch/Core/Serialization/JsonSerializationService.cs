using System.IO;
using Newtonsoft.Json;

namespace CalviTor.Patch.Core.Serialization
{
    /// <summary>
    /// JSON through Newtonsoft.Json; text that is not valid JSON for T gives default instead of
    /// throwing.
    /// </summary>
    public class JsonSerializationService : IJsonSerializationService
    {
        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T? Deserialize<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        public T? Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(new StreamReader(stream).ReadToEnd());
        }
    }
}
