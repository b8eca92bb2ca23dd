/*
 * Models one thermal zone built from a closed Brep. Its bounding surfaces are kept in a dictionary
 * keyed by SurfaceOrientation, and windows and interior doors hang off those BuildingSurface
 * objects rather than off the room. Mutators add, move and drop surfaces between orientation
 * lists. Queries flatten the lists into one de-duplicated list sorted by LocalName, which
 * SetLocalNames and the window and door getters build on. Volume reads the geometry through the
 * active Rhino document's units. The two Clone overloads deep-copy schedules, ventilation types
 * and surfaces; the map-taking one lets several rooms share a single clone of a surface they both
 * list.
 */
namespace THERB.Room
{
    public class Room : EntityBase
    {
        public override string Name { get; set; } = string.Empty;
        /// <summary>
        /// Maps each orientation to its surfaces. AddBuildingSurfaceDic creates a list on the first
        /// insert for a key, so every key it adds has a list, which the remove methods may later
        /// leave empty.
        /// </summary>
        private Dictionary<SurfaceOrientation, List<BuildingSurface>> wallDictionary = new();
        private double? _thermalCapacity;
        private double? _humidityCapacity;
        private bool? _hamCalculation;

        private bool _isIndoor = true;


        public Room()
        {
            Guid = Guid.NewGuid();
            VentilationTypes = new List<Schedule.VentilationType>();
        }

        public Room(Rhino.Geometry.Brep brep)
        {
            Brep = brep ?? throw new ArgumentNullException(nameof(brep));
            Guid = Guid.NewGuid();
            VentilationTypes = new List<Schedule.VentilationType>();
        }

        public int No { get; set; }
        public Schedule.ScheduleType ScheduleType { get; set; }
        public List<Schedule.VentilationType> VentilationTypes { get; set; }
        public Rhino.Geometry.Brep Brep { get; set; }
        public Rhino.Geometry.Collections.BrepFaceList Faces { get; set; }
        public Dictionary<SurfaceOrientation, List<BuildingSurface>> WallDictionary { get => wallDictionary; set => wallDictionary = value; }

        /// <summary>
        /// Appends even when the surface is already in the list for that orientation, so the same
        /// object can be listed twice under one key.
        /// </summary>
        public void AddBuildingSurfaceDic(SurfaceOrientation ori, BuildingSurface surf)
        {
            if (!wallDictionary.ContainsKey(ori))
            {
                wallDictionary[ori] = new List<BuildingSurface>();
            }
            wallDictionary[ori].Add(surf);
        }

        /// <summary>
        /// Walks every orientation list and keeps the first occurrence of each surface, so a
        /// surface filed under two orientations, or twice under one, appears once. The Contains
        /// check makes this quadratic in the number of surfaces.
        /// </summary>
        public List<BuildingSurface> GetAllWallsAsList()
        {
            List<BuildingSurface> ret = new List<BuildingSurface>();
            foreach (List<BuildingSurface> walls in this.wallDictionary.Values)
            {
                foreach (BuildingSurface surface in walls)
                {
                    if (!ret.Contains(surface))
                    {
                        ret.Add(surface);
                    }
                }
            }
            // OrderBy is stable, so surfaces with equal LocalName, such as all still-empty names,
            // keep dictionary order, and empty names sort before any named surface.
            ret = ret.OrderBy(wall => wall.LocalName).ToList();
            return ret;
        }

        /// <summary>
        /// Removes one occurrence from every orientation list that holds the surface; keys stay
        /// even when their list becomes empty.
        /// </summary>
        public void RemoveBuildingSurfaceDic(BuildingSurface surf)
        {
            foreach (var ori in this.wallDictionary.Keys)
            {
                if (wallDictionary[ori].Contains(surf)) { wallDictionary[ori].Remove(surf); }
            }
        }

        /// <summary>
        /// Disabled surfaces are dropped from the dictionary itself, which also removes them from
        /// GetAllWallsAsList and the window and door getters; GetWallCount only skips them.
        /// </summary>
        public void RemoveDiabledBuildingSurfaceFromDic()
        {
            foreach (var ori in this.wallDictionary.Keys)
            {
                wallDictionary[ori].RemoveAll(bs => !bs.Enabled);
            }
        }

