// Stand-in for Rhino's RhinoCommon, written for THERB UI's build and tests
// (only the members the project calls). This file: triangle meshes of planar
// B-rep faces and their topology edges.

using System.Drawing;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    [Serializable]
    public class Mesh : GeometryBase
    {
        private readonly List<Point3d> vertices = new List<Point3d>();
        private readonly List<int[]> faces = new List<int[]>();
        private readonly List<Color> vertexColors = new List<Color>();

        [NonSerialized]
        private MeshTopologyEdgeList topologyEdges;

        public Mesh()
        {
        }

        /// <summary>
        /// Gives a read-only view of Point3d values, whereas Rhino's Mesh.Vertices is a
        /// MeshVertexList of Point3f that can be added to and edited; in this stub, vertices get in
        /// only through CreateFromBrep and Append.
        /// </summary>
        public IReadOnlyList<Point3d> Vertices
        {
            get { return vertices.AsReadOnly(); }
        }

        public List<Color> VertexColors
        {
            get { return vertexColors; }
        }

        public MeshTopologyEdgeList TopologyEdges
        {
            get
            {
                if (topologyEdges == null)
                {
                    topologyEdges = new MeshTopologyEdgeList(vertices, faces);
                }
                return topologyEdges;
            }
        }

        // One mesh per face, each face cut into triangles.
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            // meshingParameters is never read, and no new vertices are made: each face's loop
            // points are cut into triangles as they stand. In Rhino, the meshing parameters set
            // how finely faces are meshed.
            if (brep == null || brep.Faces.Count == 0)
            {
                return null;
            }
            var meshes = new List<Mesh>();
            foreach (BrepFace face in brep.Faces)
            {
                var mesh = new Mesh();
                mesh.vertices.AddRange(face.loopPoints);
                mesh.faces.AddRange(Triangulate(face));
                meshes.Add(mesh);
            }
            return meshes.ToArray();
        }

        public void Append(Mesh other)
        {
            if (other == null)
            {
                return;
            }
            int offset = vertices.Count;
            vertices.AddRange(other.vertices);
            faces.AddRange(other.faces.Select(f => f.Select(i => i + offset).ToArray()));
            vertexColors.AddRange(other.vertexColors);
            topologyEdges = null;
        }

        // The boundary (edges of one face only) joined into closed polylines.
        public Polyline[] GetNakedEdges()
        {
            MeshTopologyEdgeList edges = TopologyEdges;
            var naked = new List<Line>();
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges.GetConnectedFaces(i).Length == 1)
                {
                    naked.Add(edges.EdgeLine(i));
                }
            }
            var result = new List<Polyline>();
            while (naked.Count > 0)
            {
                var polyline = new Polyline { naked[0].From, naked[0].To };
                naked.RemoveAt(0);
                bool extended = true;
                while (extended && polyline[0] != polyline[polyline.Count - 1])
                {
                    extended = false;
                    Point3d last = polyline[polyline.Count - 1];
                    for (int i = 0; i < naked.Count; i++)
                    {
                        if (naked[i].From == last || naked[i].To == last)
                        {
                            polyline.Add(naked[i].From == last ? naked[i].To : naked[i].From);
                            naked.RemoveAt(i);
                            extended = true;
                            break;
                        }
                    }
                }
                result.Add(polyline);
            }
            return result.ToArray();
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            return BoundingBox.FromPoints(vertices);
        }

        public override string ToString()
        {
            return "Mesh (" + vertices.Count + " vertices, " + faces.Count + " faces)";
        }

        // Ear clipping in the face's own plane frame, where the loop runs counter-clockwise.
        private static List<int[]> Triangulate(BrepFace face)
        {
            Point3d[] pts = face.loopPoints;
            var uv = new double[pts.Length, 2];
            for (int i = 0; i < pts.Length; i++)
            {
                face.frame.ClosestParameter(pts[i], out uv[i, 0], out uv[i, 1]);
            }
            double Cross(int a, int b, int c)
            {
                return (uv[b, 0] - uv[a, 0]) * (uv[c, 1] - uv[a, 1]) - (uv[b, 1] - uv[a, 1]) * (uv[c, 0] - uv[a, 0]);
            }

            var triangles = new List<int[]>();
            var open = Enumerable.Range(0, pts.Length).ToList();
            while (open.Count > 3)
            {
                bool clipped = false;
                for (int k = 0; k < open.Count && !clipped; k++)
                {
                    int a = open[(k + open.Count - 1) % open.Count];
                    int b = open[k];
                    int c = open[(k + 1) % open.Count];
                    if (!(Cross(a, b, c) > 0))
                    {
                        continue;
                    }
                    bool empty = open.All(p => p == a || p == b || p == c
                        || Cross(a, b, p) < 0 || Cross(b, c, p) < 0 || Cross(c, a, p) < 0);
                    if (empty)
                    {
                        triangles.Add(new[] { a, b, c });
                        open.RemoveAt(k);
                        clipped = true;
                    }
                }
                if (!clipped)
                {
                    // Not a simple polygon: fan the rest.
                    for (int k = 1; k + 1 < open.Count; k++)
                    {
                        triangles.Add(new[] { open[0], open[k], open[k + 1] });
                    }
                    return triangles;
                }
            }
            if (open.Count == 3)
            {
                triangles.Add(new[] { open[0], open[1], open[2] });
            }
            return triangles;
        }
    }

    public class MeshingParameters
    {
        public MeshingParameters()
        {
        }

        public static MeshingParameters Default
        {
            get { return new MeshingParameters(); }
        }
    }
}

namespace Rhino.Geometry.Collections
{
    // The edges between mesh faces; vertices at the same place count as one.
    public class MeshTopologyEdgeList
    {
        private readonly List<Line> lines = new List<Line>();
        private readonly List<List<int>> connectedFaces = new List<List<int>>();

        internal MeshTopologyEdgeList(List<Point3d> vertices, List<int[]> faces)
        {
            var topologyVertex = new Dictionary<Point3d, int>();
            var edgeByKey = new Dictionary<(int, int), int>();
            for (int f = 0; f < faces.Count; f++)
            {
                int[] face = faces[f];
                for (int i = 0; i < face.Length; i++)
                {
                    Point3d p = vertices[face[i]];
                    Point3d q = vertices[face[(i + 1) % face.Length]];
                    int a = TopologyIndex(topologyVertex, p);
                    int b = TopologyIndex(topologyVertex, q);
                    if (a == b)
                    {
                        continue;
                    }
                    var key = (Math.Min(a, b), Math.Max(a, b));
                    if (!edgeByKey.TryGetValue(key, out int edge))
                    {
                        edge = lines.Count;
                        edgeByKey.Add(key, edge);
                        lines.Add(new Line(p, q));
                        connectedFaces.Add(new List<int>());
                    }
                    if (!connectedFaces[edge].Contains(f))
                    {
                        connectedFaces[edge].Add(f);
                    }
                }
            }
        }

        private static int TopologyIndex(Dictionary<Point3d, int> map, Point3d p)
        {
            if (!map.TryGetValue(p, out int index))
            {
                index = map.Count;
                map.Add(p, index);
            }
            return index;
        }

        public int Count
        {
            get { return lines.Count; }
        }

        public int[] GetConnectedFaces(int topologyEdgeIndex)
        {
            return connectedFaces[topologyEdgeIndex].ToArray();
        }

        public Line EdgeLine(int topologyEdgeIndex)
        {
            return lines[topologyEdgeIndex];
        }
    }
}
