/*
 * Turns a StartupData object into the fixed-layout startup text file and writes it to disk.
 * WriteToFile checks the input type and has BuildStartupText build the whole text in memory. It
 * then overwrites the target file in UTF-8 without a byte order mark and returns the same text.
 * BuildStartupText writes one value per line in a fixed order: nine file names, then dates, day
 * counts, site and ground values, and heat transfer coefficients. BuildFixedColumnLine builds each
 * of these lines, padding the value so its trailing "! label" starts at the same column.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using THERB.Schedule;
using THERB.Startup;
using THERB.Room;
using SystemFile = System.IO.File;

namespace THERB.FileWriter
{
    public class StartFileWriter : IWriter
    {
        public StartFileWriter()
        {
        }

        public string WriteToFile(object data, string filePath)
        {


            // Any other object, null included, is rejected before the file is opened, so an
            // existing file is left as it was.
            if (data is not StartupData startup)
                throw new ArgumentException("Data must be of type StartupData", nameof(data));

            string content = BuildStartupText(startup);
            
            // Append set to false replaces any existing content, and UTF8Encoding(false) writes no
            // byte order mark.
            using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                writer.Write(content);
            }
            
            // The returned string is exactly the text that was written to the file.
            return content;
        }


        private string BuildStartupText(StartupData startup)
        {
            var sb = new StringBuilder();

            // The nine file-name lines are indented five spaces; the value lines further down get
            // no indent.
            int leftIndent = 5;

            // program model
            // output file
            // weather data
            // envelope data
            // building information
            // room data
            // schedule file
            // ventilation  file
            // output  file

            var product = startup.Product;
            // The first line holds the lowercased text of Product.
            sb.AppendLine(BuildFixedColumnLine(product.ToString().ToLowerInvariant(), "program model", leftIndent));
            // Only the file name part of each path is written and the directories are dropped; a
            // null path gives null from Path.GetFileName, and the ?? turns that into an empty
            // value column.
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.OutputFileName) ?? "", "output file name", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.WeatherDataFile) ?? "", "weather data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.WallFile) ?? "", "envelope data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.BuildingFile) ?? "", "building data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.RoomFile) ?? "", "room data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.ScheduleFile) ?? "", "schedule data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.VentilationFile) ?? "", "ventilation data", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(Path.GetFileName(startup.DataFiles.OutputSettingsFile) ?? "", "output data", leftIndent));

            // From here on, values start at column zero and are right-aligned with PadLeft instead
            // of being indented.
            leftIndent = 0;

            // Start year
            // Start month
            // Start day
            // number of calc days
            // number of preperatory calc days
            // Latitude (deg)
            // Longitude (deg)
            // Longitude of the standard meridian (deg)
            // Reference direction (deg)
            // solar absorptance of ground surface
            // emissivity of ground surface
            // interval time for simulation (sec)
            // initial temperature (C)
            // inital relative humidity (%)
            // convective inside heat transfer coefficient (W/m2K)
            // convective outside heat transfer coefficient (W/m2K)
            // radiative  inside heat transfer coefficient (W/m2K)
            // radiative  outside heat transfer coefficient (W/m2K)

            sb.AppendLine(BuildFixedColumnLine(startup.StartDate.Year.ToString().PadLeft(5) ?? "", "year", leftIndent));
            // Integer values are right-aligned in a five-character field, so month 7 becomes four
            // spaces followed by 7.
            sb.AppendLine(BuildFixedColumnLine(startup.StartDate.Month.ToString().PadLeft(5) ?? "", "start month", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.StartDate.Day.ToString().PadLeft(5) ?? "", "start day", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.CalculationDays.ToString().PadLeft(5) ?? "", "calculation days", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.PreCalculationDays.ToString().PadLeft(5) ?? "", "run-up days", leftIndent));
            // Decimal values use two decimals in the invariant culture, so the decimal mark is a
            // dot, right-aligned in seven characters: 35.5 becomes "  35.50". Wider values are not
            // cut.
            sb.AppendLine(BuildFixedColumnLine(startup.BuildingLocation.SiteLatitude.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7)?? "", "latitude  [degree]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.BuildingLocation.SiteLongitude.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "longitude [degree]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.BuildingLocation.MeridianLongitude.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "longitude of standard time point [degree]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.BuildingLocation.Orientation.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "reference direction [degree]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.GroundSurface.SolarAbsorptance.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "solar absorptance of ground surface", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.GroundSurface.LongwaveEmissivity.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "emissivity of ground surface", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.TimeInterval.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "time interval [sec]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.InitialTemperature.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "initial temperature [celsius deg]", leftIndent));
            sb.AppendLine(BuildFixedColumnLine(startup.InitialRelativeHumidity.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) ?? "", "initial relative humidity [%]", leftIndent));
            // Inside and outside coefficients share one line, inside in a seven-wide field and
            // outside in a nine-wide field right after it: 4.5 and 23 give "   4.50    23.00".
            sb.AppendLine(BuildFixedColumnLine(startup.ConvectiveHeatTransfer.Inside.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) + startup.ConvectiveHeatTransfer.Outside.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(9), "set-values of convective heat transfer coefficient [W/(m2 K)] (i = 1:inside, 2:outside)", leftIndent));
            // This label ends with a CR LF and AppendLine adds another line break, so the text
            // ends with an empty line.
            sb.AppendLine(BuildFixedColumnLine(startup.RadiativeHeatTransfer.Inside.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) + startup.RadiativeHeatTransfer.Outside.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(9), "set-values of radiative  heat transfer coefficient [W/(m2 K)] (i = 1:inside, 2:outside)\r\n", leftIndent));

            return sb.ToString();
        }


        /// <summary>
        /// Builds the indent and the value, then spaces up to commentColumn, then "! " and the
        /// label. Example: an indent of 5 plus a 10-character value ends at position 15, so 54
        /// spaces are added and "!" lands at index 69. If the value already reaches or passes that
        /// column, a single space is used and the label shifts right; the value is never cut.
        /// </summary>
        static string BuildFixedColumnLine(string? mainText, string? comment, int leftIndent, int commentColumn = 69)
        {
            // A null value or label is treated as empty, giving a line of only padding and "! ".
            if (mainText == null)
                mainText = string.Empty;
            if (comment == null)
                comment = string.Empty;

            var sb = new StringBuilder();

            // Add left indent
            if (leftIndent > 0)
                sb.Append(' ', leftIndent);

            // Add main text
            sb.Append(mainText);

            // Calculate where to place the comment
            int currentPos = leftIndent + mainText.Length;
            int spacesNeeded = commentColumn - currentPos;
            if (spacesNeeded < 1)
                spacesNeeded = 1; // Always at least one space

            sb.Append(' ', spacesNeeded);
            sb.Append("! ");
            sb.Append(comment);

            return sb.ToString();
        }
            }
}
