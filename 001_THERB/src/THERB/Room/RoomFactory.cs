/*
 * Turns Rhino geometry into room data. CreateRoom splits a Brep into BuildingSurface objects filed
 * under each face's orientation, and the Install methods attach single-face window and
 * interior-door Breps to the first room surface whose face contains them. Containment is tested in
 * two steps: the two faces must be coplanar, and then every vertex of the inner face must lie on
 * the outer face within RhinoMath.ZeroTolerance. Placement problems are gathered into a text
 * report and raised as one InvalidOperationException after every input has been tried, so surfaces
 * placed before that throw stay attached.
 */
namespace THERB.Room
{
    public class RoomFactory
    {
        /// <summary>
        /// The room is registered as Room1 of each surface it creates. The BuildingSurface
        /// constructor has to set Orientation, because reading .Value on a null orientation throws
        /// InvalidOperationException.
        /// </summary>
        public Room CreateRoom(Rhino.Geometry.Brep brep, string name)
        {
            Room room = new Room(brep);
            room.Name = name;

            // ShrinkFaces changes the caller's Brep in place, and the room holds that same Brep
            // object, so the shrunken faces are the ones that become surfaces.
            brep.Faces.ShrinkFaces();

            foreach (Rhino.Geometry.BrepFace face in brep.Faces)
            {
                BuildingSurface wall = new BuildingSurface(face);
                wall.Room1 = room;
                room.AddBuildingSurfaceDic(wall.Orientation.Value, wall);
            }
            return room;
        }

        /// <summary>
        /// Windows may only sit on exterior walls or roofs. Rooms and their surfaces are searched
        /// in list order (surfaces by LocalName), and the first accepting surface takes the window.
        /// showRoomInfo adds the room name and number to each message.
        /// </summary>
        public void InstallWindowsToBuildingSurfaces(List<Room> rooms, List<Rhino.Geometry.Brep> win_geos, bool showRoomInfo)
        {
            bool flag = false;
            var unusedBrepInfoSB = new System.Text.StringBuilder();

            var ignoreInfoSB = new System.Text.StringBuilder();


            foreach (var win_geo in win_geos)
            {
                // Inputs that are not exactly one surface face are rejected before any search, and
                // that error is thrown at once rather than gathered into the report.
                Rhino.Geometry.BrepFace face = EvaluateGeometory(win_geo);

                flag = false;
                foreach (Room room in rooms)
                {
                    List<BuildingSurface> source = room.GetAllWallsAsList();
                    foreach (var wall in source)
                    {
                        if (wall.BrepFace == null) throw new NullReferenceException("BrepFace is null.");
                        // A containing face of another type is recorded below, but the search goes
                        // on, so a later exterior wall or roof can still take the window.
                        if (IsFaceContained(wall.BrepFace, face))
                        {
                            if (wall.SurfaceType == SurfaceType.ExteriorWall || wall.SurfaceType == SurfaceType.Roof)
                            {
                                WindowSurface windowSurface = new WindowSurface(face);
                                // The window takes its host's orientation, azimuth and slope.
                                windowSurface.Orientation = wall.Orientation;
                                windowSurface.Azimuth = wall.Azimuth;
                                windowSurface.Slope = wall.Slope;
                                wall.Windows.Add(windowSurface);
                                flag = true;
                                // The break leaves the surface loop and the flag check below
                                // leaves the room loop, so each window is added to one surface
                                // only.
                                break;
                            }
                            else
                            {
                                string unusedWinProc_Info =
                                    $"Window geometry placed on {wall.SurfaceType} was ignored. The geometry must be placed on an exterior wall or roof. ";
                                if (showRoomInfo) unusedWinProc_Info += $"Room : {room.Name} (Room {room.No})";
                                ignoreInfoSB.AppendLine(unusedWinProc_Info);
                            }
                        }
                    }
                    if (flag) break;
                }
                // A window that no surface accepted is listed with its geometry description, and
                // these lines go after the ignored-type messages in the final report.
                if (!flag) { unusedBrepInfoSB.AppendLine($"Unused surface : {Utils.RhinoUtils.BrepInfo(win_geo)}"); } // Record list of surfaces that are not processed.
            }
            ignoreInfoSB.Append(unusedBrepInfoSB);

            // Any recorded line makes the method throw, including an ignored-type message for a
            // window later placed elsewhere; windows already added to walls are not removed.
            if (ignoreInfoSB.Length > 0)
            {
                var infoStr = ignoreInfoSB.ToString();
                throw new InvalidOperationException(
                    (ignoreInfoSB.Length == 1 ? "Window Surface is not assigned to any Building Surfaces." : "Window Surfaces are not assigned to any Building Surfaces.") + ".\n" + infoStr);
            }
        }

