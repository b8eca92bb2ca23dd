/*
 * Air conditioning modes: none, heating, cooling, or both, coded 0 to 3.
 */
namespace THERB.Schedule
{
    public enum MonthlyAirConditionMode
    {
        None = 0,
        Heating = 1,
        Cooling = 2,
        HeatingAndCooling = 3,
    }
}
