// Stand-in for the THERB simulation program (no simulation), written for THERB UI's build.
// THERB is an outside program and is not rebuilt here. Like THERB, it is started as
//     therb "<full path of the start file>"
// from any working directory. It reads the start file (StartFileWriter's format), checks that
// each data file it names exists beside the start file, and writes the output CSV that the start
// file names, beside it, with a header line only: "time" and the outputs that the output
// settings file lists.

namespace TherbStandIn
{
    internal static class Program
    {
        // Lines 2 to 9 of the start file name files, each line "     <name>   ! <comment>".
        // Line 1 is the program model; the lines after 9 hold numbers.
        private const int OutputLine = 2;
        private const int OutputSettingsLine = 9;

        private static readonly string[] Labels =
        {
            "output file",
            "weather data",
            "envelope data",
            "building data",
            "room data",
            "schedule data",
            "ventilation data",
            "output data"
        };

        private static int Main(string[] args)
        {
            if (args.Length < 1 || string.IsNullOrWhiteSpace(args[0]))
            {
                Console.Error.WriteLine("usage: therb <start file>");
                return 2;
            }

            string startFile = Path.GetFullPath(args[0]);
            if (!File.Exists(startFile))
            {
                Console.Error.WriteLine($"therb: start file not found: {startFile}");
                return 1;
            }

            string folder = Path.GetDirectoryName(startFile);
            string[] lines = File.ReadAllLines(startFile);
            if (lines.Length < OutputSettingsLine)
            {
                Console.Error.WriteLine($"therb: {startFile} has {lines.Length} lines; a start file has at least {OutputSettingsLine}");
                return 2;
            }

            var names = new string[Labels.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = MainText(lines[OutputLine - 1 + i]);
                if (names[i].Length == 0)
                {
                    Console.Error.WriteLine($"therb: line {OutputLine + i} of {startFile} names no {Labels[i]} file");
                    return 2;
                }
            }

            // Every name but the output CSV is a data file that must exist.
            for (int i = 1; i < names.Length; i++)
            {
                string path = Path.Combine(folder, names[i]);
                if (!File.Exists(path))
                {
                    Console.Error.WriteLine($"therb: {Labels[i]} file not found: {path}");
                    return 1;
                }
            }

            var columns = new List<string> { "time" };
            string outputSettings = Path.Combine(folder, names[names.Length - 1]);
            foreach (string line in File.ReadAllLines(outputSettings))
            {
                if (line.Trim().Length > 0)
                {
                    columns.Add(line.Trim());
                }
            }

            string csv = Path.Combine(folder, names[0]);
            File.WriteAllText(csv, string.Join(",", columns) + Environment.NewLine);

            Console.WriteLine($"therb (stand-in, no simulation): read {Path.GetFileName(startFile)} "
                + $"({MainText(lines[0])}), found {names.Length - 1} data files, "
                + $"wrote {names[0]} (header only, {columns.Count} columns)");
            return 0;
        }

        // The text before the " !" comment marker, trimmed.
        private static string MainText(string line)
        {
            int marker = line.IndexOf(" !", StringComparison.Ordinal);
            string text = marker >= 0 ? line.Substring(0, marker) : line;
            return text.Trim();
        }
    }
}