        /// <summary>
        /// Uses the same search as for windows, but a door is accepted on exterior and interior
        /// walls, roofs, ground and floor/ceiling surfaces; a containing surface of any other
        /// SurfaceType is reported instead.
        /// </summary>
        public void InstallInteriorDoorsToBuildingSurfaces(List<Room> rooms, List<Rhino.Geometry.Brep> inDoor_geos, bool showRoomInfo)
        {
            bool flag = false;
            var unusedBrepInfoSB = new System.Text.StringBuilder();

            var ignoreInfoSB = new System.Text.StringBuilder();

            foreach (var inDoor_geo in inDoor_geos)
            {
                Rhino.Geometry.BrepFace face = EvaluateGeometory(inDoor_geo);

                flag = false;
                foreach (Room room in rooms)
                {
                    List<BuildingSurface> source = room.GetAllWallsAsList();
                    foreach (var wall in source)
                    {
                        if (wall.BrepFace == null) throw new NullReferenceException("BrepFace is null.");
                        if (IsFaceContained(wall.BrepFace, face))
                        {
                            if (
                                wall.SurfaceType == SurfaceType.ExteriorWall || wall.SurfaceType == SurfaceType.InteriorWall ||
                                wall.SurfaceType == SurfaceType.Roof || wall.SurfaceType == SurfaceType.Ground ||
                                wall.SurfaceType == SurfaceType.FloorAndCeiling)
                            {
                                InteriorDoorSurface doorSurface = new InteriorDoorSurface(face);
                                doorSurface.Orientation = wall.Orientation;
                                doorSurface.Azimuth = wall.Azimuth; doorSurface.Slope = wall.Slope;
                                wall.InteriorDoors.Add(doorSurface);
                                flag = true;
                                break;
                            }
                            else
                            {
                                string unusedInDoorProc_Info =
                                    $"Interior door geometry is placed on {wall.SurfaceType} was ignored.";
                                if (showRoomInfo) unusedInDoorProc_Info += $"Room : {room.Name} (Room {room.No})";
                                ignoreInfoSB.AppendLine(unusedInDoorProc_Info);
                            }
                        }
                    }
                    if (flag) break;
                }
                if (!flag) { unusedBrepInfoSB.AppendLine($"Unused surface : {Utils.RhinoUtils.BrepInfo(inDoor_geo)}"); } // Record list of surfaces that are not processed.
            }

            ignoreInfoSB.Append(unusedBrepInfoSB);

            if (ignoreInfoSB.Length > 0)
            {
                var infoStr = ignoreInfoSB.ToString();
                throw new InvalidOperationException(
                    (ignoreInfoSB.Length == 1 ? "Interior door Surface is not assigned to any Building Surfaces." : "Interior door Surfaces are not assigned to any Building Surfaces.") + "\n" + infoStr);
            }
        }

