/*
 * Writes an RDAT file with one fixed-width line per wall of each room, each followed by lines for
 * the windows and interior doors in that wall. Sequence numbers are assigned on the Building
 * before any line is built, because each line reads the element's per-room number from
 * GetSequenceNumber. A line holds the room number, sequence number, element number of its
 * construction or window type, surface number and indoor flag in 5 columns each, then an 8-column
 * adjacency code from GenerateAdjacencyCondition. The text is written to the given path and also
 * returned.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using THERB.Room;


namespace THERB.FileWriter
{

    /// <summary>
    /// Class that handles the generation of RDAT files.
    /// </summary>
    public class RdatWriter : IWriter
    {
        #region Constructor
        public RdatWriter()
        {
        }

        #endregion

        public string WriteToFile(object data, string filePath)
        {
            // This is a cast rather than a check, so data that is not a Building throws
            // InvalidCastException here.
            Building building = (Building)data;
            // Must run before the loop, which reads .Value of GetSequenceNumber(room.No) for every
            // wall, window and door.
            building.AssignSequenceNumbers();

            var rdatBuilder = new StringBuilder();

            // Six orientations in the order south, west, north, east, downward, upward, matching
            // the column order GenerateHeader uses for its per-orientation wall counts.
            List<SurfaceOrientation> orientationList = new List<SurfaceOrientation>();
            orientationList.Add(SurfaceOrientation.South);
            orientationList.Add(SurfaceOrientation.West);
            orientationList.Add(SurfaceOrientation.North);
            orientationList.Add(SurfaceOrientation.East);
            orientationList.Add(SurfaceOrientation.Downward);
            orientationList.Add(SurfaceOrientation.Upward);

            foreach (var room in building.Rooms)
            {
                var roomDataBuilder = new StringBuilder();
                List<BuildingSurface> walls = room.GetAllWallsAsList();

                // Written as 1 or 0 on every wall, window and door line of this room.
                int isIndoor = room.IsIndoor ? 1 : 0;

                // Generate data for all walls in a room
                foreach (var wall in walls)
                {
                    roomDataBuilder.Append($"{room.No.ToString().PadLeft(5)}");
                    roomDataBuilder.Append($"{wall.GetSequenceNumber(room.No).Value.ToString().PadLeft(5)}");

                    // Orientation is not written to the line, but a wall without one stops the
                    // whole export. So does a missing ConstructionType, whose ElementNumber is
                    // needed next.
                    if (!wall.Orientation.HasValue) throw new Exception("Orientation is null.");
                    if (wall.ConstructionType == null) throw new Exception("ConstructionType is null.");

                    roomDataBuilder.Append($"{((int)wall.ConstructionType.ElementNumber).ToString().PadLeft(5)}");
                    roomDataBuilder.Append($"{wall.No.ToString().PadLeft(5)}");
                    roomDataBuilder.Append($"{isIndoor.ToString().PadLeft(5)}");

                    // For interior walls and floors/ceilings, the neighbour is the room on the
                    // other side if GetOtherRoom finds one, else the explicit AdjacentRoomNo, else
                    // this room's own number. Other surface types keep 0 and must not carry an
                    // AdjacentRoomNo, or the export stops.
                    int adjRoomNo = 0;
                    if (wall.SurfaceType == SurfaceType.InteriorWall ||
                        wall.SurfaceType == SurfaceType.FloorAndCeiling)
                    {
                        var otherRoom = wall.GetOtherRoom(room);

                        if (otherRoom!=null)
                            adjRoomNo = otherRoom.No;
                        else if (!wall.AdjacentRoomNo.HasValue)
                            adjRoomNo = room.No; // No adjacent room was found and is assumed to be adiabatic.
                        else
                            adjRoomNo = wall.AdjacentRoomNo.Value;

                    }
                    else if(wall.AdjacentRoomNo.HasValue)
                    {
                        throw new InvalidOperationException($"Adjacent room No.{wall.AdjacentRoomNo} is specified for Ex-wall.(Room {room.No},{wall.LocalName}).\nPlease specify the adjacent room number in combination with the ConstructionType of the In-wall.");
                    }
                    // Windows and doors below reuse this wall's adjRoomNo, so a door in an
                    // interior wall gets the same neighbour room as its wall.
                    roomDataBuilder.AppendLine(GenerateAdjacencyCondition(wall, adjRoomNo));

                    // Generate data for all windows in a wall and in-doors
                    if (wall.HasWindow || wall.HasInteriorDoor)
                    {
                        foreach (var window in wall.Windows)
                        {
                            roomDataBuilder.Append($"{room.No.ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{window.GetSequenceNumber(room.No).Value.ToString().PadLeft(5)}");

                            if (!window.Orientation.HasValue) throw new Exception("Orientation is null.");
                            if (window.WindowType == null) throw new Exception("WindowType is null.");

                            roomDataBuilder.Append($"{((int)window.WindowType.ElementNumber).ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{window.No.ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{isIndoor.ToString().PadLeft(5)}");
                            roomDataBuilder.AppendLine(GenerateAdjacencyCondition(window, adjRoomNo));
                        }

                        foreach (var door in wall.InteriorDoors)
                        {
                            roomDataBuilder.Append($"{room.No.ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{door.GetSequenceNumber(room.No).Value.ToString().PadLeft(5)}");

                            if (!door.Orientation.HasValue) throw new Exception("Orientation is null.");
                            if (door.ConstructionType == null) throw new Exception("WindowType is null.");

                            roomDataBuilder.Append($"{((int)door.ConstructionType.ElementNumber).ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{door.No.ToString().PadLeft(5)}");
                            roomDataBuilder.Append($"{isIndoor.ToString().PadLeft(5)}");
                            roomDataBuilder.AppendLine(GenerateAdjacencyCondition(door, adjRoomNo));
                        }
                    }

                }
                // Each room's lines are built separately and appended in Building.Rooms order.
                rdatBuilder.Append(roomDataBuilder);
            }

            // WriteAllText replaces any existing file at filePath.
            System.IO.File.WriteAllText(filePath, rdatBuilder.ToString());
            return rdatBuilder.ToString();
        }

        #region "No. of walls in SSEW up down for each room"
        /// <summary>
        /// For each room, writes its number, then one 5-column wall count per orientation in the
        /// list's order, then their sum. With six orientations and counts 2, 1, 2, 1, 1, 1, the
        /// last column is 8.
        /// </summary>
        private static void GenerateHeader(Building building, StringBuilder rdat, List<SurfaceOrientation> orientations)
        {
            foreach (var room in building.Rooms) // Iterate all rooms in this building.
            {
                rdat.Append(room.No.ToString().PadLeft(5));

                int wallCount = 0;
                int totalWallCount = 0;
                foreach (var orientation in orientations)
                {
                    wallCount = room.GetWallCount(orientation);
                    rdat.Append(wallCount.ToString().PadLeft(5));

                    // For checksum.
                    totalWallCount += wallCount;
                }

                rdat.AppendLine(totalWallCount.ToString().PadLeft(5));
            }
        }
        #endregion

        /// <summary>
        /// Packs surface type and neighbour room into one number: the SurfaceType value times 1000
        /// plus the room number, right-aligned in 8 columns. A type with value 2 facing room 5
        /// gives 2005, so the two parts stay apart only while room numbers are below 1000.
        /// </summary>
        private static string GenerateAdjacencyCondition(SurfaceBase surf, int adjRoomNo)
        {
            return ((int)surf.SurfaceType * 1000 + adjRoomNo).ToString().PadLeft(8);
        }
    }
}
