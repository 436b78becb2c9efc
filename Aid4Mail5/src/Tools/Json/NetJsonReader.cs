using System;
using System.Reflection;
using System.Text.Json;

namespace Aid4Mail5.Tools.Json
{
    /// <summary>
    /// Fills an existing object from one JSON reply line of the helper console.
    /// </summary>
    public static class NetJsonReader
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>
        /// Sets each public property or field of obj's runtime type that the JSON object names
        /// (nested objects and lists through System.Text.Json). Returns false when the line is not
        /// a JSON object or a member could not be converted; obj itself is never replaced, so it
        /// stays non-null and of its type, with every member that could be read.
        /// </summary>
        public static bool ReadObject(string json, ref object obj)
        {
            if (obj == null || string.IsNullOrEmpty(json))
                return false;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object)
                        return false;

                    bool output = true;
                    Type type = obj.GetType();
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        try
                        {
                            PropertyInfo propertyInfo = type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                            if (propertyInfo != null && propertyInfo.CanWrite)
                            {
                                propertyInfo.SetValue(obj, property.Value.Deserialize(propertyInfo.PropertyType, _options));
                                continue;
                            }
                            FieldInfo fieldInfo = type.GetField(property.Name, BindingFlags.Public | BindingFlags.Instance);
                            if (fieldInfo != null && !fieldInfo.IsInitOnly)
                                fieldInfo.SetValue(obj, property.Value.Deserialize(fieldInfo.FieldType, _options));
                        }
                        catch (Exception)
                        {
                            // Wrong type for this member: the others are still read.
                            output = false;
                        }
                    }
                    return output;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
