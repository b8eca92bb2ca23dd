/*
 * Material whose only behavior is fixing its classification to GlassSealedCavity.
 */
namespace THERB.Construction
{
    /// <summary>
    /// 複層空気層
    /// </summary>
    public class GlassSealedCavity : MaterialBase
    {

        public GlassSealedCavity() : base(Classification.GlassSealedCavity)
        {            
        }
    }
}