        public void MoveBuildingSurfaceDic(SurfaceOrientation orientation, BuildingSurface surf)
        {
            // Removing before re-adding keeps the surface from being listed under both its old and
            // new orientation, and Orientation is set first so the key and the surface's own field
            // agree.
            RemoveBuildingSurfaceDic(surf);
            surf.Orientation = orientation;
            AddBuildingSurfaceDic(surf.Orientation.Value, surf);
        }

        /// <summary>
        /// Returns the first key, in dictionary order, whose list holds the surface, and throws
        /// when no list does; GetSurfaceOrientation below behaves the same way.
        /// </summary>
        public SurfaceOrientation GetOrientation(BuildingSurface surf)
        {
            foreach (var ori in wallDictionary.Keys)
            {
                if (wallDictionary[ori].Contains(surf)) { return ori; }
            }
            throw new ArgumentException("The specified BuildingSurface does not have a defined orientation.");
        }

        /// <summary>
        /// Counts one for each enabled surface plus its windows and interior doors. For example,
        /// two enabled walls, one with three windows and one with one door, give 2 + 3 + 1 = 6. A
        /// key with an empty list gives 0, while a missing key throws.
        /// </summary>
        public int GetWallCount(SurfaceOrientation ori)
        {
            int i = 0;
            if (wallDictionary.ContainsKey(ori))
            {
                foreach (BuildingSurface surf in wallDictionary[ori])
                {
                    if (surf.Enabled)
                    {
                        i++;
                        i += surf.Windows.Count;
                        i += surf.InteriorDoors.Count;
                    }
                }
                return i;
            }
            else { throw new ArgumentException("The specified orientation does not exist."); }
        }

        /// <summary>
        /// Needs a Brep and an active Rhino document; the result is in cubic metres whatever the
        /// model unit.
        /// </summary>
        public double Volume
        {
            get
            {
                if (Brep != null)
                {
                    double vol = Brep.GetVolume();
                    // UnitScale gives the length factor from model units to metres, so volume
                    // scales by its cube: in millimetres the factor is 0.001 and 1e9 mm³ becomes 1
                    // m³.
                    double unitScale = Rhino.RhinoMath.UnitScale(Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem, Rhino.UnitSystem.Meters);
                    return vol * Math.Pow(unitScale, 3);
                }
                else { throw new NullReferenceException("Brep is null."); }

            }
        }

        /// <summary>
        /// Thermal capacity [Wh/K]
        /// Nullable ThermalCapacity property with validation logic
        /// </summary>
        public double? ThermalCapacity
        {
            get => _thermalCapacity;
            set
            {
                // Null means unset and is allowed; zero or negative values throw and leave the old
                // value in place, and HumidityCapacity below follows the same rule.
                if (value != null &&  value <= 0) { throw new ArgumentOutOfRangeException(nameof(ThermalCapacity), "Thermal capacity must be greater than zero."); }
                _thermalCapacity = value;
            }
        }

        /// <summary>
        /// humidity capacity [kg/(m2･%)]
        /// Nullable HumidityCapacity property with validation logic
        /// </summary>
        public double? HumidityCapacity
        {
            get => _humidityCapacity;
            set
            {
                if (value != null && value <= 0) { throw new ArgumentOutOfRangeException(nameof(HumidityCapacity), "Humidity capacity must be greater than zero."); }
                _humidityCapacity = value;
            }
        }

        /// <summary>
        /// Whether room is used for HAM calculations or not
        /// Nullable, null by default
        /// </summary>
        public bool? HAMCalculation
        {
            get => _hamCalculation;
            set => _hamCalculation = value;
        }

        /// <summary>
        /// Whether room is indoor space or not
        /// Room is indoor space by default
        /// </summary>
        public bool IsIndoor
        {
            get => _isIndoor;
            set => _isIndoor = value;
        }

