/*
 * Writes a room schedule file for a Building. It starts with optional monthly and weekly
 * air-conditioning mode lines. Then, for each room in ascending number that has a schedule, it
 * writes a room-number line and two blocks, one for weekdays and one for weekends and holidays.
 * Each block is an hour header followed by seven rows of 24 right-aligned 7-column values, each
 * row ending with a comment after "<==". The text is written as UTF-8 without a byte-order mark
 * and also returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using THERB.Room;
using THERB.Schedule;

namespace THERB.FileWriter
{
    public class ScheduleFileWriter : IWriter
    {
        public string WriteToFile(object data, string filePath)
        {
            // The IWriter entry point passes null mode lists, so files written through it never
            // contain the monthly or weekly lines.
            if (!(data is Building building))
            {
                throw new ArgumentException("Input data is not of type Building");
            }

            return WriteToFile(building, filePath, null, null);
        }

        public string WriteToFile(Building building, string filePath, List<MonthlyAirConditionMode> monthlyModes, List<WeeklyAirConditionMode> weeklyModes)
        {
            if (building == null)
            {
                throw new ArgumentException("Building cannot be null");
            }

            StringBuilder sb = new StringBuilder();

            // Write monthly and weekly data for air-conditioning controls
            if (monthlyModes != null && monthlyModes.Count == 12)
            {
                StringBuilder monthlyData = new StringBuilder();
                for (int month = 0; month < 12; month++)
                {
                    monthlyData.Append($"{(int)monthlyModes[month],4}");
                }
                monthlyData.Append("            monthly data (January - December) <== (non air-conditioning=0, heating=1, cooling=2, heating & cooling=3)");
                sb.AppendLine(monthlyData.ToString());
            }

            if (weeklyModes != null && weeklyModes.Count == 7)
            {
                StringBuilder weeklyData = new StringBuilder();
                for (int day = 0; day < 7; day++)
                {
                    weeklyData.Append($"{(int)weeklyModes[day],4}");
                }
                weeklyData.Append("                                weekly data  (Sunday - Saturday)  <== (non air-conditioning=0, air-conditioning=1)");
                sb.AppendLine(weeklyData.ToString());
            }

            // Write schedules for each room
            foreach (var room in building.Rooms.OrderBy(r => r.No))
            {
                // Rooms that are null or lack a ScheduleType or Schedule are skipped, and their
                // numbers do not appear.
                if (room?.ScheduleType?.Schedule != null)
                {
                    sb.AppendLine($"{room.No,4}   <== room no.");
                    WriteRoomDailySchedule(sb, room.ScheduleType.Schedule.Weekday, "Weekdays");
                    WriteRoomDailySchedule(sb, room.ScheduleType.Schedule.Weekend, "Saturdays Sundays and holidays");
                }
            }
            string content = sb.ToString();

            // Write to file
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false))) // No BOM
            {
                sw.Write(content);
                sw.Flush();
            }

            return content;
        }

        private void WriteRoomDailySchedule(StringBuilder sb, DailySchedule dailySchedule, string label)
        {
            StringBuilder hoursRow = new StringBuilder();
            // {label,-10} left-aligns in at least 10 columns but does not cut longer text. The
            // 30-character weekend label therefore shifts its hour numbers 20 columns further
            // right than the data rows, which start after 10 blank columns.
            hoursRow.Append($"{label,-10}");
            for (int hour = 0; hour < 24; hour++)
            {
                hoursRow.Append($"{hour,7}");
            }
            hoursRow.Append("   <== hourly data  (0:00 to 23:00)");
            sb.AppendLine(hoursRow.ToString());

            // The air-conditioning state is cast to int and passed with no format, so it prints as
            // a plain integer. The other rows use "F1", so a value of 22 prints as "   22.0".
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => (int)h.AirConditionState, null, "non air conditioning=0, air conditioning=1");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.TempLow, "F1", "set low  temperature (heating: control above set value)");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.TempHigh, "F1", "set high temperature (cooling: control below set value)");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.HeatGain, "F1", "heat generation (W)");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.HumidityLow, "F1", "set low  relative humidity (heating: control above set value)");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.HumidityHigh, "F1", "set high relative humidity (cooling: control below set value)");
            WriteScheduleRow(sb, "", dailySchedule.HourlySchedules, h => h.MoistureGen, "F1", "moisture generation (grams/room)");
        }

        /// <summary>
        /// Writes one 24-column row: hour h takes the selector's value from the h-th entry, hours
        /// beyond the list get "0", and entries after the 24th are ignored. The format is applied
        /// with the invariant culture only when one is given and the value is IFormattable;
        /// otherwise interpolation formats the value under the current culture.
        /// </summary>
        private void WriteScheduleRow<T>(StringBuilder sb, string label, List<HourlySchedule> hourlySchedules, Func<HourlySchedule, T> valueSelector, string format = null, string comment = null)
        {
            StringBuilder row = new StringBuilder();
            row.Append($"{label,-10}");
            for (int hour = 0; hour < 24; hour++)
            {
                if (hour < hourlySchedules.Count)
                {
                    T value = valueSelector(hourlySchedules[hour]);
                    if (format != null && value is IFormattable formattable)
                    {
                        row.Append($"{formattable.ToString(format, CultureInfo.InvariantCulture),7}");
                    }
                    else
                    {
                        row.Append($"{value,7}");
                    }
                }
                else
                {
                    row.Append($"{"0",7}"); // Default value if schedule is missing
                }
            }
            if (!string.IsNullOrEmpty(comment))
            {
                row.Append($"   <== {comment}");
            }
            sb.AppendLine(row.ToString());
        }

    }
}
