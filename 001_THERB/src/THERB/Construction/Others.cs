/*
 * Material kind fixed to Others, keeping every base validation rule.
 */
namespace THERB.Construction
{
    public class Others : MaterialBase
    {
        public Others() : base(Classification.Others)
        {
        }
    }
}