        /// <summary>
        /// Copies one room on its own: each surface is cloned and owned by the new room through
        /// Room1. This is only valid before interior walls are paired, because a cloned surface
        /// that already carries Room2 makes the method throw.
        /// </summary>
        public Room Clone()
        {
            // MemberwiseClone copies Guid, No, Brep, Faces and the dictionary reference as they
            // are, so the clone shares the original's Guid and geometry until fields are replaced
            // below.
            Room cloned = (Room)this.MemberwiseClone();

            if (this.ScheduleType != null)
            {
                cloned.ScheduleType = this.ScheduleType.CloneTyped();
            }

            // A fresh list is needed because the shallow copy would otherwise share the original's
            // list; a null source list leaves the clone with an empty one.
            cloned.VentilationTypes = new List<Schedule.VentilationType>();
            if (this.VentilationTypes != null) foreach (var v in this.VentilationTypes)
                {
                    cloned.VentilationTypes.Add(v.CloneTyped());
                }
            
            Dictionary<SurfaceOrientation, List<BuildingSurface>> wld = new Dictionary<SurfaceOrientation, List<BuildingSurface>>();

            foreach (KeyValuePair<SurfaceOrientation, List<BuildingSurface>> kvp in this.WallDictionary)
            {
                List<BuildingSurface> bd = new List<BuildingSurface>();

                foreach (BuildingSurface surf in kvp.Value)
                {
                    BuildingSurface b = surf.Clone();
                    b.Room1 = cloned;
                    bd.Add(b);

                    if (b.Room2 != null)
                    {
                        throw new InvalidOperationException("There is a problem with the internal processing order." +
                                $"\nRoom {b.Room2.No} object has already been set in BuildingSurface.Room2." +
                                $"\nThis clone method should not be called after InteriorWall has been processed.");
                    }
                }
                wld[kvp.Key] = bd;
            }
            // Until this assignment the clone points at the original's dictionary, so surfaces
            // added to one room would show in the other.
            cloned.wallDictionary = wld;

            return cloned;
        }

        /// <summary>
        /// Used when cloning a set of rooms. surfaceMap is shared across calls, so a surface listed
        /// by two rooms is cloned once and both cloned rooms hold the same clone. Room1 and Room2
        /// on the cloned surfaces are not changed here; Rooms.Clone re-points them afterwards by
        /// matching Guid, which works because MemberwiseClone keeps each room's Guid.
        /// </summary>
        public Room Clone(Dictionary<BuildingSurface, BuildingSurface> surfaceMap)
        {
            Room cloned = (Room)this.MemberwiseClone();
            cloned.WallDictionary = new Dictionary<SurfaceOrientation, List<BuildingSurface>>();

            if (this.ScheduleType != null) { cloned.ScheduleType = this.ScheduleType.CloneTyped(); }
            cloned.VentilationTypes = new List<Schedule.VentilationType>();
            if (this.VentilationTypes != null) foreach (var v in this.VentilationTypes)
                {
                    cloned.VentilationTypes.Add(v.CloneTyped());
                }

            foreach (var kvp in this.WallDictionary)
            {
                var newValue = new List<BuildingSurface>();
                foreach (var surf in kvp.Value)
                {
                    // A surface already cloned for an earlier room is found here and reused
                    // instead of being cloned again.
                    if (!surfaceMap.ContainsKey(surf))
                    {
                        BuildingSurface c = surf.Clone();
                        surfaceMap[surf] = c;
                    }
                    newValue.Add(surfaceMap[surf]);
                }
                cloned.WallDictionary[kvp.Key] = newValue;
            }

            return cloned;
        }

