/*
 * Combines a weekday and a weekend DailySchedule into a RoomSchedule and wraps it, with an
 * optional name, in a ScheduleType. Both schedules are required: a failed read or a null reference
 * stops the solve with an error. The ScheduleType takes this component's InstanceGuid, so every
 * solve of the same component instance produces a schedule type with the same Guid. A blank or
 * whitespace-only name is stored as null.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using THERB.Schedule;
using THERB_UI.Constants;
using System.Drawing;

namespace THERB_UI.Schedule;

/// <summary>
/// Component used to define a set of 24-hr schedules.
/// </summary>
/// <remarks>Combines multiple schedules into one schedule type.</remarks>
public class ScheduleTypeComponent : GH_Component
{
    /// <inheritdoc />
    public ScheduleTypeComponent()
      : base(
        "Schedule Type",
        "SType ",
        "Define 24-hour schedules for a room.",
        ComponentCategories.PRIMARY,
        "Schedule")
    {
    }

    /// <inheritdoc />
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddTextParameter("Name", "N", "Name of the schedule type", GH_ParamAccess.item);
        pManager.AddGenericParameter("Weekday Schedule", "WD", "Daily schedule for weekdays (Monday to Friday)", GH_ParamAccess.item);
        pManager.AddGenericParameter("Weekend Schedule", "WE", "Daily schedule for weekends (Saturday and Sunday)", GH_ParamAccess.item);

        // The name is optional, so an unconnected N input does not stop the solve or turn the
        // component red.
        var nameParam = pManager[0];
        nameParam.Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGenericParameter("Schedule Type", "ST", "Schedule type object containing weekday and weekend schedules", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        var name = string.Empty;
        DailySchedule weekdaySchedule = null;
        DailySchedule weekendSchedule = null;

        // The return value is ignored on purpose, since the name may be absent; name then stays
        // empty and becomes null below.
        DA.GetData(0, ref name);

        if (!DA.GetData(1, ref weekdaySchedule))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WeekdaySchedule is required.");
            return;
        }

        if (!DA.GetData(2, ref weekendSchedule))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WeekendSchedule is required.");
            return;
        }

        // This second check covers a read that succeeds but leaves the reference null, which
        // GetData's return value alone does not rule out.
        if (weekdaySchedule == null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WeekdaySchedule cannot be null.");
            return;
        }

        if (weekendSchedule == null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WeekendSchedule cannot be null.");
            return;
        }

        try
        {
          // Any exception from the RoomSchedule or ScheduleType construction is caught below and
          // shown as a runtime error instead of propagating.
          var schedule = new RoomSchedule(weekdaySchedule, weekendSchedule);
            // InstanceGuid is tied to this canvas object, so recomputing keeps the same Guid. A
            // copied component gets a new instance Guid and therefore a distinct identity.
            var scheduleType = new ScheduleType
            {
                Guid = InstanceGuid,
                Name = string.IsNullOrWhiteSpace(name) ? null : name,
                Schedule = schedule
            };

            DA.SetData(0, scheduleType);
        }
        catch (Exception ex)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to create schedule: {ex.Message}");
        }
    }

    /// <inheritdoc />
    protected override Bitmap Icon => Properties.Resources.ScheduleType_24x24;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new("8B33FDC0-EBB4-4620-ACF1-7D776848D293");
}
