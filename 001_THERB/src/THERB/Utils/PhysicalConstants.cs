namespace THERB
{
    /// <summary>
    /// Provides physical constants commonly used in THERB calculations.
    /// </summary>
    public static class PhysicalConstants
    {
        /// <summary>
        /// Absolute zero temperature in Celsius.
        /// </summary>
        public const double AbsoluteZeroCelsius = -273.15;

        /// <summary>
        /// Standard atmospheric pressure at sea level.
        /// Unit: Pa
        /// </summary>
        public const double StandardAtmosphericPressure = 101325.0;

        /// <summary>
        /// Standard air density at 20°C and 1 atm.
        /// Unit: kg/m³
        /// </summary>
        public const double DryAirDensityStandard = 1.204;

        /// <summary>
        /// Converts a mass flow rate from kg/h to m³/h using a standard air density.
        /// </summary>
        /// <param name="massFlowRate">Mass flow rate in kg/h.</param>
        /// <returns>Volumetric flow rate in m³/h.</returns>
        public static double ConvertKgPerHourToM3PerHour(double massFlowRate)
        {
            // Zero is allowed and returns 0.
            if (massFlowRate < 0)
                throw new ArgumentOutOfRangeException(nameof(massFlowRate), "Mass flow rate must be non-negative.");

            // Example: 12.04 kg/h / 1.204 kg/m³ = 10 m³/h.
            return massFlowRate / DryAirDensityStandard;
        }

        /// <summary>
        /// Converts a mass flow rate from kg/h to m³/h using a user-defined air density.
        /// </summary>
        /// <param name="massFlowRate">Mass flow rate in kg/h.</param>
        /// <param name="airDensity">Air density in kg/m³.</param>
        /// <returns>Volumetric flow rate in m³/h.</returns>
        public static double ConvertKgPerHourToM3PerHour(double massFlowRate, double airDensity)
        {
            // Zero flow is allowed and returns 0, as in the one-argument overload.
            if (massFlowRate < 0)
                throw new ArgumentOutOfRangeException(nameof(massFlowRate), "Mass flow rate must be non-negative.");

            // Zero or negative density is rejected before the division, so the result is never
            // infinite or negative.
            if (airDensity <= 0)
                throw new ArgumentOutOfRangeException(nameof(airDensity), "Air density must be positive.");

            return massFlowRate / airDensity;
        }
    }
}
