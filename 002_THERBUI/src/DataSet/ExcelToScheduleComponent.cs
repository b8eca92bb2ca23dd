/*
 * Converts an Excel workbook into a schedule data set and splits it across three outputs: monthly
 * and weekly air-conditioning modes as integer lists, and the schedules as a single-branch tree.
 * The path passes through FileUtil.AdjustFilePath with an .xlsx extension and must name an
 * existing file before ExcelToScheduleFactory is built. When the factory reports that it saved the
 * workbook with new GUIDs, a blank-level message names the saved path. Any exception inside the
 * conversion becomes one error message prefixed with context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using THERB.DataSet;
using THERB.Schedule;
using THERB_UI.Utils;

namespace THERB_UI.DataSet
{
    public class ExcelToScheduleComponent : GH_Component
    {
        public ExcelToScheduleComponent()
          : base("Excel to Schedules", "ETSCH",
              "Conversion from an Excel worksheet to Schedules",
              "THERB", "File")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Excel", "E", "Excel file path to read", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Monthly AC mode", "MAN", "Monthly Air Condition Modes (January - December)",
                GH_ParamAccess.list);
            pManager.AddIntegerParameter("Weekly AC mode", "WAN", "Weekly Air Condition Modes (Sunday - Saturday)",
                GH_ParamAccess.list);
            pManager.AddGenericParameter("Schedules", "S", "List of Schedule objects", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath))
            {
                return;
            }
            // A null result from the adjustment ends the solve with no further message here.
            filePath = FileUtil.AdjustFilePath(this, filePath, ".xlsx");
            if (filePath == null)
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "File does not exist." + "(" + filePath + ")");
                return;
            }

            try
            {
                ExcelToScheduleFactory factory = new ExcelToScheduleFactory(filePath);
                ExcelToScheduleFactory.ScheduleCreationResult result = factory.CreateScheduleDataSet();
                // A blank-level message is informational only and does not put the component into
                // an error state.
                if (result.FileSaved)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                        $"Excel file has been updated with new GUIDs: {result.SavedFilePath}");
                }
                ScheduleDataSet scheduleDataSet = result.ScheduleDataSet;
                var acModesMonthly = new List<int>();
                // A missing mode array yields an empty list rather than a null output, so
                // downstream inputs still receive a defined value.
                if (scheduleDataSet.MonthlyAirConditionModes != null)
                {
                    foreach (var mode in scheduleDataSet.MonthlyAirConditionModes)
                    {
                        // Each mode enum is emitted as its underlying integer, in the data set's
                        // order.
                        acModesMonthly.Add((int)mode);
                    }
                }
                DA.SetDataList(0, acModesMonthly);
                var acModesWeekly = new List<int>();
                if (scheduleDataSet.WeeklyAirConditionModes != null)
                {
                    foreach (var mode in scheduleDataSet.WeeklyAirConditionModes)
                    {
                        acModesWeekly.Add((int)mode);
                    }
                }
                DA.SetDataList(1, acModesWeekly);
                DataTree<ScheduleType> scheduleTree = new DataTree<ScheduleType>();
                // Every schedule goes on branch {0}, matching the tree layout of the material
                // components.
                GH_Path path = new GH_Path(0);
                foreach (var schedule in scheduleDataSet.Schedules)
                {
                    scheduleTree.Add(schedule, path);
                }
                DA.SetDataTree(2, scheduleTree);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "An error occurred while processing the Excel file: " + ex.Message);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Excel_to_ScheduleDataSet_24x24;
        /// <summary>
        /// Grasshopper identifies saved instances by this GUID, so changing it breaks loading of
        /// existing documents.
        /// </summary>
        public override Guid ComponentGuid => new Guid("AF1F6052-B455-41E9-A87F-5F36B259C92E");
    }
}
