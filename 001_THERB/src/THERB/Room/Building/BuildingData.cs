using System;
using System.Collections.Generic;
using System.Linq;
using THERB.Construction;
using THERB.Schedule;

namespace THERB.Room
{
    /// <summary>
    /// Building data type class (corresponds to C# class object only)
    /// </summary>
    public class Building
    {
        private double? _thermalCapacity = null;
        private double? _humidityCapacity = null;
        private bool? _hamCalculation = null;

        /// <summary>
        /// room data
        /// </summary>
        public Rooms Rooms { get; set; }
        public List<Shading> Shadings { get; set; } = new List<Shading>();

        // Add monthly air condition modes support (12 months)
        public MonthlyAirConditionMode[] MonthlyModes { get; private set; } = new MonthlyAirConditionMode[12];

        // Add weekly operation schedule support (7 days)
        public bool[] WeeklyOperation { get; private set; } = new bool[7];

        /// <summary>
        /// default constructor
        /// </summary>
        public Building() 
        {
            Rooms = new Rooms();
        }

        public Building(Rooms rooms)
        {
            this.Rooms = rooms;
        }

        ///<summary>
        /// Method to deep copy this instance
        /// </summary>
        public Building Clone()
        {
            // MemberwiseClone copies the nullable capacity fields and the HAM flag by value; the
            // reference members are replaced below so the copy does not share these collections.
            Building cloned = (Building)MemberwiseClone();
            cloned.Rooms = this.Rooms.Clone();
            // A new list holding the same Shading objects, so adding or removing shadings is
            // independent but editing a shading affects both buildings.
            cloned.Shadings = new List<Shading>(this.Shadings);
            // Array.Clone gives a new 12-element array; if MonthlyAirConditionMode is a reference
            // type, its elements are shared with the original.
            cloned.MonthlyModes = (MonthlyAirConditionMode[])this.MonthlyModes.Clone();
            cloned.WeeklyOperation = (bool[])this.WeeklyOperation.Clone();
            return cloned;
        }

        /// <summary>
        /// 建物熱容量 (kJ/K)。HAn熱容量モード “なし” の場合は設定しない。
        /// </summary>
        public double? ThermalCapacity
        {
            get => _thermalCapacity;
            set
            {
                // Null means the capacity is not set and is accepted. Zero or a negative value
                // throws and leaves the previous value in place.
                if (value != null && value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(ThermalCapacity), "Thermal capacity must be greater than zero.");
                }
                _thermalCapacity = value;
            }
        }

