using System.Linq;
using Rhino;
using Rhino.Geometry;
using THERB.Room;

namespace THERB.Utils
{
    public class RhinoUtils
    {
        /// <summary>
        /// Get the Guid of target Brep
        /// </summary>
        /// <param name="brep"></param>
        /// <returns>Guid of target Brep. If failed to find target Brep, returns Guid.Empty</returns>
        public static Guid GetBrepGuid(Brep brep)
        {
            // This scans Brep objects in the active document in order and returns the first whose
            // geometry Equals the argument. With no match the result is Guid.Empty.
            var doc = RhinoDoc.ActiveDoc;
            var guid = Guid.Empty;

            foreach (var obj in doc.Objects.FindByObjectType(Rhino.DocObjects.ObjectType.Brep))
            {
                if (obj.Geometry.Equals(brep))
                {
                    guid = obj.Id;
                    break;
                }
            }

            return guid;
        }

        /// <summary>
        /// Get Brep inromation string like Rhino "_What" command
        /// </summary>
        /// <param name="brep"></param>
        /// <returns></returns>
        public static string BrepInfo(Brep brep)
        {
            var vertices = new List<string>();

            foreach (var vertex in brep.Vertices)
            {
                // Interpolation formats numbers with the current culture, so the decimal separator
                // may be a comma.
                var location = $"({vertex.Location.X}, {vertex.Location.Y}, {vertex.Location.Z})";
                vertices.Add(location);
            }

            var joinString = string.Join(", ", vertices);

            return "Coordinates: [" + joinString + "]";
        }

        /// <summary>
        /// Gets the vertices of the outer loop of the specified Brep face.
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Point3d> GetOuterLoopVertices(BrepFace face)
        {
            if (face is null)
                throw new ArgumentNullException(nameof(face), "face is null.");

            var vertices = new List<Point3d>();

            // The loops are read from a one-face copy, so they belong only to this face.
            var duplicate = face.DuplicateFace(false);

            if (duplicate is null || duplicate.Faces.Count == 0)
                throw new InvalidOperationException("No shape data exists in BrepFace.");

            var outerLoop = duplicate.Faces[0].Loops.FirstOrDefault(l => l.LoopType == BrepLoopType.Outer);
            if (outerLoop is null)
                throw new InvalidOperationException("There is no outerLoop in BrepFace.");

            foreach (var trim in outerLoop.Trims)
            {
                var edge = trim.Edge;
                if (edge == null) continue;

                Point3d point;

                // A reversed trim runs against its edge, so its start is the edge end T1. Taking
                // each trim's start gives one vertex per trim in loop order.
                if (trim.IsReversed())
                {
                    point = edge.PointAt(edge.Domain.T1);
                }
                else
                {
                    point = edge.PointAt(edge.Domain.T0);
                }
                vertices.Add(point);
            }

            // Simplify vertices by removing nearly collinear points
            vertices = SimplifyPolylineVertices(vertices);

            return vertices;
        }

        /// <summary>
        /// Simplify a polyline by removing 3D points with smaller angles
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static List<Point3d> SimplifyPolylineVertices(List<Point3d> vertices, double tolerance = 1e-08)
        {
            // Fewer than 3 points, or null, are returned unchanged as the same list instance.
            if (vertices == null || vertices.Count < 3)
                return vertices;

            var simplified = new List<Point3d>();
            int count = vertices.Count;

            // Indices wrap around, so the first point's predecessor is the last point. Each test
            // uses original neighbours, not already simplified ones.
            for (int i = 0; i < count; i++)
            {
                var prev = vertices[(i - 1 + count) % count];
                var current = vertices[i];
                var next = vertices[(i + 1) % count];

                var v1 = current - prev;
                var v2 = next - current;

                // Check if the cross product magnitude is larger than tolerance
                if (Vector3d.CrossProduct(v1, v2).Length > tolerance)
                {
                    // The cross length is |v1||v2|sin θ, so it scales with edge length. For
                    // example, edges of 1 and 2 at 90° give 2. Repeated consecutive points give a
                    // zero vector and are dropped.
                    simplified.Add(current);
                }
            }

            return simplified;
        }

