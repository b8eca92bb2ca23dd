using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;

namespace THERB.DataSet
{
    /// <summary>
    /// Provides consistent JSON serialization options for schedule data
    /// </summary>
    public static class ScheduleJsonOptionsProvider
    {
        private static readonly JsonSerializerOptions _compactOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter(), new DailyScheduleJsonConverter() },
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // Prevents HTML-like escaping
        };

        /// <summary>
        /// Gets the JsonSerializerOptions that write each daily schedule as its 24-value arrays
        /// </summary>
        public static JsonSerializerOptions CompactOptions => _compactOptions;
    }
}
