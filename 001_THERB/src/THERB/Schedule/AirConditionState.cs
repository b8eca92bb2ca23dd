namespace THERB.Schedule
{
    /// <summary>
    /// 空調の熱源運転状態
    /// </summary>
    public enum AirConditionState
    {
        /// <summary>
        /// 空調停止中
        /// </summary>
        Off = 0,
        /// <summary>
        /// 空調作動中
        /// </summary>
        On = 1
    }
}
