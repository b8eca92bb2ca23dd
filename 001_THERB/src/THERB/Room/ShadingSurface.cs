/*
 * Wraps one planar face as a surface typed Shading; Clone reuses the same BrepFace object, copies
 * only Name and LocalName, and gets a new Guid.
 */
namespace THERB.Room
{
    public class ShadingSurface : SurfaceBase
    {
        public override string Name { get; set; } = "Shading";

        public ShadingSurface(Rhino.Geometry.BrepFace face) : base(face)
        {
            this.SurfaceType = THERB.Room.SurfaceType.Shading;
        }

        internal ShadingSurface Clone()
        {
            return new ShadingSurface(this.BrepFace) { Name = this.Name, LocalName = this.LocalName };
        }
    }
}
