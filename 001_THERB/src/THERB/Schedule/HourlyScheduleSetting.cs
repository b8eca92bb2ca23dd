namespace THERB.Schedule
{
    /// <summary>
    /// This class represents an hourly schedule, with values for each hour of the day.
    /// </summary>
    public class HourlySchedule : ICloneable
    {
        /// <summary>
        /// Air conditioner operating status
        /// </summary>
        public AirConditionState AirConditionState { get; }
        /// <inheritdoc/>
        public double TempLow { get; }
        /// <inheritdoc/>
        public double TempHigh { get; }
        /// <inheritdoc/>
        public double HeatGain { get; }
        /// <inheritdoc/>
        public double HumidityLow { get; }
        /// <inheritdoc/>
        public double HumidityHigh { get; }
        /// <inheritdoc/>
        public double MoistureGen { get; }

        /// <summary>
        /// HourlySys constructor.
        /// </summary>
        /// <param name="airConditionState"><inheritdoc cref="AirConditionState"/></param>
        /// <param name="tempLow"><inheritdoc cref="TempLow"/></param>
        /// <param name="tempHigh"><inheritdoc cref="TempHigh"/></param>
        /// <param name="heatGain"><inheritdoc cref="HeatGain"/></param>
        /// <param name="humidityLow"><inheritdoc cref="HumidityLow"/></param>
        /// <param name="humidityHigh"><inheritdoc cref="HumidityHigh"/></param>
        /// <param name="moistureGen"><inheritdoc cref="MoistureGen"/></param>
        /// <exception cref="ArgumentException">Enum value is invalid</exception>
        /// <exception cref="ArgumentOutOfRangeException">Absolute zero or less</exception>
        /// <exception cref="ArgumentOutOfRangeException">Negative Values</exception>
        /// <exception cref="ArgumentOutOfRangeException">Values outside the specified range</exception>
        /// <exception cref="ArgumentException">Incorrect temperature setpoint</exception>
        /// <exception cref="ArgumentException">Incorrect humidity setpoint</exception>
        public HourlySchedule(AirConditionState airConditionState,
            double tempLow, double tempHigh,
            double heatGain,
            double humidityLow, double humidityHigh,
            double moistureGen
            )
        {
            // Validate AirConditionState enum is defined
            if (!Enum.IsDefined(typeof(AirConditionState), airConditionState))
            {
                // IsDefined rejects integers cast to the enum that match no declared member. The
                // checks run in this order, so the first failing one decides which exception the
                // caller sees.
                throw new ArgumentException("AirConditionState must be a valid enum value.");
            }

            // Validate temperature values (must be above absolute zero)
            if (tempLow < PhysicalConstants.AbsoluteZeroCelsius
                || tempHigh < PhysicalConstants.AbsoluteZeroCelsius)
            {
                // The comparison is strict, so a setpoint of exactly -273.15 °C is accepted.
                throw new ArgumentOutOfRangeException($"Temperature must be above absolute zero.");
            }

            // Ensure the heating set temperature is less than or equal to the cooling set temperature
            if (tempHigh < tempLow)
            {
                // Equal setpoints are allowed. For example, TempLow = TempHigh = 22 gives a single
                // target with no band between heating and cooling.
                throw new ArgumentException("The cooling set temperature must be greater than or equal to the heating set temperature.");
            }

            // Validate heat gain is non-negative
            if (heatGain < 0)
                throw new ArgumentOutOfRangeException("Heat gain must be 0 or greater.");

            // Validate humidity values (0-100%)
            if (humidityLow < 0 || humidityHigh > 100)
                throw new ArgumentOutOfRangeException($"Relative humidity must be in the range of 0-100%");

            // Ensure an upper humidity limit greater than or equal to a lower humidity limit
            if (humidityHigh < humidityLow)
            {
                // Together with the range check above, this keeps 0 <= HumidityLow <= HumidityHigh
                // <= 100.
                throw new ArgumentException("The dehumidification setpoint humidity must be greater than or equal to the humidification setpoint humidity.");
            }


            // Validate moisture generation rate is non-negative
            if (moistureGen < 0)
                throw new ArgumentOutOfRangeException("Moisture generation must be 0 or greater.");

            // Assign validated values
            this.AirConditionState = airConditionState;
            // The properties are get-only, so the values are fixed after construction. Changing a
            // setpoint means building a new instance, which is validated again.
            this.TempLow = tempLow;
            this.TempHigh = tempHigh;
            this.HeatGain = heatGain;
            this.HumidityLow = humidityLow;
            this.HumidityHigh = humidityHigh;
            this.MoistureGen = moistureGen;
        }

        /// <inheritdoc/>
        public object Clone()
        {
            // Clone goes back through the constructor, so the copy passes the same validation. The
            // source already passed it, so this cannot throw.
            return new HourlySchedule(AirConditionState, TempLow, TempHigh, HeatGain, HumidityLow, HumidityHigh, MoistureGen);
        }

        /// <summary>
        /// Same as <see cref="Clone"/> method, but return type is <see cref="HourlySchedule"/> class
        /// </summary>
        /// <returns><inheritdoc cref="Clone"/></returns>
        public HourlySchedule CloneTyped() => (HourlySchedule)Clone();
    }
}
