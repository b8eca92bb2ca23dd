namespace THERB.Schedule
{
    /// <summary>
    /// 換気量の単位
    /// </summary>
    public enum VentilationUnit
    {
        /// <summary>
        /// 換気回数(回/h)
        /// </summary>
        [System.ComponentModel.Description("ACH")] ACH=1,
        /// <summary>
        /// 体積表示
        /// </summary>
        [System.ComponentModel.Description("m3/h")] m3h=0,
        /// <summary>
        /// 重量表示
        /// </summary>
        [System.ComponentModel.Description("kg/h")] kgh=2
    }
}
