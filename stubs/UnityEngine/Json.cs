// Stand-in for Unity's JsonUtility over System.Text.Json: as Unity, only fields count (public ones), not properties
// nor references to UnityEngine.Object; nested classes, List<T>, Vector3 as {"x","y","z"}; case-sensitive names;
// fields missing from the JSON keep their initial values; numbers may come as strings.
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            foreach (var p in info.Properties.Where(p => !(p.AttributeProvider is FieldInfo) || typeof(Object).IsAssignableFrom(p.PropertyType)).ToList())
                info.Properties.Remove(p);
        }

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
