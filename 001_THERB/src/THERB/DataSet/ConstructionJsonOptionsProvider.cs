using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;

namespace THERB.DataSet
{
    /// <summary>
    /// Provides consistent JSON serialization options for construction data
    /// </summary>
    public static class ConstructionJsonOptionsProvider
    {
        /// <summary>
        /// One shared instance is used for every call. Enums are written as their names, and
        /// characters such as &lt; &gt; &amp; are written as they are rather than escaped.
        /// </summary>
        private static readonly JsonSerializerOptions _defaultOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = {new JsonStringEnumConverter()},
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // Prevents HTML-like escaping
        };

        /// <summary>
        /// Gets the default JsonSerializerOptions used for construction data serialization
        /// </summary>
        public static JsonSerializerOptions DefaultOptions => _defaultOptions;
    }
}
