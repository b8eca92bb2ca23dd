/*
 * Turns an OutputSettings into plain output request lines and writes them to a file. It writes one
 * line per non-null room in the env, com, acl and htg lists, in that order, then one surface
 * temperature line per room in the Surface list. Lines are joined with "\n" with no trailing
 * newline, and the same text is returned.
 */
using System;
using System.IO;
using System.Collections.Generic;
using THERB.Room;

namespace THERB.FileWriter
{
    public class OutputSettingsWriter : IWriter
    {
        public string WriteToFile(object data, string filePath)
        {
            // The as-cast yields null for any other type, which is turned into an
            // ArgumentException.
            OutputSettings outputSettings = data as OutputSettings;
            if (outputSettings == null)
            {
                throw new ArgumentException("Input data is not of type OutputSettings");
            }

            List<string> lines = new List<string>();

            AddRoomLines(lines, outputSettings.Env, "env");
            AddRoomLines(lines, outputSettings.Com, "com");
            AddRoomLines(lines, outputSettings.Acl, "acl");
            AddRoomLines(lines, outputSettings.Htg, "htg");

            AddSurfaceTemperatureLines(lines, outputSettings.Surface);

            string result = string.Join("\n", lines);
            // File.WriteAllText replaces any existing file at filePath.
            File.WriteAllText(filePath, result);

            return result;
        }

        private void AddRoomLines(List<string> lines, List<Room.Room> rooms, string suffix)
        {
            foreach (var room in rooms)
            {
                if (room != null)
                {
                    // The :000 format pads the room number to three digits, so room 7 in the env
                    // list becomes "room_007_env". Null entries are skipped, but the list itself
                    // must not be null.
                    lines.Add($"room_{room.No:000}_{suffix}");
                }
            }
        }

        private void AddSurfaceTemperatureLines(List<string> lines, List<Room.Room> rooms)
        {
            foreach (var room in rooms)
            {
                if (room != null)
                {
                    // Every surface line ends in the fixed suffix _000; room 12 gives
                    // "surface_temp_room_012_000".
                    lines.Add($"surface_temp_room_{room.No:000}_000");
                }
            }
        }


    }
}
