/*
 * Converts a DailySchedule to and from a JSON object of seven parallel arrays, one per hourly
 * field, rather than a list of hour objects. Read collects each named array and requires every
 * array to hold exactly 24 entries. It then combines index i of each array into the HourlySchedule
 * for entry i. Write does the reverse: it projects each field across the hourly schedules and
 * emits each array as one raw line with comma-space separators. Enum values travel as their names
 * and numbers use invariant culture, so the text does not depend on the machine's locale.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using THERB.Schedule;

namespace THERB.DataSet
{
    public class DailyScheduleJsonConverter : JsonConverter<DailySchedule>
    {
        public override DailySchedule Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException("Expected StartObject token");

            // Arrays start empty so that a property missing from the JSON reaches validation with
            // a count of 0 and is reported by name.
            var airConditionState = new List<AirConditionState>();
            var tempLow = new List<double>();
            var tempHigh = new List<double>();
            var heatGain = new List<double>();
            var humidityLow = new List<double>();
            var humidityHigh = new List<double>();
            var moistureGen = new List<double>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    string propertyName = reader.GetString()!;
                    // Advances onto the property's value, so each reader helper starts positioned
                    // on the array's StartArray token.
                    reader.Read();

                    // Property names are matched case-sensitively, and a later duplicate property
                    // replaces the earlier array.
                    switch (propertyName)
                    {
                        case "AirConditionState":
                            airConditionState = ReadEnumArray<AirConditionState>(ref reader, options);
                            break;
                        case "TempLow":
                            tempLow = ReadDoubleArray(ref reader);
                            break;
                        case "TempHigh":
                            tempHigh = ReadDoubleArray(ref reader);
                            break;
                        case "HeatGain":
                            heatGain = ReadDoubleArray(ref reader);
                            break;
                        case "HumidityLow":
                            humidityLow = ReadDoubleArray(ref reader);
                            break;
                        case "HumidityHigh":
                            humidityHigh = ReadDoubleArray(ref reader);
                            break;
                        case "MoistureGen":
                            moistureGen = ReadDoubleArray(ref reader);
                            break;
                    }
                }
            }
            // Verify all arrays have exactly 24 elements
            ValidateArrayLength(airConditionState, "AirConditionState");
            ValidateArrayLength(tempLow, "TempLow");
            ValidateArrayLength(tempHigh, "TempHigh");
            ValidateArrayLength(heatGain, "HeatGain");
            ValidateArrayLength(humidityLow, "HumidityLow");
            ValidateArrayLength(humidityHigh, "HumidityHigh");
            ValidateArrayLength(moistureGen, "MoistureGen");

            // All seven arrays are known to hold 24 entries here, so index i picks the same hour
            // from each and none of the lookups can go out of range.
            var hourlySchedules = new List<HourlySchedule>();
            for (int i = 0; i < 24; i++)
            {
                hourlySchedules.Add(new HourlySchedule(
                    airConditionState[i],
                    tempLow[i],
                    tempHigh[i],
                    heatGain[i],
                    humidityLow[i],
                    humidityHigh[i],
                    moistureGen[i]
                ));
            }

            return new DailySchedule(hourlySchedules);
        }

        public override void Write(Utf8JsonWriter writer, DailySchedule value, JsonSerializerOptions options)
        {
            // The hour count is not checked here, so a schedule with other than 24 hours is
            // written but would fail Read's validation.
            writer.WriteStartObject();

            // Extract values into separate arrays
            WriteCompactEnumArray(writer, "AirConditionState",
                value.HourlySchedules.Select(h => h.AirConditionState), options);
            WriteCompactDoubleArray(writer, "TempLow",
                value.HourlySchedules.Select(h => h.TempLow));
            WriteCompactDoubleArray(writer, "TempHigh",
                value.HourlySchedules.Select(h => h.TempHigh));
            WriteCompactDoubleArray(writer, "HeatGain",
                value.HourlySchedules.Select(h => h.HeatGain));
            WriteCompactDoubleArray(writer, "HumidityLow",
                value.HourlySchedules.Select(h => h.HumidityLow));
            WriteCompactDoubleArray(writer, "HumidityHigh",
                value.HourlySchedules.Select(h => h.HumidityHigh));
            WriteCompactDoubleArray(writer, "MoistureGen",
                value.HourlySchedules.Select(h => h.MoistureGen));

            writer.WriteEndObject();
        }

        /// <summary>
        /// Leaves the reader on the array's EndArray token so Read's loop continues with the next
        /// property; tokens that are not strings are skipped, and a string that Enum.TryParse
        /// cannot turn into T throws.
        /// </summary>
        private List<T> ReadEnumArray<T>(ref Utf8JsonReader reader, JsonSerializerOptions options) where T : struct, Enum
        {
            var list = new List<T>();
            if (reader.TokenType != JsonTokenType.StartArray)
                throw new JsonException("Expected StartArray token");

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                    break;

                if (reader.TokenType == JsonTokenType.String)
                {
                    string stringValue = reader.GetString()!;
                    if (Enum.TryParse<T>(stringValue, out T value))
                    {
                        list.Add(value);
                    }
                    else
                    {
                        throw new JsonException($"Invalid enum value: {stringValue}");
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Only Number tokens are kept; a null or string element is skipped, which shortens the
        /// list and makes the length check fail.
        /// </summary>
        private List<double> ReadDoubleArray(ref Utf8JsonReader reader)
        {
            var list = new List<double>();
            if (reader.TokenType != JsonTokenType.StartArray)
                throw new JsonException("Expected StartArray token");

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                    break;

                if (reader.TokenType == JsonTokenType.Number)
                {
                    list.Add(reader.GetDouble());
                }
            }
            return list;
        }

        private void WriteCompactEnumArray<T>(Utf8JsonWriter writer, string propertyName,
            IEnumerable<T> values, JsonSerializerOptions options) where T : struct, Enum
        {
            // Each value is quoted using its ToString text, which is the name form that
            // Enum.TryParse reads back.
            string compactArray = "[" + string.Join(", ",
                values.Select(v => $"\"{v}\"")) + "]";
            writer.WritePropertyName(propertyName);
            // The prepared text is inserted as-is, keeping the whole array on one line regardless
            // of the writer's indentation setting.
            writer.WriteRawValue(compactArray);
        }

        private void WriteCompactDoubleArray(Utf8JsonWriter writer, string propertyName,
            IEnumerable<double> values)
        {
            // Invariant culture keeps '.' as the decimal separator, so 22.5 is written as 22.5
            // even where the local format would give 22,5, which JSON would not accept as one
            // number.
            string compactArray = "[" + string.Join(", ",
                values.Select(v => v.ToString(CultureInfo.InvariantCulture))) + "]";
            writer.WritePropertyName(propertyName);
            writer.WriteRawValue(compactArray);
        }

        /// <summary>
        /// Throws with the property name and the actual count, so a TempLow array of 23 numbers
        /// gives "TempLow array must contain exactly 24 elements, but contained 23".
        /// </summary>
        private void ValidateArrayLength<T>(List<T> array, string propertyName)
        {
            if (array.Count != 24)
            {
                throw new JsonException(
                    $"{propertyName} array must contain exactly 24 elements, but contained {array.Count}");
            }
        }
    }
}
