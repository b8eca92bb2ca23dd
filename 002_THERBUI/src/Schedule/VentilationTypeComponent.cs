/*
 * Builds a VentilationType from a unit string, an optional room and weekday and weekend lists of
 * hourly airflow values. SolveInstance parses the unit case-insensitively into ACH or m3h and
 * expands a single value to 24 hours. It then wraps each value in HourlyVentilation, groups each
 * list into a DailyVentilation, and pairs them in a VentilationSchedule. AddedToDocument attaches
 * a value list to the Unit input through GHDocHelper. AfterSolveInstance passes the Unit input to
 * GHDocHelper again whenever its first source is a value list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using System.Drawing;
using THERB.Room;
using THERB.Schedule;
using THERB_UI.Constants;
using THERB_UI.Utils;

namespace THERB_UI.Schedule;

/// <summary>
/// Component used to define a VentilationType.
/// </summary>
/// <remarks>A Grasshopper component used to define ventilation schedules.</remarks>
public class VentilationTypeComponent : GH_Component
{
/// <inheritdoc />
public VentilationTypeComponent() : base("Ventilation Type", "VType",
  "Define a 24-hour ventilation schedule for a room by assigning hourly airflow volumes [ACH or m3/h]", ComponentCategories.PRIMARY, // "THERB", 
  "Schedule")
{
}

/// <inheritdoc />
protected override void RegisterInputParams(GH_InputParamManager pManager)
{
  // Input index 0 is what AddedToDocument and AfterSolveInstance address through Params.Input[0],
  // so the Unit input must stay first.
  pManager.AddTextParameter("Unit", "U",
    "Specify the ventilation rate unit: 'ACH' for air changes per hour or 'm3h' for cubic meters per hour.",
    GH_ParamAccess.item);
  pManager.AddGenericParameter("Room", "R",
    "Source room for the ventilation schedule (optional)", GH_ParamAccess.item);
  pManager.AddNumberParameter("Weekday Schedule", "WS",
    "24-hour weekday ventilation schedule as a list of hourly airflow values", GH_ParamAccess.list);
  pManager.AddNumberParameter("Weekend Schedule", "ES",
    "24-hour weekend ventilation schedule as a list of hourly airflow values", GH_ParamAccess.list);

  var unitParam = pManager[0];
  unitParam.Optional = false;
  // The room is optional; when it is absent, room stays null and the VentilationType is built with
  // a null room.
  var roomParam = pManager[1];
  roomParam.Optional = true;
}

/// <inheritdoc />
protected override void RegisterOutputParams(GH_OutputParamManager pManager)
{
  pManager.AddGenericParameter("Ventilation", "V", "Output the ventilation type.", GH_ParamAccess.item);
}

/// <inheritdoc />
protected override void SolveInstance(IGH_DataAccess DA)
{
  var unit = "";
  THERB.Room.Room room = null;
  var weekdayValues = new List<double>();
  var weekendValues = new List<double>();

  if (!DA.GetData(0, ref unit))
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unit is required.");
    return;
  }

  // The result is ignored because the room may be missing.
  DA.GetData(1, ref room);

  if (!DA.GetDataList(2, weekdayValues))
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Weekday schedule values are required.");
    return;
  }

  if (!DA.GetDataList(3, weekendValues))
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Weekend schedule values are required.");
    return;
  }

  VentilationUnit ventilationUnit;
  // ToUpper makes the match case-insensitive, so "ach", "Ach" and "M3h" are all accepted. The text
  // "m3/h" is rejected, which is why the value list supplies "m3h" as the value behind that label.
  switch (unit.ToUpper())
  {
    case "ACH":
      ventilationUnit = VentilationUnit.ACH;
      break;
    case "M3H":
      ventilationUnit = VentilationUnit.m3h;
      break;
    default:
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid unit. Please specify 'ACH' or 'm3h'.");
      return;
  }

  // Handle single values (similar to DailyScheduleComponent.cs)
  if (weekdayValues.Count == 1)
  {
    weekdayValues = Enumerable.Repeat(weekdayValues[0], 24).ToList();
  }

  if (weekendValues.Count == 1)
  {
    weekendValues = Enumerable.Repeat(weekendValues[0], 24).ToList();
  }

  // After broadcasting, only exactly 24 values pass, so lists of, say, 12 or 25 values, or an
  // empty list, are rejected here.
  if (weekdayValues.Count != 24)
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Weekday schedule must contain exactly 24 hourly values.");
    return;
  }

  if (weekendValues.Count != 24)
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Weekend schedule must contain exactly 24 hourly values.");
    return;
  }

  try
  {
    // Each hourly value goes through the HourlyVentilation constructor, so a value it refuses
    // throws and is reported by the handlers below.
    var weekdayHourlyVentilation =
      new DailyVentilation(weekdayValues.Select(v => new HourlyVentilation(v)).ToList());
    var weekendHourlyVentilation =
      new DailyVentilation(weekendValues.Select(v => new HourlyVentilation(v)).ToList());

    var ventilationSchedule = new VentilationSchedule(weekdayHourlyVentilation, weekendHourlyVentilation);
    var ventilationType = room != null
      ? new VentilationType(room, ventilationSchedule)
      : new VentilationType(null, ventilationSchedule);
    // The unit is assigned after construction, so it is always the value parsed from the Unit
    // input above.
    ventilationType.Unit = ventilationUnit;
    DA.SetData(0, ventilationType);
  }
  catch (ArgumentOutOfRangeException ex)
  {
    // This handler must stay ahead of the ArgumentException handler, because
    // ArgumentOutOfRangeException derives from ArgumentException.
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid ventilation rate: {ex.Message}");
  }
  catch (ArgumentException ex)
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid input: {ex.Message}");
  }
  catch (Exception ex)
  {
    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error creating ventilation schedule: {ex.Message}");
  }
}


  /// <summary>
  /// Addを押したときに動く
  /// </summary>
  /// <param name="document"></param>
  public override void AddedToDocument(GH_Document document)
  {
    base.AddedToDocument(document);
    //【Unit ParameterにValueListを追加】
    var VL = new List<GH_ValueListItem>()
    {
      new("ACH", "ACH"),
      new("m3/h", "m3h"),
    };
    // The list items show "ACH" and "m3/h" but deliver "ACH" and "m3h", the two strings the unit
    // switch accepts. The list is placed using offsets of 265 and 10.
    GHDocHelper.CreateValueList(this, document, Params.Input[0] as Param_String, VL, xoffset: 265, yoffset: 10);
  }

  /// <summary>
  /// This runs after every solve, but only acts when the Unit input's first source is a value list.
  /// </summary>
  protected override void AfterSolveInstance()
  {
    var param = Params.Input[0];
    if (param.SourceCount == 0) 
      return;

    if (param.Sources[0] is GH_ValueList)
    {
      // The values are written in quotes so the value list's expressions evaluate to the plain
      // text ACH and m3h that the unit switch expects.
      var values = new Dictionary<string, string>()
      {
        { "Air Changes/h" ,"\"ACH\"" },
        { "m3/h" ,"\"m3h\"" },
      };
      GHDocHelper.InitializeValueList(param, "Unit", values, 0);
    }
  }


  /// <inheritdoc />
  public override GH_Exposure Exposure => GH_Exposure.primary;

  /// <inheritdoc />
  protected override Bitmap Icon => Properties.Resources.VentilationType_24x24;

  /// <summary>
  /// Gets the unique ID for this component. Do not change this ID after release.
  /// </summary>
  public override Guid ComponentGuid => new("6135BF36-E8C6-43BE-9273-B395F069550B");
}
