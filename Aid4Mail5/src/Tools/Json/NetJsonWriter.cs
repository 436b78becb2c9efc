using System.Text.Encodings.Web;
using System.Text.Json;

namespace Aid4Mail5.Tools.Json
{
    /// <summary>
    /// Writes a request object as the single JSON line the helper console reads from standard
    /// input.
    /// </summary>
    public class NetJsonWriter
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            IncludeFields = true,
            // Text outside ASCII goes out as is; the console input is written as UTF-8.
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        private readonly object _obj;

        public NetJsonWriter(object obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// All public properties and fields of the object's runtime type, nulls included, on one
        /// line (line breaks inside values are escaped).
        /// </summary>
        public string BuildJson()
        {
            return JsonSerializer.Serialize(_obj, _obj.GetType(), _options);
        }
    }
}
