using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Minotia.Json
{
    /// <summary>
    /// The game's JSON for its value objects, as Unity serialises them: public instance fields by
    /// name (nested classes, lists, arrays and dictionaries included); properties, [NonSerialized]
    /// fields, read-only fields and events or other delegates are left out. System.Text.Json does
    /// the reading and writing.
    /// </summary>
    public static class JsonSerializer
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        public static string Encode(object obj)
        {
            return obj == null ? "null" : System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T Decode<T>(string json)
        {
            return System.Text.Json.JsonSerializer.Deserialize<T>(json, options);
        }

        /// <summary>
        /// Overwrites the fields of target that json names; the others keep their values.
        /// </summary>
        public static void Decode(object target, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (FieldInfo field in SerializedFields(target.GetType()))
                {
                    JsonElement value;
                    if (doc.RootElement.TryGetProperty(field.Name, out value))
                    {
                        field.SetValue(target, value.Deserialize(field.FieldType, options));
                    }
                }
            }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            return Array.FindAll(type.GetFields(BindingFlags.Public | BindingFlags.Instance),
                f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType));
        }

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (FieldInfo field in SerializedFields(info.Type))
            {
                JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }
        }
    }
}
