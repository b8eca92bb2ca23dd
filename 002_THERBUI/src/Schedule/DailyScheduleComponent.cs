using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using THERB.Schedule;
using THERB_UI.Constants;

namespace THERB_UI.Schedule;

/// <summary>
/// Component used to define a single-zone, 24-hour daily schedule.
/// </summary>
/// <remarks>A Grasshopper component used to define 24-hour daily schedules.</remarks>
public class DailyScheduleComponent : GH_Component
{
  /// <inheritdoc />
  /// <remarks>Initializes a new instance of the DailyScheduleComponent class.</remarks>
  public DailyScheduleComponent()
    : base(
      "Daily Schedule",
      "DSCHD",
      "Define a 24-hour schedule for a room",
      ComponentCategories.PRIMARY,
      "Schedule")
  {
  }

  /// <inheritdoc />
  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    // Generic inputs accept numbers, text or typed objects. The order 0 to 6 must match the
    // GetDataList calls in SolveInstance.
    pManager.AddGenericParameter("Air Cond. State", "AC Stat",
      "Define 24-hour air conditioning operation state (Off=0, On=1)", GH_ParamAccess.list);
    pManager.AddGenericParameter("Heating setpoint", "Heat SP",
      "Define 24-hour set low temperature (heating: control above set value)", GH_ParamAccess.list);
    pManager.AddGenericParameter("Cooling setpoint", "Cool SP",
      "Define 24-hour set high temperature (cooling: control below set value)", GH_ParamAccess.list);
    pManager.AddGenericParameter("Heat Gen.", "Heat Gen", "Define 24-hour heat generation [W]", GH_ParamAccess.list);
    pManager.AddGenericParameter("Humid. Setpoint", "HU SP",
      "Define 24-hour set low relative humidity (heating: control above set value)", GH_ParamAccess.list);
    pManager.AddGenericParameter("Dehumid. Setpoint", "DH SP",
      "Define 24-hour set high relative humidity (cooling: control below set value)", GH_ParamAccess.list);
    pManager.AddGenericParameter("Moisture Gen.", "Moist Gen",
      "Define 24-hour moisture generation [grams/room]", GH_ParamAccess.list);
  }

  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddGenericParameter("Daily Schedule", "DSCHD", "Output the daily schedule.", GH_ParamAccess.item);
  }

  /// <inheritdoc />
  protected override void SolveInstance(IGH_DataAccess DA)
  {
    var airCondStateInput = new List<object>();
    var heatingSpInput = new List<object>();
    var coolingSpInput = new List<object>();
    var heatGenInput = new List<object>();
    var humidSpInput = new List<object>();
    var dehumidSpInput = new List<object>();
    var moistGenInput = new List<object>();

    // All seven lists are required; one failed read ends the solve with no output.
    if (!DA.GetDataList(0, airCondStateInput)) return;
    if (!DA.GetDataList(1, heatingSpInput)) return;
    if (!DA.GetDataList(2, coolingSpInput)) return;
    if (!DA.GetDataList(3, heatGenInput)) return;
    if (!DA.GetDataList(4, humidSpInput)) return;
    if (!DA.GetDataList(5, dehumidSpInput)) return;
    if (!DA.GetDataList(6, moistGenInput)) return;

    // Any conversion or count error from the helpers lands in the catch below as one runtime
    // error.
    try
    {
      // Convert air conditioning states (optional input)
      var airCondState = ProcessAirConditionStates(airCondStateInput);

      // Convert other hourly values
      var heatingSetpoint = ProcessHourlyList<double>(heatingSpInput, "Heating setpoint");
      var coolingSetpoint = ProcessHourlyList<double>(coolingSpInput, "Cooling setpoint");
      var heatGeneration = ProcessHourlyList<double>(heatGenInput, "Heat Gen.");
      var humiditySetpoint = ProcessHourlyList<double>(humidSpInput, "Humid. Setpoint");
      var dehumiditySetpoint = ProcessHourlyList<double>(dehumidSpInput, "Dehumid. Setpoint");
      var moistureGeneration = ProcessHourlyList<double>(moistGenInput, "Moisture Gen.");

      // Create hourly schedules for all 24 hours
      var hourlySchedules = new List<HourlySchedule>();
      // Each helper returns exactly 24 values, so hour i can index every list.
      for (var i = 0; i < 24; i++)
      {
        var hourlySchedule = new HourlySchedule(
          airCondState[i],
          heatingSetpoint[i],
          coolingSetpoint[i],
          heatGeneration[i],
          humiditySetpoint[i],
          dehumiditySetpoint[i],
          moistureGeneration[i]
        );

        hourlySchedules.Add(hourlySchedule);
      }

      // Create the daily schedule
      var dailySchedule = new DailySchedule(hourlySchedules);

      // Set the output
      DA.SetData(0, dailySchedule);
    }
    catch (Exception ex)
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error creating daily schedule: {ex.Message}");
    }
  }

  /// <summary>
  /// Process air condition states input list and convert to AirConditionState.
  /// </summary>
  /// <param name="inputList">The input list of objects.</param>
  /// <returns>A list of AirConditionStates with 24 values or single value repeated 24 times.</returns>
  private List<AirConditionState> ProcessAirConditionStates(List<object> inputList)
  {
    // An empty list is rejected rather than treated as all Off.
    if (inputList == null || inputList.Count == 0)
      throw new ArgumentException("Air Cond. State cannot be null or empty");

    var convertedList = new List<AirConditionState>();

    foreach (var item in inputList)
    {
      try
      {
        AirConditionState converted;

        // Direct conversion if already AirConditionState
        if (item is AirConditionState state)
        {
          converted = state;
        }
        // Handle numeric input (0 or 1) from sliders/number inputs
        else if (double.TryParse(item?.ToString(), out var numericValue))
        {
          // Math.Round uses banker's rounding: 0.4 gives Off, 0.5 gives 0 (Off), 0.6 gives On, and
          // 1.5 gives 2, which is rejected.
          var intValue = (int)Math.Round(numericValue);
          converted = intValue switch
          {
            0 => AirConditionState.Off,
            1 => AirConditionState.On,
            _ => throw new ArgumentOutOfRangeException(
              $"Invalid AirConditionState value: {intValue}. Must be 0 (Off) or 1 (On).")
          };
        }
        // Handle string input
        else if (item is string strValue)
        {
          // Name matching ignores case, so "on" and "OFF" are both accepted.
          if (!Enum.TryParse<AirConditionState>(strValue, true, out converted))
          {
            // Try parsing as numeric string
            if (double.TryParse(strValue, out var numStrValue))
            {
              var intStrValue = (int)Math.Round(numStrValue);
              converted = intStrValue switch
              {
                0 => AirConditionState.Off,
                1 => AirConditionState.On,
                _ => throw new ArgumentOutOfRangeException(
                  $"Invalid AirConditionState value: {intStrValue}. Must be 0 (Off) or 1 (On).")
              };
            }
            else
            {
              throw new ArgumentException($"Cannot convert string '{strValue}' to AirConditionState");
            }
          }
        }
        else
        {
          throw new ArgumentException($"Cannot convert {item?.GetType().Name} to AirConditionState");
        }

        convertedList.Add(converted);
      }
      catch (Exception ex)
      {
        // Every failure is rewrapped with the offending item's text, so the message names the bad
        // value.
        throw new ArgumentException($"Cannot convert Air Cond. State item '{item}' to AirConditionState: {ex.Message}");
      }
    }

    // Validate count and handle single value case
    if (convertedList.Count == 24)
    {
      return convertedList;
    }
    else if (convertedList.Count == 1)
    {
      // Repeat the single value 24 times
      return Enumerable.Repeat(convertedList[0], 24).ToList();
    }
    else
    {
      throw new ArgumentException(
        $"Air Cond. State must contain exactly 24 values or 1 value (which will be applied to all hours). Provided: {convertedList.Count} values.");
    }
  }

  /// <summary>
  /// Process input list and convert to typed list with 24 values or 1 value (repeated 24 times).
  /// </summary>
  /// <typeparam name="T">The target type for conversion.</typeparam>
  /// <param name="inputList">The input list of objects.</param>
  /// <param name="parameterName">Name of the parameter for error messages.</param>
  /// <returns>A list of 24 values of type T.</returns>
  private List<T> ProcessHourlyList<T>(List<object> inputList, string parameterName)
  {
    if (inputList == null || inputList.Count == 0)
      throw new ArgumentException($"{parameterName} cannot be null or empty");

    // Convert all items to the target type, handling THERB float classes
    var convertedList = new List<T>();
    foreach (var item in inputList)
    {
      try
      {
        T converted;

        // Direct conversion if already the target type
        if (item is T target)
        {
          converted = target;
        }
        else
        {
          // Handle THERB float classes for double target type
          if (typeof(T) == typeof(double) && double.TryParse(item?.ToString(), out var doubleValue))
          {
            converted = (T)(object)doubleValue;
          }
          // Handle string input for numeric types
          else if (item is string strValue)
          {
            if (typeof(T) == typeof(double))
            {
              if (double.TryParse(strValue, out var parsedDouble))
              {
                converted = (T)(object)parsedDouble;
              }
              else
              {
                throw new ArgumentException($"Cannot convert string '{strValue}' to {typeof(T).Name}");
              }
            }
            else
            {
              converted = (T)Convert.ChangeType(strValue, typeof(T));
            }
          }
          // Try generic conversion
          else
          {
            // Convert.ChangeType needs an IConvertible item; other types throw and are reported by
            // the catch below.
            converted = (T)Convert.ChangeType(item, typeof(T));
          }
        }

        convertedList.Add(converted);
      }
      catch (Exception ex)
      {
        throw new ArgumentException($"Cannot convert {parameterName} item '{item}' to {typeof(T).Name}: {ex.Message}");
      }
    }

    // Validate count and handle single value case
    if (convertedList.Count == 24)
    {
      return convertedList;
    }
    else if (convertedList.Count == 1)
    {
      // Repeat the single value 24 times
      return Enumerable.Repeat(convertedList[0], 24).ToList();
    }
    else
    {
      throw new ArgumentException(
        $"{parameterName} must contain exactly 24 values or 1 value (which will be applied to all hours). Provided: {convertedList.Count} values.");
    }
  }

  /// <inheritdoc />
  protected override Bitmap Icon => Properties.Resources.DailySchedule_24x24;

  /// <summary>
  /// Gets the unique ID for this component. Do not change this ID after release.
  /// </summary>
  public override Guid ComponentGuid => new("003300AE-87F2-47A5-AF59-4F7B38C2252B");
}
