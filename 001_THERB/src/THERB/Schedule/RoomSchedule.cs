namespace THERB.Schedule
{
    /// <summary>
    /// The settings of a room schedule.
    /// </summary>
    public class RoomSchedule : ICloneable
    {
        /// <inheritdoc/>
        public DailySchedule Weekday { get; set; }
        /// <inheritdoc/>
        public DailySchedule Weekend { get; set; }

        /// <summary>
        /// Default settings
        /// </summary>
        public RoomSchedule() { }

        /// <summary>
        /// RoomSchedule constructor.
        /// </summary>
        /// <param name="weekday"></param>
        /// <param name="weekend"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public RoomSchedule(DailySchedule weekday, DailySchedule weekend)
        {
            // The parameterless constructor leaves both days null. This one requires both, so a
            // schedule built here always has a weekday and a weekend day.
            Weekday = weekday ?? throw new ArgumentNullException(nameof(weekday));
            Weekend = weekend ?? throw new ArgumentNullException(nameof(weekend));
        }

        /// <inheritdoc/>
        public object Clone()
        {
            // The null-conditional operator lets a default-constructed schedule clone with null
            // days instead of throwing. Days that are present are deep-copied.
            var weekday = Weekday?.CloneTyped();
            var weekend = Weekend?.CloneTyped();

            return new RoomSchedule { Weekday = weekday, Weekend = weekend };
        }

        /// <summary>
        /// Same as <see cref="Clone"/> method, but return type is <see cref="RoomSchedule"/> class
        /// </summary>
        /// <returns><inheritdoc cref="Clone"/></returns>
        public RoomSchedule CloneTyped() => (RoomSchedule)Clone();
    }
}