        /// <summary>
        /// Accepts a Brep with exactly one face, so both zero and several faces throw
        /// ArgumentException. The returned face is the one the containment tests compare against
        /// host faces.
        /// </summary>
        private static Rhino.Geometry.BrepFace EvaluateGeometory(Rhino.Geometry.Brep geo)
        {
            if (geo.Faces.Count != 1)
            {
                throw new ArgumentException(
                    "Multiple surface shapes are specified as a door. Only one surface shape can be specified.");
            }

            Rhino.Geometry.BrepFace face = geo.Faces[0];
            if (face == null)
            {
                throw new NullReferenceException(
                    "Geometry other than BrepFace is designated as a door.");
            }
            if (!face.IsSurface)
            {
                throw new NullReferenceException(
                    "The shape that is not a surface is designated as a door.");
            }

            return face;
        }



        /// <summary>
        /// Both faces must be planar, and a non-planar face returns false. Normals may point the
        /// same way or the opposite way, since IsParallelTo returns 1 or -1 for those. plane2's
        /// origin must also lie on plane1 within ZeroTolerance, so parallel but offset faces fail.
        /// </summary>
        public static bool AreFacesOnSamePlane(Rhino.Geometry.BrepFace face1, Rhino.Geometry.BrepFace face2)
        {
            face1.TryGetPlane(out Rhino.Geometry.Plane plane1);
            face2.TryGetPlane(out Rhino.Geometry.Plane plane2);
            if (!face1.TryGetPlane(out plane1) || !face2.TryGetPlane(out plane2))
            {
                return false; // At least one of the faces is not planar
            }

            if (face1.TryGetPlane(out plane1) && face2.TryGetPlane(out plane2))
            {
                // Plane equation
                // The first 3 of the 4 coefficients of the Plane equation (normal vector) are the same.
                // The 4th coefficient of the plane equation, the distance from the origin, is also the same.
                // the degree of inner product of normal vector = 1 or -1
                // distance between 2 planes is 0
                if (Math.Abs(plane1.Normal.IsParallelTo(plane2.Normal)) == 1 &&
                    Math.Abs(plane1.DistanceTo(plane2.Origin)) < Rhino.RhinoMath.ZeroTolerance)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Determines whether a point is on surface.
        /// </summary>
        /// <param name="point"></param>
        /// <returns>True if the point is on surface.</returns>
        public static bool IsPointOnBrepFace(Rhino.Geometry.BrepFace face, Rhino.Geometry.Point3d point)
        {
            // Projects the point onto the face and accepts it when the projection is within
            // ZeroTolerance; a failed projection counts as not on the face.
            if (face.ClosestPoint(point, out double u, out double v))
            {
                Rhino.Geometry.Point3d closestPoint = face.PointAt(u, v);
                if (point.DistanceTo(closestPoint) < Rhino.RhinoMath.ZeroTolerance)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only vertices are checked, so the inner face counts as contained when all its corners
        /// lie on the outer face; nothing else about the two faces' extents is compared.
        /// </summary>
        public static bool IsFaceContained(Rhino.Geometry.BrepFace outerFace, Rhino.Geometry.BrepFace innerFace)
        {
            if (!AreFacesOnSamePlane(outerFace, innerFace))
            {
                return false; // Not on the same plane.
            }

            // Minimum size vs. maximum size relationships are not determined in this process.
            // Since the Level is also not checked,
            // Extremely large stuff beyond tens of meters, hundreds of meters away may also match.

            // Is the 4 points of the inner surface on the outer surface exactly?
            foreach (Rhino.Geometry.BrepVertex vertex in innerFace.ToBrep().Vertices)
            {
                Rhino.Geometry.Point3d vertexLocation = vertex.Location;
                if (!IsPointOnBrepFace(outerFace, vertexLocation))
                {
                    return false; // A vertex of the inner face is not on the outer face.
                }
            }

            return true;
        }

        /// <summary>
        /// With strictlyIn true, a point lying on the Brep's boundary within ZeroTolerance does not
        /// count as inside.
        /// </summary>
        private static bool IsPointInBrep(Rhino.Geometry.Brep brep, Rhino.Geometry.Point3d point)
        {
            return brep.IsPointInside(point, Rhino.RhinoMath.ZeroTolerance, true);
        }
    }
}