        /// <summary>
        /// Gives each surface with an empty LocalName a name such as "(Exterior wall 2)", counting
        /// separately per SurfaceType from 1 within this room. Surfaces that already have a name
        /// keep it and do not advance the counters.
        /// </summary>
        public void SetLocalNames()
        {
            int exWallNum = 0;
            int inWallNum = 0;
            int floNum = 0;
            int roofNum = 0;
            int groundNum = 0;
            int WindowNum = 0;
            int doorNum = 0;

            // Unnamed surfaces sort first in GetAllWallsAsList, so numbering follows dictionary
            // order among them.
            foreach (var surf in this.GetAllWallsAsList())
            {
                if (surf != null)
                {
                    if (string.IsNullOrEmpty(surf.LocalName))
                    {
                        // A surface whose type has no case here keeps its empty name, but its
                        // windows and doors are still numbered below.
                        switch (surf.SurfaceType)
                        {
                            case SurfaceType.ExteriorWall:
                                surf.LocalName = $"(Exterior wall {++exWallNum})";
                                break;
                            case SurfaceType.InteriorWall:
                                surf.LocalName = $"(Interior wall {++inWallNum})";
                                break;
                            case SurfaceType.FloorAndCeiling:
                                surf.LocalName = $"(Floor/Ceiling {++floNum})";
                                break;
                            case SurfaceType.Roof:
                                surf.LocalName = $"(Roof {++roofNum})";
                                break;
                            case SurfaceType.Ground:
                                surf.LocalName = $"(Ground {++groundNum})";
                                break;
                        }

                        // Windows and doors are renamed only when their host surface was unnamed.
                        // Their counters run across all host surfaces, so the second wall's first
                        // window continues after the first wall's windows.
                        if (surf is BuildingSurface bs)
                        {
                            foreach (var w in bs.Windows)
                            {
                                w.LocalName = $"(Window {++WindowNum})";
                            }
                            foreach (var door in bs.InteriorDoors)
                            {
                                door.LocalName = $"(Door {++doorNum})";
                            }
                        }
                    }
                }
                else throw new Exception("Surfaces other than BuildingSurface are not supported.");
            }
        }

        /// <summary>
        /// Windows come out grouped by host surface in the LocalName order of GetAllWallsAsList,
        /// and GetInteriorDoorSurfaces below orders doors the same way.
        /// </summary>
        public List<THERB.Room.WindowSurface> GetWindowSurfaces()
        {
            List<THERB.Room.WindowSurface> windows = new List<THERB.Room.WindowSurface>();

            var walls = GetAllWallsAsList();
            foreach (var wall in walls)
            {
                if (wall is THERB.Room.BuildingSurface bs)
                {
                    windows.AddRange(bs.Windows);
                }
            }

            return windows;
        }

        public List<THERB.Room.InteriorDoorSurface> GetInteriorDoorSurfaces()
        {
            List<THERB.Room.InteriorDoorSurface> iDoors = new List<THERB.Room.InteriorDoorSurface>();

            var walls = GetAllWallsAsList();
            foreach (var wall in walls)
            {
                if (wall is THERB.Room.BuildingSurface bs)
                {
                    iDoors.AddRange(bs.InteriorDoors);
                }
            }

            return iDoors;
        }

        internal SurfaceOrientation GetSurfaceOrientation(BuildingSurface surf)
        {
            foreach (var kvp in wallDictionary)
            {
                if (kvp.Value.Contains(surf))
                {
                    return kvp.Key;
                }
            }
            throw new ArgumentException("The specified BuildingSurface does not have a defined orientation.");
        }

        /// <summary>
        /// No 3 with Name "Office" gives "Room 3 - Office", and an empty Name gives "Room 3". A
        /// call with no arguments binds to this overload, not to the one below.
        /// </summary>
        public string GetDisplayName()
        {
            return $"Room {No}" + (!string.IsNullOrEmpty(Name) ? " - " + Name : "");
        }

        /// <summary>
        /// Both flags false gives an empty string; includeNumber false gives the bare Name, or an
        /// empty string when Name is null.
        /// </summary>
        public string GetDisplayName(bool includeNumber = true, bool includeName = true)
        {
            if (!includeNumber && !includeName)
                return string.Empty;

            if (!includeNumber)
                return Name ?? string.Empty;

            if (!includeName || string.IsNullOrEmpty(Name))
                return $"Room {No}";

            return $"Room {No} - {Name}";
        }
    }
}
