// Working replacement of the fastJSON serializer's entry point (not served by any registry): it hands
// on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace fastJSON
{
    public sealed class JSON
    {
        public static JSON Instance { get; } = new JSON();

        public T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public string ToJSON(object obj, bool indented) => JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None);
    }
}
