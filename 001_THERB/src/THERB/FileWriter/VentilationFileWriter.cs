/*
 * Writes the ventilation input file for a Building, with one block for each ventilation type of
 * every non-null room, numbered across the whole building. Each block gives the receiving room,
 * then the supply room or 0 for outdoor air, then a weekday row and a weekend-and-holiday row of
 * hourly rates. Rates given in ACH are converted to volume flow using the room volume. The text is
 * built completely before the file is opened, so a missing schedule throws without touching the
 * file; the written text is returned.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

using SystemFile = System.IO.File;


using System.Linq;
using THERB.Room;
using THERB.Schedule;


namespace THERB.FileWriter
{
    public class VentilationFileWriter : IWriter
    {
        public string WriteToFile(object data, string filePath)
        {

            if(data is not Building building)
            {
                throw new ArgumentException("Input data is not of type Building");
            }

            var sb = new StringBuilder();
            // Serial numbers start at 1 and keep counting across rooms rather than restarting for
            // each room.
            int counter = 1;

            foreach (var room in building.Rooms)
            {

                if (room == null) continue; // Skip null rooms

                // Each ventilation type yields one block; the "###" format prints the counter
                // without padding (7 becomes "7"), and the receiving room number is right-aligned
                // in ten characters.
                foreach (var ventType in room.VentilationTypes)
                {

                    // Serial Number of Ventilation Pathway
                    sb.AppendLine(counter.ToString("###") + " Serial number of ventilation pathway (m3/h)"); counter++;

                    // ID of the room that air is coming in
                    sb.AppendLine((room.No).ToString().PadLeft(10) + "   <--- inflow into room (no.)");

                    // Serial number of the Outdoor or Connected Room
                    string inflowLine = (ventType.SupplyRoom != null) ? (ventType.SupplyRoom.No).ToString().PadLeft(10) + "   <--- inflow from outdoor air (0) or adjacent room (no.)" : "         0   <--- inflow from outdoor air (0) or adjacent room (no.)";
                    // A null SupplyRoom is written as 0 for outdoor air; otherwise the supply
                    // room's number is used.
                    sb.AppendLine(inflowLine);

                    // weekday
                    var weekdayHeader = new StringBuilder("Weekdays");
                    // The header lists hours 0 to 23, with hour 0 in a two-character field right
                    // after "Weekdays" and the other hours in ten-character fields.
                    for (int i = 0; i < 24; i++)
                    {
                        if (i == 0)
                        {
                            weekdayHeader.Append($"{i,2}");
                        }
                        else
                        {
                            weekdayHeader.Append($"{i,10}");
                        }
                    }
                    sb.AppendLine(weekdayHeader.ToString());

                    var weekday = new StringBuilder();
                    // Value rows start with four spaces, then give each rate in a ten-wide field
                    // with three decimals.
                    weekday.Append("    ");
                    // A missing schedule, weekday entry or hourly list throws here; because the
                    // file is opened only after the loop, nothing is written in that case.
                    if (ventType.Schedule?.Weekday?.HourlyVentilations != null)
                    {
                        foreach (var schedule in ventType.Schedule.Weekday.HourlyVentilations)
                        {
                            double ventRate = schedule.VentilationRate;


                            //send this version for the C++ to do the chance value.
                            if (ventType.Unit== VentilationUnit.ACH)
                            {
                                // ACH rates become volume flow by multiplying by room.Volume: 0.5
                                // with a volume of 200 gives 100.000.
                                ventRate *= room.Volume;
                            }

                            // FormattableString.Invariant keeps a dot as the decimal mark whatever
                            // the current culture is.
                            weekday.Append(FormattableString.Invariant($"{ventRate,10:F3}"));
                        }
                        sb.AppendLine(weekday.ToString());
                    }
                    else
                    {
                        // Handle the case when schedule is null
                        throw new InvalidOperationException("VentilationType schedule is not set for Room " + room.GetDisplayName() + ". Please ensure that all VentilationType instances have a valid Schedule configured.");
                    }

                    // The weekend row uses the same layout, the same null check and the same ACH
                    // conversion as the weekday row.
                    sb.AppendLine("Saturdays Sundays and holidays");
                    var weekend = new StringBuilder();
                    weekend.Append("    ");
                    if (ventType.Schedule?.Weekend?.HourlyVentilations != null)
                    {
                        foreach (var schedule in ventType.Schedule.Weekend.HourlyVentilations)
                        {
                            double ventRate = schedule.VentilationRate;

                            //send this version for the C++ to do the chance value.
                            if (ventType.Unit == VentilationUnit.ACH)
                            {
                                ventRate = ventRate * room.Volume;
                            }
                            weekend.Append(FormattableString.Invariant($"{ventRate,10:F3}"));
                        }
                        sb.AppendLine(weekend.ToString());
                    }
                    else
                    {
                        // Handle the case when schedule is null
                        throw new InvalidOperationException("VentilationType schedule is not set for Room " + room.GetDisplayName() + ". Please ensure that all VentilationType instances have a valid Schedule configured.");
                    }

                }
            }



            string result = sb.ToString();


            // FileMode.Create truncates an existing file, and UTF8Encoding(false) writes no byte
            // order mark.
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (var sw = new StreamWriter(fs, new UTF8Encoding(false)))
            {
                sw.Write(result);
                sw.Flush();
            }

 

                // Returns the same text that was written.
                return result;


        }
    }
}
