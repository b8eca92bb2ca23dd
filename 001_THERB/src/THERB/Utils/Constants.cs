namespace THERB.Utils
{
    public static class Constants
    {
        /// <summary>
        /// 時間
        /// </summary>
        public static class Time
        {
            /// <summary>
            /// Equals 60 × SecondsPerMinute.
            /// </summary>
            public const int SecondsPerHour = 3600;   // 1時間の秒数
            public const int SecondsPerMinute = 60;   // 1分の秒数
        }
        /// <summary>
        /// 物理定数
        /// </summary>
        public static class Physics
        {
            /// <summary>
            /// Kelvin = Celsius − AbsoluteZero; for example, 20 °C gives 293.15 K.
            /// </summary>
            public const double AbsoluteZero = -273.15; // 絶対零度(℃)
        }
    }
}
