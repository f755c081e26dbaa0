// Working replacement of the fastJSON serializer's entry point (not served by any registry): it hands
// on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace fastJSON
{
    public sealed class JSON
    {
        public static JSON Instance { get; } = new JSON();

        // Like any unreadable JSON, text that holds no object ("", "null") throws rather than giving null.
        public T ToObject<T>(string json) where T : class =>
            JsonConvert.DeserializeObject<T>(json) ?? throw new JsonSerializationException("The JSON text holds no object.");

        public string ToJSON(object obj, bool indented) => JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None);
    }
}
