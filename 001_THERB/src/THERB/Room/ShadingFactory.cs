/*
 * Builds shading entities from Breps, one ShadingSurface per face, after shrinking the faces in
 * place on the caller's Brep.
 */
namespace THERB.Room
{
    public class ShadingFactory
    {
        public Shading CreateShading(Rhino.Geometry.Brep brep, string name)
        {
            Shading shading = new Shading(brep);
            shading.Name = name;

            brep.Faces.ShrinkFaces();

            foreach (Rhino.Geometry.BrepFace face in brep.Faces)
            {
                ShadingSurface surface = new ShadingSurface(face);
                shading.Surfaces.Add(surface);
            }

            return shading;
        }
        /// <summary>
        /// Names are numbered from 1 in list order, so with the default prefix the third Brep
        /// becomes "Shading 3".
        /// </summary>
        public List<Shading> CreateShadings(List<Rhino.Geometry.Brep> breps, string namePrefix = "Shading")
        {
            List<Shading> shadings = new List<Shading>();
            for (int i = 0; i < breps.Count; i++)
            {
                string name = $"{namePrefix} {i + 1}";
                Shading shading = CreateShading(breps[i], name);
                shadings.Add(shading);
            }

            return shadings;
        }

        /// <summary>
        /// Requires a Brep with exactly one face: zero or several faces throw ArgumentException,
        /// and a non-surface face throws NullReferenceException.
        /// </summary>
        private static Rhino.Geometry.BrepFace EvaluateGeometry(Rhino.Geometry.Brep geo)
        {
            if (geo.Faces.Count != 1)
            {
                throw new ArgumentException("Multiple surface shapes are specified as a shading. Only one surface shape can be specified.");
            }

            Rhino.Geometry.BrepFace face = geo.Faces[0];
            if (face == null)
            {
                throw new NullReferenceException("Geometry other than BrepFace is designated as a shading.");
            }
            if (!face.IsSurface)
            {
                throw new NullReferenceException("The shape that is not a surface is designated as a shading.");
            }

            return face;
        }

    }
}
