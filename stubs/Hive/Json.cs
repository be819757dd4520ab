// Stand-in for Hive's JSON object: hands the parsing on to System.Text.Json.
using System.Text.Json;

namespace Hive.Json
{
    public class JsonObject
    {
        private readonly JsonElement _root;

        public bool OptBoolean(string key, bool fallback)
        {
            JsonElement value;
            if (_root.TryGetProperty(key, out value) && (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False))
                return value.GetBoolean();
            return fallback;
        }

        public int OptInt32(string key, int fallback)
        {
            JsonElement value;
            int result;
            if (_root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out result))
                return result;
            return fallback;
        }
    }
}
