/*
 * Two-state code: 0 without air conditioning, 1 with it.
 */
namespace THERB.Schedule
{
    public enum WeeklyAirConditionMode
    {
        NonAirConditioning = 0, 
        AirConditioning = 1
    }
}
