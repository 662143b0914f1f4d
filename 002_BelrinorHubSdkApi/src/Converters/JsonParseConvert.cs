/*
 * Deserializes a JSON string into a caller-chosen type T through Newtonsoft's
 * JsonConvert.DeserializeObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Belrinor.Hub.Sdk.Api.Converters
{
    class JsonParseConvert
    {
    }

    public static class JsonParseConvert<T>
    {
        public static T Parse(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }
    }
}
