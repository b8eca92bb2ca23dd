// Stand-in for Rhino's RhinoCommon, written for THERB UI's build and tests
// (only the members the project calls). This file: planar polygonal B-reps.
// A Brep is a list of distinct vertices and, per face, the outer loop of
// vertex indices, counter-clockwise seen from the side the face's normal
// points to (outwards on a closed solid). Faces, edges, trims and loops are
// built from that on first use; edges are shared between faces.

using System.Collections.ObjectModel;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    [Serializable]
    public class Brep : GeometryBase
    {
        // Vertices closer than this are merged into one when a Brep is built.
        private const double MergeTolerance = 1e-10;

        private readonly List<Point3d> points = new List<Point3d>();
        private readonly List<int[]> loops = new List<int[]>();

        [NonSerialized]
        private Topology topology;

        /// <summary>
        /// This constructor is internal here, so code outside this assembly gets a Brep only from
        /// CreateFromBox, CreateFromCornerPoints, DuplicateBrep or BrepFace.DuplicateFace.
        /// RhinoCommon's Brep has a public parameterless constructor.
        /// </summary>
        internal Brep()
        {
        }

        // The 6 outward faces of an axis-aligned box; null for an invalid or flat box.
        public static Brep CreateFromBox(BoundingBox box)
        {
            if (!box.IsValid)
            {
                return null;
            }
            double x0 = box.Min.X, y0 = box.Min.Y, z0 = box.Min.Z;
            double x1 = box.Max.X, y1 = box.Max.Y, z1 = box.Max.Z;
            if (!(x0 < x1 && y0 < y1 && z0 < z1))
            {
                return null;
            }
            var faces = new List<Point3d[]>
            {
                // -Y (front), +X, +Y, -X: from the lower left corner seen from outside.
                new[] { new Point3d(x0, y0, z0), new Point3d(x1, y0, z0), new Point3d(x1, y0, z1), new Point3d(x0, y0, z1) },
                new[] { new Point3d(x1, y0, z0), new Point3d(x1, y1, z0), new Point3d(x1, y1, z1), new Point3d(x1, y0, z1) },
                new[] { new Point3d(x1, y1, z0), new Point3d(x0, y1, z0), new Point3d(x0, y1, z1), new Point3d(x1, y1, z1) },
                new[] { new Point3d(x0, y1, z0), new Point3d(x0, y0, z0), new Point3d(x0, y0, z1), new Point3d(x0, y1, z1) },
                // -Z (bottom), +Z (top).
                new[] { new Point3d(x0, y0, z0), new Point3d(x0, y1, z0), new Point3d(x1, y1, z0), new Point3d(x1, y0, z0) },
                new[] { new Point3d(x0, y0, z1), new Point3d(x1, y0, z1), new Point3d(x1, y1, z1), new Point3d(x0, y1, z1) },
            };
            return FromPolygons(faces);
        }

        // A one-face Brep through 4 corners in the given order (two equal corners make a
        // triangle); null when fewer than 3 distinct corners remain or the face has no area.
        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            var corners = new List<Point3d> { corner1, corner2, corner3, corner4 };
            var distinct = new List<Point3d>();
            foreach (Point3d p in corners)
            {
                if (distinct.Count == 0 || distinct[distinct.Count - 1].DistanceTo(p) > tolerance)
                {
                    distinct.Add(p);
                }
            }
            while (distinct.Count > 1 && distinct[0].DistanceTo(distinct[distinct.Count - 1]) <= tolerance)
            {
                distinct.RemoveAt(distinct.Count - 1);
            }
            if (distinct.Count < 3 || !(Geo.AreaVector(distinct).Length > 0))
            {
                return null;
            }
            // Corners that do not lie in one plane still give a single flat polygon face here,
            // whose surface shows this only through its deviation. RhinoCommon builds a bilinear
            // surface through the four corners instead.
            return FromPolygons(new[] { distinct });
        }

        internal static Brep FromPolygons(IEnumerable<IList<Point3d>> polygons)
        {
            var brep = new Brep();
            foreach (IList<Point3d> polygon in polygons)
            {
                var loop = new List<int>();
                foreach (Point3d p in polygon)
                {
                    int index = brep.points.FindIndex(q => q.DistanceTo(p) <= MergeTolerance);
                    if (index < 0)
                    {
                        index = brep.points.Count;
                        brep.points.Add(p);
                    }
                    if (loop.Count == 0 || loop[loop.Count - 1] != index)
                    {
                        loop.Add(index);
                    }
                }
                while (loop.Count > 1 && loop[0] == loop[loop.Count - 1])
                {
                    loop.RemoveAt(loop.Count - 1);
                }
                brep.loops.Add(loop.ToArray());
            }
            return brep;
        }

        private Topology Topo
        {
            get
            {
                if (topology == null)
                {
                    topology = new Topology(this, points, loops);
                }
                return topology;
            }
        }

        public BrepFaceList Faces
        {
            get { return Topo.Faces; }
        }

        public BrepVertexList Vertices
        {
            get { return Topo.Vertices; }
        }

        /// <summary>
        /// Edges and Surfaces are plain read-only lists here, where RhinoCommon gives a
        /// BrepEdgeList and a BrepSurfaceList.
        /// </summary>
        public IReadOnlyList<BrepEdge> Edges
        {
            get { return Topo.Edges; }
        }

        public IReadOnlyList<Surface> Surfaces
        {
            get { return Topo.Surfaces; }
        }

        // Closed: every edge is shared by exactly two faces.
        public bool IsSolid
        {
            get { return Topo.Faces.Count > 0 && Topo.Edges.All(e => e.TrimCount == 2); }
        }

        public bool IsValid
        {
            get
            {
                return loops.Count > 0
                    && points.All(p => p.IsFinite)
                    && Topo.Faces.All(f => f.loopPoints.Length >= 3 && f.area > 0);
            }
        }

        public Brep DuplicateBrep()
        {
            var copy = new Brep();
            copy.points.AddRange(points);
            copy.loops.AddRange(loops.Select(l => (int[])l.Clone()));
            return copy;
        }

        public double GetArea()
        {
            return Topo.Faces.Sum(f => f.area);
        }

        // The enclosed volume (divergence theorem over the faces); 0 when not closed.
        public double GetVolume()
        {
            return IsSolid ? Math.Abs(SignedVolume()) : 0.0;
        }

        internal double SignedVolume()
        {
            if (points.Count == 0)
            {
                return 0;
            }
            Point3d r = points[0];
            double sum = 0;
            foreach (BrepFace face in Topo.Faces)
            {
                Point3d[] pts = face.loopPoints;
                for (int i = 1; i + 1 < pts.Length; i++)
                {
                    Vector3d a = pts[0] - r;
                    Vector3d b = pts[i] - r;
                    Vector3d c = pts[i + 1] - r;
                    sum += Vector3d.Multiply(a, Vector3d.CrossProduct(b, c));
                }
            }
            return sum / 6.0;
        }

        // The same faces and the same vertex set, within the tolerance.
        public bool IsDuplicate(Brep other, double tolerance)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // This method compares only the face count, the vertex count and the vertex positions.
            // It does not compare which vertices each face joins or which way a face points,
            // whereas RhinoCommon compares the geometry itself.
            if (loops.Count != other.loops.Count || points.Count != other.points.Count)
            {
                return false;
            }
            return points.All(p => other.points.Any(q => p.DistanceTo(q) <= tolerance))
                && other.points.All(p => points.Any(q => p.DistanceTo(q) <= tolerance));
        }

        // Inside by the winding number of the closed surface around the point.
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (!IsSolid)
            {
                return false;
            }
            foreach (BrepFace face in Topo.Faces)
            {
                if (face.DistanceToPolygon(point) <= tolerance)
                {
                    return !strictlyIn;
                }
            }
            double solidAngle = 0;
            foreach (BrepFace face in Topo.Faces)
            {
                Point3d[] pts = face.loopPoints;
                for (int i = 1; i + 1 < pts.Length; i++)
                {
                    solidAngle += TriangleSolidAngle(pts[0] - point, pts[i] - point, pts[i + 1] - point);
                }
            }
            return Math.Abs(solidAngle) > 2 * Math.PI;
        }

        private static double TriangleSolidAngle(Vector3d a, Vector3d b, Vector3d c)
        {
            double la = a.Length, lb = b.Length, lc = c.Length;
            double numerator = Vector3d.Multiply(a, Vector3d.CrossProduct(b, c));
            double denominator = la * lb * lc + Vector3d.Multiply(a, b) * lc
                + Vector3d.Multiply(a, c) * lb + Vector3d.Multiply(b, c) * la;
            return 2 * Math.Atan2(numerator, denominator);
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return BoundingBox.FromPoints(points);
        }

        public override string ToString()
        {
            return "Brep (" + loops.Count + " faces, " + points.Count + " vertices)";
        }

        // Faces, vertices, edges, trims and loops built from the loops of indices.
        private sealed class Topology
        {
            internal readonly BrepFaceList Faces;
            internal readonly BrepVertexList Vertices;
            internal readonly IReadOnlyList<BrepEdge> Edges;
            internal readonly IReadOnlyList<Surface> Surfaces;

            internal Topology(Brep brep, List<Point3d> points, List<int[]> loops)
            {
                Vertices = new BrepVertexList(points.Select(p => new BrepVertex(p)).ToList());
                var edges = new List<BrepEdge>();
                var edgeByKey = new Dictionary<(int, int), BrepEdge>();
                var faces = new List<BrepFace>();
                for (int f = 0; f < loops.Count; f++)
                {
                    int[] loop = loops[f];
                    var trims = new List<BrepTrim>();
                    for (int i = 0; i < loop.Length; i++)
                    {
                        int a = loop[i];
                        int b = loop[(i + 1) % loop.Length];
                        var key = (Math.Min(a, b), Math.Max(a, b));
                        if (!edgeByKey.TryGetValue(key, out BrepEdge edge))
                        {
                            edge = new BrepEdge(a, points[a], points[b]);
                            edgeByKey.Add(key, edge);
                            edges.Add(edge);
                        }
                        edge.TrimCount++;
                        trims.Add(new BrepTrim(edge, edge.startIndex != a));
                    }
                    var outer = new BrepLoop(BrepLoopType.Outer, trims);
                    faces.Add(new BrepFace(brep, loop.Select(i => points[i]).ToArray(), outer));
                }
                Faces = new BrepFaceList(faces);
                Edges = edges.AsReadOnly();
                Surfaces = faces.Select(face => face.UnderlyingSurface()).ToList().AsReadOnly();
            }
        }
    }

    // A plane surface: a rectangle (the domain) in a plane frame. Parameters are
    // distances along the frame's X and Y axes from its origin.
    [Serializable]
    public class Surface : GeometryBase
    {
        internal Plane frame;
        internal Interval domainU;
        internal Interval domainV;

        // Largest distance of the shape's points from the frame's plane.
        internal double deviation;

        internal Surface()
        {
        }

        internal Surface(Plane frame, Interval domainU, Interval domainV, double deviation)
        {
            this.frame = frame;
            this.domainU = domainU;
            this.domainV = domainV;
            this.deviation = deviation;
        }

        public bool IsPlanar()
        {
            return IsPlanar(RhinoMath.ZeroTolerance);
        }

        public bool IsPlanar(double tolerance)
        {
            return deviation <= tolerance;
        }

        public bool TryGetPlane(out Plane plane)
        {
            return TryGetPlane(out plane, RhinoMath.ZeroTolerance);
        }

        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = frame;
            return IsPlanar(tolerance);
        }

        public Interval Domain(int direction)
        {
            return direction == 0 ? domainU : domainV;
        }

        public Point3d PointAt(double u, double v)
        {
            return frame.PointAt(u, v);
        }

        public Vector3d NormalAt(double u, double v)
        {
            return frame.ZAxis;
        }

        // The nearest point of the rectangle: the projection clamped to the domain.
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            frame.ClosestParameter(testPoint, out u, out v);
            u = domainU.Clamp(u);
            v = domainV.Clamp(v);
            return true;
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return BoundingBox.FromPoints(new[]
            {
                frame.PointAt(domainU.T0, domainV.T0),
                frame.PointAt(domainU.T1, domainV.T0),
                frame.PointAt(domainU.T1, domainV.T1),
                frame.PointAt(domainU.T0, domainV.T1),
            });
        }
    }

    // A planar polygon face. Its underlying surface is the polygon's bounding
    // rectangle in the face's own plane frame (Z = the face's normal).
    public class BrepFace : Surface
    {
        private readonly Brep brep;
        internal readonly Point3d[] loopPoints;
        internal readonly double area;
        internal readonly Point3d centroid;

        internal BrepFace(Brep brep, Point3d[] loopPoints, BrepLoop outerLoop)
        {
            this.brep = brep;
            this.loopPoints = loopPoints;
            // Each face here holds only this one outer loop. Rhino faces can also hold inner loops
            // that cut holes.
            Loops = new[] { outerLoop };

            Vector3d normal = Geo.AreaVector(loopPoints);
            normal.Unitize();
            var provisional = new Plane(loopPoints.Length > 0 ? loopPoints[0] : new Point3d(0, 0, 0), normal);
            double u0 = double.PositiveInfinity, v0 = double.PositiveInfinity;
            double u1 = double.NegativeInfinity, v1 = double.NegativeInfinity;
            double deviation = 0;
            foreach (Point3d p in loopPoints)
            {
                provisional.ClosestParameter(p, out double u, out double v);
                u0 = Math.Min(u0, u);
                v0 = Math.Min(v0, v);
                u1 = Math.Max(u1, u);
                v1 = Math.Max(v1, v);
                deviation = Math.Max(deviation, Math.Abs(provisional.DistanceTo(p)));
            }
            if (loopPoints.Length == 0)
            {
                u0 = v0 = u1 = v1 = 0;
            }
            // The frame's origin is the rectangle's corner, so the domain starts at 0.
            Point3d origin = provisional.PointAt(u0, v0);
            frame = new Plane(origin, provisional.XAxis, provisional.YAxis, provisional.ZAxis);
            domainU = new Interval(0, u1 - u0);
            domainV = new Interval(0, v1 - v0);
            this.deviation = deviation;

            if (loopPoints.Length >= 3 && normal.Length > 0)
            {
                centroid = Geo.Centroid(loopPoints, normal, out area);
                area = Math.Abs(area);
            }
        }

        public IReadOnlyList<BrepLoop> Loops { get; }

        // Every face here is an untrimmed surface.
        public bool IsSurface
        {
            get { return true; }
        }

        public Surface UnderlyingSurface()
        {
            return new Surface(frame, domainU, domainV, deviation);
        }

        /// <summary>
        /// The duplicateMesh argument is ignored here. In RhinoCommon it decides whether the face's
        /// mesh is copied along with the face.
        /// </summary>
        public Brep DuplicateFace(bool duplicateMesh)
        {
            return Brep.FromPolygons(new[] { loopPoints });
        }

        public Brep ToBrep()
        {
            return DuplicateFace(false);
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return BoundingBox.FromPoints(loopPoints);
        }

        // Distance from a point to the polygon (its inside or its boundary).
        internal double DistanceToPolygon(Point3d point)
        {
            frame.ClosestParameter(point, out double u, out double v);
            double height = Math.Abs(frame.DistanceTo(point));
            bool inside = false;
            double edgeDistance = double.PositiveInfinity;
            for (int i = 0, j = loopPoints.Length - 1; i < loopPoints.Length; j = i++)
            {
                frame.ClosestParameter(loopPoints[i], out double ui, out double vi);
                frame.ClosestParameter(loopPoints[j], out double uj, out double vj);
                if ((vi > v) != (vj > v) && u < (uj - ui) * (v - vi) / (vj - vi) + ui)
                {
                    inside = !inside;
                }
                Vector3d d = loopPoints[i] - loopPoints[j];
                double t = Vector3d.Multiply(point - loopPoints[j], d) / Math.Max(Vector3d.Multiply(d, d), double.Epsilon);
                t = Math.Max(0, Math.Min(1, t));
                edgeDistance = Math.Min(edgeDistance, point.DistanceTo(Point3d.Offset(loopPoints[j], d, t)));
            }
            return inside ? height : edgeDistance;
        }

        public override string ToString()
        {
            return "BrepFace (" + string.Join("; ", loopPoints.Select(p => p.ToString())) + ")";
        }
    }

    public class BrepVertex
    {
        internal BrepVertex(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; }

        public override string ToString()
        {
            return Location.ToString();
        }
    }

    // A straight edge; its parameter runs from 0 at the start to its length at the end.
    public class BrepEdge
    {
        internal readonly int startIndex;
        private readonly Point3d start;
        private readonly Point3d end;

        internal BrepEdge(int startIndex, Point3d start, Point3d end)
        {
            this.startIndex = startIndex;
            this.start = start;
            this.end = end;
            Domain = new Interval(0, start.DistanceTo(end));
        }

        internal int TrimCount { get; set; }

        public Interval Domain { get; }

        public Point3d PointAt(double t)
        {
            double length = Domain.T1 - Domain.T0;
            double s = length > 0 ? (t - Domain.T0) / length : 0;
            return new Point3d(
                (1 - s) * start.X + s * end.X,
                (1 - s) * start.Y + s * end.Y,
                (1 - s) * start.Z + s * end.Z);
        }
    }

    // A trim runs along its face's loop; it is reversed when that is against its edge.
    public class BrepTrim
    {
        private readonly bool reversed;

        internal BrepTrim(BrepEdge edge, bool reversed)
        {
            Edge = edge;
            this.reversed = reversed;
        }

        public BrepEdge Edge { get; }

        public bool IsReversed()
        {
            return reversed;
        }
    }

    public class BrepLoop
    {
        internal BrepLoop(BrepLoopType loopType, List<BrepTrim> trims)
        {
            LoopType = loopType;
            Trims = trims.AsReadOnly();
        }

        public BrepLoopType LoopType { get; }

        public IReadOnlyList<BrepTrim> Trims { get; }
    }

    /// <summary>
    /// Rhino's BrepLoopType also has Slit, CurveOnSurface and PointOnSurface. No loop built here is
    /// Unknown or Inner.
    /// </summary>
    public enum BrepLoopType
    {
        Unknown = 0,
        Outer = 1,
        Inner = 2,
    }

    /// <summary>
    /// This class carries only Centroid. RhinoCommon's AreaMassProperties also reports Area, its
    /// error estimates and moments.
    /// </summary>
    public sealed class AreaMassProperties
    {
        private AreaMassProperties(Point3d centroid)
        {
            Centroid = centroid;
        }

        public Point3d Centroid { get; }

        public static AreaMassProperties Compute(BrepFace face)
        {
            if (face == null || !(face.area > 0))
            {
                return null;
            }
            return new AreaMassProperties(face.centroid);
        }

        // The area-weighted centroid of all faces.
        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null)
            {
                return null;
            }
            double total = 0;
            double x = 0, y = 0, z = 0;
            foreach (BrepFace face in brep.Faces)
            {
                total += face.area;
                x += face.centroid.X * face.area;
                y += face.centroid.Y * face.area;
                z += face.centroid.Z * face.area;
            }
            if (!(total > 0))
            {
                return null;
            }
            return new AreaMassProperties(new Point3d(x / total, y / total, z / total));
        }
    }

    /// <summary>
    /// This class carries only Volume. RhinoCommon's VolumeMassProperties also reports the
    /// centroid, error estimates and moments.
    /// </summary>
    public sealed class VolumeMassProperties
    {
        private VolumeMassProperties(double volume)
        {
            Volume = volume;
        }

        public double Volume { get; }

        // Null unless the Brep is closed.
        public static VolumeMassProperties Compute(Brep brep)
        {
            if (brep == null || !brep.IsSolid)
            {
                return null;
            }
            return new VolumeMassProperties(brep.GetVolume());
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : ReadOnlyCollection<BrepFace>
    {
        internal BrepFaceList(IList<BrepFace> faces) : base(faces)
        {
        }

        // Planar polygon faces are already as small as their loops: nothing to do.
        public bool ShrinkFaces()
        {
            // RhinoCommon's ShrinkFaces shrinks each face's underlying surface to fit its trimming
            // boundary. This one changes nothing and always returns true.
            return true;
        }
    }

    public class BrepVertexList : ReadOnlyCollection<BrepVertex>
    {
        internal BrepVertexList(IList<BrepVertex> vertices) : base(vertices)
        {
        }
    }
}
