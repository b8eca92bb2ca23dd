// Stand-in for Rhino's RhinoCommon, written for THERB UI's build and tests
// (only the members the project calls). This file: points, vectors, planes,
// boxes, intervals, lines and the geometry base classes, computed for real.

using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public double DistanceTo(Point3d other)
        {
            return (this - other).Length;
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3d operator *(Point3d p, double t)
        {
            return new Point3d(p.X * t, p.Y * t, p.Z * t);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Point3d other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d p && Equals(p);
        }

        public override int GetHashCode()
        {
            return Geo.Hash(X, Y, Z);
        }

        public override string ToString()
        {
            return Geo.Format(X, Y, Z);
        }

        internal static Point3d Offset(Point3d p, Vector3d v, double t)
        {
            return new Point3d(p.X + v.X * t, p.Y + v.Y * t, p.Z + v.Z * t);
        }

        internal bool IsFinite
        {
            get { return Geo.Finite(X) && Geo.Finite(Y) && Geo.Finite(Z); }
        }
    }

    [Serializable]
    public struct Vector3d : IEquatable<Vector3d>
    {
        // Rhino's default angle tolerance for IsParallelTo: one degree.
        private const double ParallelAngleTolerance = Math.PI / 180.0;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3d XAxis
        {
            get { return new Vector3d(1, 0, 0); }
        }

        public static Vector3d YAxis
        {
            get { return new Vector3d(0, 1, 0); }
        }

        public static Vector3d ZAxis
        {
            get { return new Vector3d(0, 0, 1); }
        }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        // Scales the vector to length 1; a zero (or non-finite) vector is left as it is.
        public bool Unitize()
        {
            double length = Length;
            if (!(length > 0) || double.IsInfinity(length) || double.IsNaN(length))
            {
                return false;
            }
            X /= length;
            Y /= length;
            Z /= length;
            return true;
        }

        // 1 = parallel, -1 = antiparallel, 0 = neither (or a zero vector).
        public int IsParallelTo(Vector3d other)
        {
            double lengths = Length * other.Length;
            if (!(lengths > 0))
            {
                return 0;
            }
            double cos = Multiply(this, other) / lengths;
            double limit = Math.Cos(ParallelAngleTolerance);
            if (cos >= limit)
            {
                return 1;
            }
            if (cos <= -limit)
            {
                return -1;
            }
            return 0;
        }

        // Angle in radians between 0 and pi; RhinoMath's unset value for a zero vector.
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize())
            {
                return RhinoMath.UnsetValue;
            }
            double cos = Multiply(a, b);
            cos = Math.Max(-1.0, Math.Min(1.0, cos));
            return Math.Acos(cos);
        }

        public static double Multiply(Vector3d a, Vector3d b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3d operator -(Vector3d v)
        {
            return new Vector3d(-v.X, -v.Y, -v.Z);
        }

        public bool Equals(Vector3d other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3d v && Equals(v);
        }

        public override int GetHashCode()
        {
            return Geo.Hash(X, Y, Z);
        }

        public override string ToString()
        {
            return Geo.Format(X, Y, Z);
        }

        internal static Vector3d Scale(Vector3d v, double t)
        {
            return new Vector3d(v.X * t, v.Y * t, v.Z * t);
        }

        internal static Vector3d Sum(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
    }

    [Serializable]
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }

    [Serializable]
    public struct Interval
    {
        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }

        /// <summary>
        /// Read-only in this stub, whereas Rhino's Interval lets T0 and T1 be set; here both ends
        /// are fixed by the constructor.
        /// </summary>
        public double T0 { get; }

        public double T1 { get; }

        // The parameter at a normalised position (0 = T0, 1 = T1).
        public double ParameterAt(double normalizedParameter)
        {
            return (1.0 - normalizedParameter) * T0 + normalizedParameter * T1;
        }

        internal double Clamp(double t)
        {
            double lo = Math.Min(T0, T1);
            double hi = Math.Max(T0, T1);
            return Math.Max(lo, Math.Min(hi, t));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", T0, T1);
        }
    }

    // A plane frame: origin and three unit axes, X x Y = Z.
    [Serializable]
    public struct Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            Vector3d z = normal;
            z.Unitize();
            Vector3d x;
            double horizontal = Math.Sqrt(z.X * z.X + z.Y * z.Y);
            if (horizontal < 1e-12)
            {
                // A horizontal plane: X along world X.
                x = new Vector3d(1, 0, 0);
            }
            else
            {
                // Otherwise X is horizontal (world Z cross normal), so Y points upwards.
                x = new Vector3d(-z.Y / horizontal, z.X / horizontal, 0);
            }
            if (z.Length == 0)
            {
                x = new Vector3d(0, 0, 0);
            }
            Origin = origin;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
            ZAxis = z;
        }

        internal Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }

        public Point3d Origin { get; set; }

        /// <summary>
        /// XAxis, YAxis and ZAxis can only be changed by the constructors and Rotate in this stub,
        /// whereas Rhino's Plane has public setters for all three axes.
        /// </summary>
        public Vector3d XAxis { get; private set; }

        public Vector3d YAxis { get; private set; }

        public Vector3d ZAxis { get; private set; }

        public Vector3d Normal
        {
            get { return ZAxis; }
        }

        // Signed distance: positive on the side the normal points to.
        public double DistanceTo(Point3d point)
        {
            return Vector3d.Multiply(point - Origin, ZAxis);
        }

        // Rotates the frame about an axis through its origin (angle in radians).
        public bool Rotate(double angle, Vector3d axis)
        {
            if (!axis.Unitize())
            {
                return false;
            }
            XAxis = RotateVector(XAxis, angle, axis);
            YAxis = RotateVector(YAxis, angle, axis);
            ZAxis = RotateVector(ZAxis, angle, axis);
            return true;
        }

        private static Vector3d RotateVector(Vector3d v, double angle, Vector3d k)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            Vector3d kxv = Vector3d.CrossProduct(k, v);
            double kv = Vector3d.Multiply(k, v) * (1 - cos);
            return new Vector3d(
                v.X * cos + kxv.X * sin + k.X * kv,
                v.Y * cos + kxv.Y * sin + k.Y * kv,
                v.Z * cos + kxv.Z * sin + k.Z * kv);
        }

        internal Point3d PointAt(double u, double v)
        {
            return new Point3d(
                Origin.X + u * XAxis.X + v * YAxis.X,
                Origin.Y + u * XAxis.Y + v * YAxis.Y,
                Origin.Z + u * XAxis.Z + v * YAxis.Z);
        }

        internal void ClosestParameter(Point3d point, out double u, out double v)
        {
            Vector3d d = point - Origin;
            u = Vector3d.Multiply(d, XAxis);
            v = Vector3d.Multiply(d, YAxis);
        }

        public override string ToString()
        {
            return "Origin=" + Origin + " XAxis=" + XAxis + " YAxis=" + YAxis + " ZAxis=" + ZAxis;
        }
    }

    [Serializable]
    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Min and Max are get-only in this stub, unlike Rhino's BoundingBox, where both can be
        /// assigned; here a box changes only by building a new one.
        /// </summary>
        public Point3d Min { get; }

        public Point3d Max { get; }

        public Point3d Center
        {
            get { return new Point3d(0.5 * (Min.X + Max.X), 0.5 * (Min.Y + Max.Y), 0.5 * (Min.Z + Max.Z)); }
        }

        public Vector3d Diagonal
        {
            get { return Max - Min; }
        }

        public bool IsValid
        {
            get
            {
                return Min.IsFinite && Max.IsFinite
                    && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
            }
        }

        // The box of a set of points; an invalid box when there are none.
        internal static BoundingBox FromPoints(IEnumerable<Point3d> points)
        {
            double x0 = double.PositiveInfinity, y0 = double.PositiveInfinity, z0 = double.PositiveInfinity;
            double x1 = double.NegativeInfinity, y1 = double.NegativeInfinity, z1 = double.NegativeInfinity;
            foreach (Point3d p in points)
            {
                x0 = Math.Min(x0, p.X);
                y0 = Math.Min(y0, p.Y);
                z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X);
                y1 = Math.Max(y1, p.Y);
                z1 = Math.Max(z1, p.Z);
            }
            return new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
        }

        public override string ToString()
        {
            return Min + " - " + Max;
        }
    }

    [Serializable]
    public struct Line
    {
        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// From and To cannot be reassigned in this stub, unlike Rhino's Line, whose endpoints have
        /// setters.
        /// </summary>
        public Point3d From { get; }

        public Point3d To { get; }

        public double Length
        {
            get { return From.DistanceTo(To); }
        }

        public NurbsCurve ToNurbsCurve()
        {
            return new NurbsCurve(new[] { From, To });
        }

        public override string ToString()
        {
            return From + " - " + To;
        }
    }

    [Serializable]
    public abstract class GeometryBase
    {
        internal GeometryBase()
        {
        }

        /// <summary>
        /// The accurate flag is ignored: the box is always computed from the stored points, whereas
        /// in Rhino passing false may return a looser estimate.
        /// </summary>
        public BoundingBox GetBoundingBox(bool accurate)
        {
            return ComputeBoundingBox();
        }

        internal abstract BoundingBox ComputeBoundingBox();
    }

    // A curve is kept as the polyline of its points (only straight lines are made here).
    [Serializable]
    public abstract class Curve : GeometryBase
    {
        internal readonly Point3d[] points;

        internal Curve(Point3d[] points)
        {
            this.points = points;
        }

        public Point3d PointAtStart
        {
            get { return points[0]; }
        }

        public Point3d PointAtEnd
        {
            get { return points[points.Length - 1]; }
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return BoundingBox.FromPoints(points);
        }

        public override string ToString()
        {
            return string.Join(" - ", points.Select(p => p.ToString()));
        }
    }

    [Serializable]
    public sealed class NurbsCurve : Curve
    {
        internal NurbsCurve(Point3d[] points) : base(points)
        {
        }
    }

    /// <summary>
    /// Derives from List&lt;Point3d&gt; in this stub, while Rhino's Polyline derives from
    /// Point3dList, so the members that Point3dList adds are missing here.
    /// </summary>
    public class Polyline : List<Point3d>
    {
        internal Polyline()
        {
        }

        internal Polyline(IEnumerable<Point3d> points) : base(points)
        {
        }
    }

    [Serializable]
    public class Extrusion : GeometryBase
    {
        private readonly Brep brep;

        internal Extrusion(Brep brep)
        {
            this.brep = brep;
        }

        public Brep ToBrep()
        {
            return brep.DuplicateBrep();
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return brep.GetBoundingBox(true);
        }
    }

    // Helpers for planar polygons and number formatting.
    internal static class Geo
    {
        internal static bool Finite(double d)
        {
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }

        // Equal values give equal hashes (0.0 and -0.0 included).
        internal static int Hash(double x, double y, double z)
        {
            return (x + 0.0).GetHashCode() ^ ((y + 0.0).GetHashCode() * 397) ^ ((z + 0.0).GetHashCode() * 7919);
        }

        internal static string Format(double x, double y, double z)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
        }

        // Newell's normal of a polygon: its direction follows the loop by the
        // right-hand rule, its length is twice the area.
        internal static Vector3d AreaVector(IList<Point3d> pts)
        {
            Vector3d sum = new Vector3d(0, 0, 0);
            if (pts.Count < 3)
            {
                return sum;
            }
            Point3d p0 = pts[0];
            for (int i = 1; i + 1 < pts.Count; i++)
            {
                sum = Vector3d.Sum(sum, Vector3d.CrossProduct(pts[i] - p0, pts[i + 1] - p0));
            }
            return sum;
        }

        // Area centroid of a planar polygon by a fan of signed triangles.
        internal static Point3d Centroid(IList<Point3d> pts, Vector3d unitNormal, out double area)
        {
            Point3d p0 = pts[0];
            double sumArea = 0;
            Vector3d sum = new Vector3d(0, 0, 0);
            for (int i = 1; i + 1 < pts.Count; i++)
            {
                Vector3d a = pts[i] - p0;
                Vector3d b = pts[i + 1] - p0;
                double triangle = 0.5 * Vector3d.Multiply(Vector3d.CrossProduct(a, b), unitNormal);
                sumArea += triangle;
                sum = Vector3d.Sum(sum, Vector3d.Scale(Vector3d.Sum(a, b), triangle / 3.0));
            }
            area = sumArea;
            if (sumArea == 0)
            {
                return p0;
            }
            return Point3d.Offset(p0, sum, 1.0 / sumArea);
        }
    }
}