        /// <summary>
        /// Determines whether a 3D polygon (defined by a sequence of points) is convex.
        /// A convex polygon must have all its vertices arranged such that
        /// the cross product of consecutive edge vectors maintains a consistent direction (clockwise or counterclockwise).
        /// </summary>
        /// <param name="vertices">Sequence of 3D points defining the polygon in order.</param>
        /// <param name="tolerance">Tolerance for approximate comparisons.</param>
        /// <returns>True if the polygon is convex; otherwise, false.</returns>
        public static bool IsConvexPolygon(List<Point3d> vertices, double tolerance = 1e-08)
        {
            // Unlike SimplifyPolylineVertices, which returns short input unchanged, this throws.
            if (vertices == null || vertices.Count < 3)
            {
                throw new ArgumentException("Less than 3 vertices. The perimeter of the face must be defined by 3 or more points.");
            }

            int count = vertices.Count;
            Vector3d? previousCross = null;

            for (int i = 0; i < count; i++)
            {
                var p0 = vertices[i];
                var p1 = vertices[(i + 1) % count];
                var p2 = vertices[(i + 2) % count];

                var v1 = p1 - p0;
                var v2 = p2 - p1;

                var cross = Vector3d.CrossProduct(v1, v2);

                // check only if the length of the cross product is greater than the tolerance
                if (cross.Length < tolerance) continue;

                // comparison with the first cross product
                if (previousCross == null)
                {
                    // Collinear steps are skipped. The first non-degenerate cross product becomes
                    // the fixed reference and is never replaced, so if every step is degenerate
                    // the result is true.
                    previousCross = cross;
                    continue;
                }
                else
                {
                    // No change in vector direction, and the angle must be 90 degrees or less.
                    var angle = Vector3d.VectorAngle(previousCross.Value, cross);
                    // A turn whose normal lies more than 90° from the reference is treated as
                    // turning the other way.
                    if (angle > Math.PI / 2 + tolerance)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines if the given Brep is convex.
        /// </summary>
        /// <param name="brep"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsConvexBrep(Brep brep, double tolerance = 1e-05)
        {
            // An open Brep is reported as not convex rather than raising an error.
            if (!brep.IsSolid)
                return false;

            var vertices = brep.Vertices.Select(v => v.Location).ToList();

            foreach (var face in brep.Faces)
            {
                if (!face.IsPlanar())
                {
                    throw new InvalidOperationException("the face is not planar!");
                }

                // Each face is tested at the midpoint of its parameter domain. The face is planar,
                // so this point lies on its plane, which is all the half-space test needs.
                var domainU = face.Domain(0);
                var domainV = face.Domain(1);
                var u = (domainU.T0 + domainU.T1) * 0.5;
                var v = (domainV.T0 + domainV.T1) * 0.5;

                var point = face.PointAt(u, v);
                var normal = face.NormalAt(u, v);
                normal.Unitize();

                foreach (var pt in vertices)
                {
                    // Vertices lying on this face, within tolerance, are skipped.
                    if (face.ClosestPoint(pt, out double pu, out double pv))
                    {
                        var surfacePt = face.PointAt(pu, pv);
                        // allowable common vertex errors
                        if ((surfacePt - pt).Length < tolerance)
                            continue;
                    }

                    // make sure it is on or inside the pedestal
                    var dot = Vector3d.Multiply(pt - point, normal);
                    // A positive dot means the vertex is on the normal side of the face plane. Any
                    // such vertex makes the Brep non-convex, which relies on the face normals
                    // pointing outward.
                    if (dot > tolerance)
                    {
                        return false; 
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Problems are reported through addError so one pass collects them all. Wall-level
        /// exceptions in the first pass are caught, but exceptions in the visibility pass
        /// propagate.
        /// </summary>
        public static void CheckConvexity(Room.Room room, Action<string> addError, double tolerance = 0.00001)
        {
            var walls = room.GetAllWallsAsList();

            //---------------------------
            // Check convexity of wall
            //---------------------------
            foreach (var wall in walls)
            {
                try
                {
                    if (!RhinoUtils.IsConvexPolygon(GetOuterLoopVertices(wall.BrepFace)))
                    {
                        var errMsg = $"Room {room.No} {room.Name}, {wall.Name}{wall.LocalName}, The surface is not convex.";
                        addError(errMsg);
                    }
                }
                catch (Exception e)
                {
                    var errMsg = $"Room {room.No} {room.Name}, {wall.Name}{wall.LocalName}, {e.Message}";
                    addError(errMsg);
                }
            }

            //---------------------------
            // Check visibility
            //---------------------------
            for (int i = 0; i < walls.Count; i++)
            {
                var surface1 = walls[i];
                // j starts at i + 1, so each pair is visited once and only surface2 is tested as
                // seen from surface1.
                for (int j = i + 1; j < walls.Count; j++)
                {
                    var surface2 = walls[j];
                    // Walls that share a Guid are skipped.
                    if (surface1.Guid != surface2.Guid)
                    {
                        //-- Change the portion of BrepFace to a plane
                        var face1 = surface1.BrepFace;
                        var face2 = surface2.BrepFace;

                        var duplicate1 = face1.DuplicateFace(false);
                        if (duplicate1 is null || duplicate1.Faces.Count == 0)
                            throw new InvalidOperationException("No shape data exists in BrepFace.");
                        var geo1 = duplicate1.Faces[0];

                        var duplicate2 = face2.DuplicateFace(false);
                        if (duplicate2 is null || duplicate2.Faces.Count == 0)
                            throw new InvalidOperationException("No shape data exists in BrepFace.");
                        var geo2 = duplicate2.Faces[0];

                        //-- Calculation of 2 axes = normal vector of surface + barycenter of parallel surface + barycenter of direction or barycenter of other surface
                        var center1 = geo1.GetBoundingBox(true).Center;
                        var uv1 = new Point2d(geo1.Domain(0).ParameterAt(0.5), geo1.Domain(1).ParameterAt(0.5));
                        // For checking whether to use "front(true)" or "back(false)" is unclear, so we use both sides instead of the normal direction 
                        Vector3d normal1 = -geo1.NormalAt(uv1.X, uv1.Y);
                        normal1.Unitize();

                        var center2 = geo2.GetBoundingBox(true).Center;
                        var uv2 = new Point2d(geo2.Domain(0).ParameterAt(0.5), geo2.Domain(1).ParameterAt(0.5));
                        // For checking whether to use "front(true)" or "back(false)" is unclear, so we use both sides instead of the normal direction 
                        Vector3d normal2 = -geo2.NormalAt(uv2.X, uv2.Y);
                        normal2.Unitize();

                        var direction = center2 - center1;
                        direction.Unitize();

                        bool isInside = false;
                        // Determine if all vertices are within the field of view
                        var vertices = RhinoUtils.GetOuterLoopVertices(geo2);
                        // isInside ends true only if every vertex has dot >= 0. An empty vertex
                        // list leaves it false, which is reported as outside the field of view.
                        foreach (var vertex in vertices)
                        {
                            // Directions are measured from the bounding-box centre of surface1,
                            // not from a point on its trimmed face.
                            Vector3d vertexVector = vertex - center1;
                            vertexVector.Unitize();
                            var dot = Vector3d.Multiply(normal1, vertexVector);
                            // If the error value is small, set it to 0.
                            if (Math.Abs(dot) < tolerance) dot = 0;

                            // Dots near zero were snapped to 0 just above, so vertices on
                            // surface1's plane count as inside.
                            if (dot >= 0)
                            {
                                isInside = true;
                            }
                            else
                            {
                                isInside = false;
                                break;
                            }
                        }

                        // Determine if it is in a position where it can be seen surface1
                        var visible = Vector3d.Multiply(normal2, direction) <= tolerance;

                        //-- Escape output if error message is considered invalid
                        if (isInside)
                        {
                            // visible holds when surface2's negated normal does not point away
                            // from surface1's centre by more than tolerance.
                            if (!visible)
                            {
                                var errMsg = $"Room {room.No} {room.Name}, {surface2.Name}{surface2.LocalName} is not viewable from surface {surface1.Name}{surface1.LocalName} ";
                                addError(errMsg);
                            }
                        }
                        else
                        {
                            var errMsg = $"Room {room.No} {room.Name}, {surface2.Name}{surface2.LocalName} is outside the field of view of surface {surface1.Name}{surface1.LocalName} ";
                            addError(errMsg);
                        }
                    }
                }
            }
        }
    }
}
