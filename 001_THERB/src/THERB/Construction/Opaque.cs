/*
 * Material kind fixed to Opaque, keeping every base validation rule.
 */
namespace THERB.Construction
{
    public class Opaque : MaterialBase
    {
        public Opaque() : base(Classification.Opaque)
        {
        }
    }
}
