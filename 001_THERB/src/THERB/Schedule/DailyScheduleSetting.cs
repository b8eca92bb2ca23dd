namespace THERB.Schedule
{
    /// <summary>
    /// Day schedule configuration
    /// </summary>
    public class DailySchedule : ICloneable
    {
        /// <inheritdoc/>
        public List<HourlySchedule> HourlySchedules { get; set; }

        /// <inheritdoc/>
        public DailySchedule() { HourlySchedules = new List<HourlySchedule>(); }

        /// <summary>
        /// Constructor for DailySch, requires a set of 24 hourly schedules
        /// </summary>
        /// <param name="hourlySchedules"></param>
        /// <exception cref="ArgumentException"></exception>
        public DailySchedule(IEnumerable<HourlySchedule> hourlySchedules)
        {
            // Null and any count other than 24 both give ArgumentException. Count() enumerates the
            // sequence here and ToList enumerates it again, so a lazy sequence is produced twice.
            if (hourlySchedules == null || hourlySchedules.Count() != 24)
                throw new ArgumentException("24 hourly schedules are required.");  // Ensure that there are exactly 24 hourly schedules

            HourlySchedules = hourlySchedules.ToList();
        }

        /// <inheritdoc/>
        public object Clone()
        {
            // Each hour is cloned, so edits to the copy never reach the source. A null list
            // becomes an empty one, and the 24-count rule is not checked on this path.
            var hourlySchedules = HourlySchedules?.Select(setting=>setting.CloneTyped()).ToList();
            if (hourlySchedules == null)
                hourlySchedules = new List<HourlySchedule>();
            return new DailySchedule { HourlySchedules = hourlySchedules };
        }

        /// <summary>
        /// Same as <see cref="Clone"/> method, but return type is <see cref="DailySchedule"/> class
        /// </summary>
        /// <returns><inheritdoc cref="Clone"/></returns>
        public DailySchedule CloneTyped() => (DailySchedule)Clone();
    }
}