        /// <summary>
        /// 建物調湿容量 (kg/kg (DA)) 。HAM調湿容量モード “なし” の場合は設定しない。
        /// </summary>
        public double? HumidityCapacity
        {
            get => _humidityCapacity;
            set
            {
                // Same rule as ThermalCapacity: null clears the value, and zero or a negative
                // value throws without changing the field.
                if (value != null && value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(HumidityCapacity), "Humidity capacity must be greater than zero.");
                }
                _humidityCapacity = value;
            }
        }

        /// <summary>
        /// HAM計算
        /// </summary>
        public bool? HAMCalculation
        {
            get => _hamCalculation;
            set
            {
                // HAMCalculation is a simple boolean flag, no validation needed
                _hamCalculation = value;
            }
        }

        /// <summary>
        /// Method to get all exterior walls.
        /// </summary>
        /// <returns>All exterior walls.</returns>
        public List<BuildingSurface> GetExWalls()
        {
            List<BuildingSurface> exteriorWalls = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                // Only enabled exterior walls are kept; disabled ones are skipped here and in the
                // other typed getters.
                var walls = room.GetAllWallsAsList()
                               .Where(surf => surf.SurfaceType == SurfaceType.ExteriorWall && surf.Enabled)
                               .ToList();
                exteriorWalls.AddRange(walls.OfType<BuildingSurface>().ToList());
            }

            // Distinct drops a surface returned by more than one room, using the default equality
            // of BuildingSurface.
            return exteriorWalls.Distinct().ToList();
        }

        /// <summary>
        /// Method to get all building walls.
        /// </summary>
        /// <returns>All building walls.</returns>
        public List<BuildingSurface> GetAllBuildingWalls()
        {
            List<BuildingSurface> allBuildingWalls = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                // Unlike the typed getters, this keeps disabled surfaces and does not remove
                // duplicates, so a surface listed by two rooms appears twice.
                allBuildingWalls.AddRange(room.GetAllWallsAsList());
            }

            return allBuildingWalls;
        }


        /// <summary>
        /// Method to get all interior walls.
        /// </summary>
        /// <returns>All interior walls.</returns>
        public List<BuildingSurface> GetInWalls()
        {
            List<BuildingSurface> interiorWalls = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                var walls = room.GetAllWallsAsList()
                               .Where(surf => surf.SurfaceType == SurfaceType.InteriorWall && surf.Enabled)
                               .ToList();
                interiorWalls.AddRange(walls.OfType<BuildingSurface>().ToList());
            }

            return interiorWalls.Distinct().ToList();
        }

        /// <summary>
        /// Method to get all floor and ceiling panels.
        /// </summary>
        /// <returns>All floor and ceiling panels.</returns>
        public List<BuildingSurface> GetFlrAndCling()
        {
            List<BuildingSurface> floorsAndCeilings = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                var panels = room.GetAllWallsAsList()
                                .Where(surf => surf.SurfaceType == SurfaceType.FloorAndCeiling && surf.Enabled)
                                .ToList();
                floorsAndCeilings.AddRange(panels.OfType<BuildingSurface>().ToList());
            }

            return floorsAndCeilings.Distinct().ToList();
        }

        /// <summary>
        /// Method to get all roof panels.
        /// </summary>
        /// <returns>All roof panels.</returns>
        public List<BuildingSurface> GetRoofs()
        {
            List<BuildingSurface> roofs = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                var panels = room.GetAllWallsAsList()
                                .Where(surf => surf.SurfaceType == SurfaceType.Roof && surf.Enabled)
                                .ToList();
                roofs.AddRange(panels.OfType<BuildingSurface>().ToList());
            }

            return roofs.Distinct().ToList();
        }

        /// <summary>
        /// Method to get all the ground.
        /// </summary>
        /// <returns>All the ground.</returns>
        public List<BuildingSurface> GetGrounds()
        {
            List<BuildingSurface> grounds = new List<BuildingSurface>();

            foreach (Room room in this.Rooms)
            {
                var panels = room.GetAllWallsAsList()
                                .Where(surf => surf.SurfaceType == SurfaceType.Ground && surf.Enabled)
                                .ToList();
                grounds.AddRange(panels.OfType<BuildingSurface>().ToList());
            }

            return grounds.Distinct().ToList();
        }

        /// <summary>
        /// List the windows.
        /// </summary>
        /// <returns>Window List.</returns>
        public List<WindowSurface> GetWindows()
        {
            List<BuildingSurface> exWalls = GetExWalls();
            List<BuildingSurface> roofs = GetRoofs();

            List<WindowSurface> windows = new List<WindowSurface>();

            // Windows are collected only from enabled exterior walls and roofs. Windows on other
            // surface types are not returned.
            foreach (BuildingSurface wall in exWalls)
            {
                // Null entries in a window list are skipped rather than passed to OfType.
                var windowsInWall = wall.Windows.Where(surf => surf != null).ToList();
                windows.AddRange(windowsInWall.OfType<WindowSurface>().ToList());
            }

            foreach (BuildingSurface roof in roofs)
            {
                var windowsInRoof = roof.Windows.Where(surf => surf != null).ToList();
                windows.AddRange(windowsInRoof.OfType<WindowSurface>().ToList());
            }

            return windows.Distinct().ToList();
        }

        /// <summary>
        /// List the interior doors.
        /// </summary>
        /// <returns>Interior door List.</returns>
        public List<InteriorDoorSurface> GetInDoors()
        {
            // Doors come from every surface, including disabled ones. Distinct below removes
            // copies from surfaces listed by two rooms.
            List<BuildingSurface> allBuildingWalls = GetAllBuildingWalls();
            List<InteriorDoorSurface> interiorDoors = new List<InteriorDoorSurface>();

            foreach (BuildingSurface wall in allBuildingWalls)
            {
                var doorsInWall = wall.InteriorDoors.Where(surf => surf != null).ToList();
                interiorDoors.AddRange(doorsInWall.OfType<InteriorDoorSurface>().ToList());
            }

            return interiorDoors.Distinct().ToList();
        }

        /// <summary>
        /// Numbers the rooms and surfaces (walls, windows, interior doors) in sequential order.
        /// </summary>
        /// <returns>A list of rooms with assigned numbers.</returns>
        public List<Room> NumberingRooms()
        {
            int exWallNo = 0;
            int inWallNo = 0;
            int flrNo = 0;
            int roofNo = 0;
            int groundNo = 0;
            int windowNo = 0;
            int intDoorNo = 0;

            // Step 1: Number the rooms
            var rooms = this.Rooms.Select((room, index) =>
            {
                room.No = index + 1;  // Sequential room numbering
                return room;
            }).ToList();

            // Clear existing surface numbers
            foreach (Room room in this.Rooms)
            {
                // Every surface is reset first so the No <= 0 test below numbers a surface only
                // once. When a second room lists the same surface, it sees a positive No and skips
                // it, together with its windows and doors.
                foreach (var wall in room.GetAllWallsAsList())
                {
                    wall.No = 0;  // Reset numbering
                }
            }

            foreach (Room room in this.Rooms)
            {
                // Step 2: Create a filtered list with new numbering.
                foreach (var wall in room.GetAllWallsAsList())
                {
                    // Disabled surfaces keep No = 0. A surface type not listed in the switch also
                    // keeps 0 but still has its windows and doors numbered.
                    if (wall.Enabled && wall.No <= 0)
                    {
                        switch (wall.SurfaceType)
                        {
                            case SurfaceType.ExteriorWall:
                                // Each surface type has its own building-wide counter. For
                                // example, room 1 has exterior walls A and B and room 2 has C,
                                // giving A=1, B=2, C=3, while the interior wall counter counts
                                // separately.
                                wall.No = ++exWallNo;
                                wall.Name = $"Exterior wall {wall.No}";
                                break;
                            case SurfaceType.InteriorWall:
                                wall.No = ++inWallNo;
                                wall.Name = $"Interior wall {wall.No}";
                                break;
                            case SurfaceType.FloorAndCeiling:
                                wall.No = ++flrNo;
                                wall.Name = $"Floor/Ceiling {wall.No}";
                                break;
                            case SurfaceType.Roof:
                                wall.No = ++roofNo;
                                wall.Name = $"Roof {wall.No}";
                                break;
                            case SurfaceType.Ground:
                                wall.No = ++groundNo;
                                wall.Name = $"Ground {wall.No}";
                                break;
                        }

                        if (wall is BuildingSurface bSurface)
                        {
                            // Window and door numbers run across the whole building in visiting
                            // order. A window on a disabled surface is not renumbered and keeps
                            // whatever No it had before.
                            foreach (var window in bSurface.Windows)
                            {
                                window.No = ++windowNo;
                                window.Name = $"Window {window.No}";
                            }

                            foreach (var door in bSurface.InteriorDoors)
                            {
                                door.No = ++intDoorNo;
                                door.Name = $"Door {door.No}";
                            }
                        }
                    }
                }
            }

            return rooms;
        }


        public List<Shading> NumberingShadings()
        {
            int shadingNo = 0;
            int shadingSurfaceNo = 0;

            // Step 1: Number the shadings
            var numberedShadings = this.Shadings.Select(shading =>
            {
                shading.No = ++shadingNo;
                shading.Name = $"Shading {shading.No}";
                return shading;
            }).ToList();

            // Step 2: Number the surfaces within each shading
            foreach (Shading shading in this.Shadings)
            {
                foreach (var surface in shading.Surfaces)
                {
                    // Surface numbers continue across shadings. If shading 1 has 3 surfaces, the
                    // first surface of shading 2 is number 4.
                    surface.No = ++shadingSurfaceNo;
                    surface.Name = $"Shading surface {surface.No}";
                }
            }

            return numberedShadings;
        }

        /// <summary>
        /// Method to get all shading surfaces from all shadings.
        /// </summary>
        /// <returns>List of all shading surfaces.</returns>
        public List<ShadingSurface> GetShadingSurfaces()
        {
            List<ShadingSurface> allShadingSurfaces = new List<ShadingSurface>();
            foreach (Shading shading in Shadings)
            {
                // Shadings with a null surface list are skipped.
                if (shading.Surfaces != null)
                {
                    allShadingSurfaces.AddRange(shading.Surfaces);
                }
            }
            return allShadingSurfaces;
        }

        /// <summary>
        /// Assigns sequence numbers to all surfaces in the building following the original logic.
        /// </summary>
        public void AssignSequenceNumbers()
        {
            // The sequence uses room.No, which NumberingRooms assigns, so rooms should be numbered
            // before this runs.
            foreach (var room in this.Rooms)
            {
                // The index restarts at 1 in each room and is shared by walls, windows and doors.
                // For example, a wall with two windows and a door takes 1, 2, 3, 4, and the next
                // wall takes 5.
                int localIndex = 1;  // Local index for each room, starting at 1

                // Assign sequence numbers to walls
                foreach (var wall in room.GetAllWallsAsList())
                {
                    wall.SetSequenceNumber(room.No, localIndex);
                    localIndex++;

                    // Assign sequence numbers to windows within the wall
                    if (wall.HasWindow)
                    {
                        foreach (var window in wall.Windows)
                        {
                            window.SetSequenceNumber(room.No, localIndex);
                            localIndex++;
                        }
                    }

                    // Assign sequence numbers to interior doors within the wall
                    if (wall.HasInteriorDoor)
                    {
                        foreach (var door in wall.InteriorDoors)
                        {
                            door.SetSequenceNumber(room.No, localIndex);
                            localIndex++;
                        }
                    }
                }
            }
        }
    }

    public class BuildingSurface : OpaqueSurface
    {
        /// <summary>
        /// Room 1 of the adjacent halves of the wall.
        /// </summary>
        public Room Room1 { get; set; }
        /// <summary>
        /// Room 2 of the adjacent halves of the wall.
        /// </summary>
        public Room Room2 { get; set; }
        /// <summary>
        /// No. of the adjacent room of the wall. If the sunlit surface name of 
        /// the adjacent room is not set, -1.
        /// </summary>
        public int? AdjacentRoomNo { get; internal set; }

        /// <summary>
        /// Method to get the adjacent room information for interior wall.
        /// </summary>
        /// <param name="currentRoom">The room currently being calculated.</param>
        /// <returns>The adjacent room ("null" if the sunlit surface name of the adjacent room is not specified).</returns>
        public Room GetOtherRoom(Room currentRoom)
        {
            // Only interior walls and floor/ceiling surfaces have two rooms. Any other type
            // throws.
            if (this.SurfaceType == THERB.Room.SurfaceType.InteriorWall || surfaceType == THERB.Room.SurfaceType.FloorAndCeiling)
            {
                // At least one room must be set. If only one is set and it is the current room,
                // the result is null.
                if (Room1 == null && Room2 == null)
                {
                    throw new ArgumentException("Room information for Interior wall/Floor&Celing is missing.");
                }

                // Rooms are matched by No, not by reference, so room numbers must be assigned and
                // unique for this to work.
                if (Room1 != null && currentRoom.No == Room1.No)
                {
                    return Room2;
                }
                else if (Room2 != null && currentRoom.No == Room2.No)
                {
                    return Room1;
                }
            }
            else
            {
                throw new Exception("This method is only available for interior walls.");
            }

            // Reached when currentRoom matches neither Room1 nor Room2.
            return null;
        }

        // list of windows attached
        private List<WindowSurface> windows = new List<WindowSurface>();

        // list of interior doors attached
        private List<InteriorDoorSurface> interiorDoors = new List<InteriorDoorSurface>();

        /// <summary>
        ///  小面の法線ベクトルからタイプを自動判定して初期化するコンストラクタ。
        ///  PANELLISTで指定されなかった場合にのみ実行。
        /// </summary>
        public BuildingSurface(Rhino.Geometry.BrepFace face) : base(face)
        {
            SurfaceTypeDeterminationFactory surfaceTypeDeterminationFactory = new SurfaceTypeDeterminationFactory();
            // The orientation decides the component type below. Sloped faces are treated as
            // floors, and an orientation outside the listed values throws.
            Orientation = surfaceTypeDeterminationFactory.GetOrientation(this);
            switch (Orientation)
            {
                case SurfaceOrientation.East:
                case SurfaceOrientation.West:
                case SurfaceOrientation.South:
                case SurfaceOrientation.North:
                    buildingComponentType = THERB.Room.BuildingComponentType.Wall;
                    break;
                case SurfaceOrientation.Upward:
                    buildingComponentType = THERB.Room.BuildingComponentType.Roof;
                    break;
                case SurfaceOrientation.Downward:
                case SurfaceOrientation.Sloped:
                    buildingComponentType = THERB.Room.BuildingComponentType.Floor;
                    break;
                default:
                    throw new System.IO.InvalidDataException("Unsupported surface orientation: " + Orientation.ToString());
            }
            // Called last, once Orientation and the component type are already set on this
            // instance.
            SurfaceType = surfaceTypeDeterminationFactory.GetSurfaceType(this);
        }
        /// <summary>
        /// 窓リスト
        /// </summary>
        public List<WindowSurface> Windows
        {
            get => windows;
            set => windows = value;
        }

        /// <summary>
        /// 建具リスト
        /// </summary>
        public List<InteriorDoorSurface> InteriorDoors
        {
            get => interiorDoors;
            set => interiorDoors = value;
        }

        /// <summary>
        /// 建具の有無
        /// </summary>
        public bool HasInteriorDoor => interiorDoors.Count > 0;

        /// <summary>
        /// 窓の有無
        /// </summary>
        public bool HasWindow => windows.Count > 0;

        internal BuildingSurface Clone()
        {
            // Deep copy
            BuildingSurface cloned = (BuildingSurface)MemberwiseClone();
            // The copy gets its own window and door objects, but Room1 and Room2 still point to
            // the same rooms as the original.
            cloned.Windows = new List<WindowSurface>();
            foreach (var window in this.Windows)
            {
                cloned.Windows.Add(window.Clone());
            }
            cloned.InteriorDoors = new List<InteriorDoorSurface>();
            foreach (var intDoor in this.InteriorDoors)
            {
                cloned.InteriorDoors.Add(intDoor.Clone());
            }
            return cloned;
        }
    }
}
