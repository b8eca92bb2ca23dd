/*
 * Reads a JSON schedule data set and splits it into three outputs: monthly air-conditioning modes,
 * weekly modes and the schedule objects. The path is adjusted to ".json" and checked before
 * ScheduleJsonOptionsProvider.CompactOptions deserializes the text. Failures during reading are
 * reported as runtime errors, and JSON errors get their own message.
 */
using Grasshopper.Kernel;
using THERB.Schedule;
using THERB_UI.Utils;
using THERB.DataSet;
using System.Text.Json;
using Grasshopper.Kernel.Data;

namespace THERB_UI.DataSet
{
    public class ReadScheduleDataSetComponent : GH_Component
    {
        public ReadScheduleDataSetComponent()
          : base("Read Schedule DataSet", "RSDS",
              "Restores a Schedule DataSet from the file.",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File", "F", "File path to read", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
          // Both mode lists are output in the order stored in the data set, which the descriptions
          // give as January to December and Sunday to Saturday.
          pManager.AddIntegerParameter("Monthly AC mode", "MAN", "Monthly Air Condition Modes (January - December)", GH_ParamAccess.list);
          pManager.AddIntegerParameter("Weekly AC mode", "WAN", "Weekly Air Condition Modes (Sunday - Saturday)", GH_ParamAccess.list);
          pManager.AddGenericParameter("Schedules", "S", "List of Schedule objects", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath)) { return; }

            filePath = FileUtil.AdjustFilePath(this, filePath, ".json");
            if (filePath == null) { return; }

            if (!File.Exists(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File does not exist.({filePath})");
                return;
            }

            try
            {
                string jsonString = File.ReadAllText(filePath);

                // Unlike the construction and material readers, this one uses
                // ScheduleJsonOptionsProvider.CompactOptions.
                ScheduleDataSet scheduleDataSet = JsonSerializer.Deserialize<ScheduleDataSet>(jsonString, ScheduleJsonOptionsProvider.CompactOptions);
                if (scheduleDataSet == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to deserialize({filePath})");
                    return;
                }

                List<int> outputMAC = new List<int>();
                // A null mode list still sets output 0, as an empty list.
                if (scheduleDataSet.MonthlyAirConditionModes != null)
                {
                    foreach (MonthlyAirConditionMode mode in scheduleDataSet.MonthlyAirConditionModes)
                    {
                        // Each enum value is output as its underlying integer, so downstream
                        // components receive numbers rather than names.
                        outputMAC.Add((int)mode);
                    }
                }
                DA.SetDataList(0, outputMAC);

                List<int> outputWAN = new List<int>();
                if (scheduleDataSet.WeeklyAirConditionModes != null)
                {
                    foreach (WeeklyAirConditionMode mode in scheduleDataSet.WeeklyAirConditionModes)
                    {
                        outputWAN.Add((int)mode);
                    }
                }
                // A null weekly list is handled the same way and gives an empty output 1.
                DA.SetDataList(1, outputWAN);

                DataTree<ScheduleType> outputTree = new DataTree<ScheduleType>();
                GH_Path path = new GH_Path(0);
                // Schedules is not null-checked. A null list throws here and lands in the general
                // catch after outputs 0 and 1 have already been set.
                foreach (ScheduleType scheduleType in scheduleDataSet.Schedules)
                {
                    outputTree.Add(scheduleType, path);
                }

                DA.SetDataTree(2, outputTree);
            }
            catch (JsonException jsonEx)
            {
                // JsonException is caught before Exception because the broader clause would
                // otherwise take it. Its message keeps the parser's description of where the JSON
                // failed.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"JSON deserialization error: {jsonEx.Message}");
            }
            catch (Exception ex)
            {
                // Anything else, such as a file read failure, ends here with its own message.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"An error occurred while reading the file: {ex.Message}");
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ScheduleDataSet_Read_24x24;

        public override Guid ComponentGuid => new Guid("678A1C45-09D6-45C8-A525-EF2E07D05517");
    }
}
