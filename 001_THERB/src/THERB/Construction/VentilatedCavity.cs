/*
 * Material kind fixed to VentilatedCavity, keeping every base validation rule.
 */
namespace THERB.Construction
{
    /// <summary>
    /// 換気層
    /// </summary>
    public class VentilatedCavity : MaterialBase
    {
        public VentilatedCavity() : base(Classification.VentilatedCavity)
        {
        }
    }
}
