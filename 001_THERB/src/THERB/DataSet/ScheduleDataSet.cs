using System.Collections.Generic;
using THERB.Schedule;

namespace THERB.DataSet
{
    public class ScheduleDataSet
    {
        /// <summary>
        /// Air conditioning mode of each month (January - December)
        /// </summary>
        public List<MonthlyAirConditionMode> MonthlyAirConditionModes { get; set; }

        /// <summary>
        /// Air conditioning mode of each day of the week (Sunday - Saturday)
        /// </summary>
        public List<WeeklyAirConditionMode> WeeklyAirConditionModes { get; set; }

        public List<ScheduleType> Schedules { get; set; }

        public ScheduleDataSet()
        {
            MonthlyAirConditionModes = new List<MonthlyAirConditionMode>();
            WeeklyAirConditionModes = new List<WeeklyAirConditionMode>();
            Schedules = new List<ScheduleType>();
        }
    }
}
