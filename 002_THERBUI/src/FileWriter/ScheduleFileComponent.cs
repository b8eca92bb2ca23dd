using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using THERB.Room;
using THERB.FileWriter;
using THERB.Schedule;

namespace THERB_UI.FileWriter
{
    /// <summary>
    /// Exports s.dat. Besides the four fixed inputs, it keeps one optional ScheduleType input per
    /// room of the connected Building, named by display name and ordered by room No. Grasshopper
    /// does not allow inputs to change during a solution, so every change to the input list happens
    /// in a scheduled solution.
    /// </summary>
    public class ScheduleFileComponent : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Number of fixed inputs (Building, File, Monthly, Weekly). Room inputs start at this
        /// index, so the value must match RegisterInputParams.
        /// </summary>
        private int nBaseInputs = 4;
        /// <summary>
        /// Number of room ScheduleType inputs currently registered. It is saved and restored
        /// through Write and Read.
        /// </summary>
        private int nRoomScheduleInputs = 0;
        /// <summary>
        /// Stays true until the first rebuild after placement, load or Building disconnection. It
        /// forces one rebuild even when the count and names already match.
        /// </summary>
        private bool isFirstCall = true;
        
        /// <summary>
        /// The Building used at the last rebuild. It is compared only by room No and Name.
        /// </summary>
        private Building previousBuilding = null;
        /// <summary>
        /// VariableParameterMaintenance does nothing until Read or Write has set this.
        /// </summary>
        private bool previousParamLoaded = false;
        private bool isBuildingUpdateRequired = false;

        public ScheduleFileComponent()
          : base("Schedule data file writer", "SDFWR", "Exports a THERB Schedule data(s.dat) file.", "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "Bldg.", "Building object to assign schedules.", GH_ParamAccess.item);
            pManager.AddTextParameter("File", "File", "Schedule data file path.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Monthly AC mode", "MAN", "Monthly schedule definition (January - December) - (non air-conditioning=0, heating=1, cooling=2, heating & cooling=3)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Weekly AC mode", "WAN", "Weekly AC mode schedule(Sunday:0 - Saturday:6) - (non air-conditioning=0, air-conditioning=1)", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager[1].Optional = false;
            pManager[2].Optional = false;
            pManager[3].Optional = false;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Output s.dat file as text.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Out-of-range indices return false instead of throwing.
        /// </summary>
        public bool IsInputConnected(int inputIndex)
        {
            if (inputIndex < 0 || inputIndex >= Params.Input.Count)
                return false;
            return Params.Input[inputIndex].Sources.Count > 0;
        }

        /// <summary>
        /// Watches wire changes on the fixed inputs. When the Building input loses its last source,
        /// state is reset and CallBack is scheduled, which removes the room inputs.
        /// </summary>
        private void Param_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            if (Grasshopper.Instances.ActiveCanvas.Document == null) return;
            if (e.Type == GH_ObjectEventType.Sources)
            {
                IGH_Param param = sender as IGH_Param;
                if (param != null && param.Sources.Count == 0)
                {
                    // Only the Building input triggers the reset. Disconnecting File or the mode
                    // inputs is ignored here.
                    if (Params.Input.IndexOf(param) == 0 && !IsInputConnected(0))
                    {
                        // Clear the stored building and flag update as required when disconnected
                        previousBuilding = null;
                        isBuildingUpdateRequired = true;
                        isFirstCall = true;
                        // Schedule update
                        Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, new GH_Document.GH_ScheduleDelegate(this.CallBack));
                    }
                }
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {     
            // Retrieve Building input
            Building building = null;
            if (!DA.GetData(0, ref building))
            {
                building = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                return;
            }

            // Create a clone of building object
            building = building.Clone();

            // Retrieve File path
            string path = "";
            if (!DA.GetData(1, ref path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "File path could not be retrieved. Please ensure a valid file path is connected to the File input.");
                return;
            }
            path = THERB_UI.Utils.FileUtil.AdjustFilePath(this, path, ".dat");
            if (path == null) return; // File Error.

            // Check if building is connected or not
            if (!IsInputConnected(0) || building == null)
            {
                // Reset nRoomInputs
                if (nRoomScheduleInputs > 0)
                {
                    // Schedule update
                    var gh = Grasshopper.Instances.ActiveCanvas?.Document;
                    // Room inputs left from an earlier Building are removed in the scheduled
                    // CallBack, because the input list cannot change mid-solution.
                    gh?.ScheduleSolution(0, new GH_Document.GH_ScheduleDelegate(this.CallBack));
                }

                // Set Info message
                if (building == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                    DA.SetData(0, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                }
                return;
            }

            // Stop if Building has no Rooms
            if (building.Rooms == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building has no rooms.");
                DA.SetData(0, "Building has no rooms.");
                return;
            }

            // Get Rooms based on No (ascending)
            var buildingRooms = building.Rooms.OrderBy(r => r.No).ToList();
            // Display names become input names. Sorting by No first keeps input nBaseInputs+i
            // bound to buildingRooms[i]. For example, rooms numbered 3, 1, 2 produce inputs for 1,
            // 2, 3 in that order.
            var desiredNames = buildingRooms.Select(r => r.GetDisplayName()).ToList();

            // Check if names match the count of building rooms received
            bool countChanged = (nRoomScheduleInputs != desiredNames.Count);
            bool namesChanged = false;
            // Names are compared only when the count is unchanged. With zero inputs there is
            // nothing to compare.
            if (!countChanged && nRoomScheduleInputs > 0)
            {
                // Check existing names
                var existingNames = new List<string>();
                for (int i = nBaseInputs; i < nBaseInputs + nRoomScheduleInputs; i++)
                {
                    if (i < Params.Input.Count)
                        existingNames.Add(Params.Input[i].Name);
                }
                namesChanged = !existingNames.SequenceEqual(desiredNames);
            }

            // Update dynamic Param inputs to match Building rooms properly (recreate all if building connection changes)
            if ((isFirstCall || !AreBuildingsEqual(building, previousBuilding)) || countChanged || namesChanged)
            {
                // Schedule update
                var gh = Grasshopper.Instances.ActiveCanvas?.Document;
                if (gh != null)
                {
                    // The rebuild runs after this solution and then expires the component, so it
                    // solves again with the new inputs. This pass returns without output.
                    gh.ScheduleSolution(0, doc =>
                    {
                        UpdateInputs(desiredNames);
                        Params.OnParametersChanged();
                        ExpireSolution(true);
                    });

                    // These are updated only when a rebuild could be scheduled. With no document,
                    // the next solve tries again.
                    previousBuilding = building;
                    isFirstCall = false;
                }
                return;
            }

            // Retrieve monthly AirConditionMode input only for Values of ints
            var monthlyAcModeIntegers = new List<int>();
            if (!DA.GetDataList(2, monthlyAcModeIntegers))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Monthly AC mode list could not be retrieved.");
                return;
            }

            // Process the input list for AirConditionMode type
            if (!TryProcessAirConditionModeList<MonthlyAirConditionMode>(monthlyAcModeIntegers, out var monthlyAirConditionMode, "Monthly AC mode")) return;

            // Retrieve weekly AirConditionMode input Only for Values of ints
            var weeklyAcModeIntegers = new List<int>();
            if (!DA.GetDataList(3, weeklyAcModeIntegers))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Weekly AC mode list could not be retrieved.");
                return;
            }

            // Process the input list for AirConditionMode type
            if (!TryProcessAirConditionModeList<WeeklyAirConditionMode>(weeklyAcModeIntegers, out var weeklyAirConditionMode, "Weekly AC mode")) return;

            // Retrieve ScheduleTypes for each Room base on the Building object
            if (nRoomScheduleInputs > 0)
            {
                if (building?.Rooms != null)
                {
                    // Input nBaseInputs+i belongs to the i-th room by No. A room whose input gives
                    // no ScheduleType keeps the value already on the clone.
                    for (int i = 0; i < Math.Min(nRoomScheduleInputs, buildingRooms.Count); i++)
                    {
                        ScheduleType scheduleType = null;
                        if (DA.GetData(i + nBaseInputs, ref scheduleType))
                            buildingRooms[i].ScheduleType = scheduleType;
                    }
                }
            }

            // Validate 30-day trial license for the THERB library
            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(this, THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;

            // Write the schedule data file and output its contents
            var scheduleDataString = new ScheduleFileWriter().WriteToFile(building, path, monthlyAirConditionMode, weeklyAirConditionMode);
            DA.SetData(0, scheduleDataString);
        }

        /// <summary>
        /// Updates existing inputs and creates/destroys inputs as needed
        /// </summary>
        private void UpdateInputs(List<string> names)
        {
            // Renames the first min(old, new) room inputs in place so their wires are kept,
            // appends inputs for new rooms, and removes surplus ones. Example: old 3 and new 5
            // renames 3 and adds 2. Old 5 and new 2 renames 2 and removes indices nBaseInputs+4
            // down to nBaseInputs+2.
            int oldCount = nRoomScheduleInputs;
            int newCount = names.Count;
            
            // Update existing inputs (use minimum of old and new count)
            int updateCount = Math.Min(oldCount, newCount);
            for (int i = 0; i < updateCount; i++)
            {
                int paramIndex = nBaseInputs + i;
                if (paramIndex < Params.Input.Count)
                {
                    var param = Params.Input[paramIndex];
                    param.Name = names[i];
                    param.NickName = names[i];
                    param.Description = $"ScheduleType for {names[i]}";
                }
            }
            
            // Create new inputs
            for (int i = oldCount; i < newCount; i++)
            {
                var newParam = new Grasshopper.Kernel.Parameters.Param_GenericObject
                {
                    Name = names[i],
                    NickName = names[i],
                    Description = $"ScheduleType for {names[i]}",
                    Access = GH_ParamAccess.item,
                    Optional = true
                };
                
                int insertIndex = nBaseInputs + i;
                // Append at the end, otherwise insert, so room inputs always follow the fixed ones
                // without gaps.
                if (Params.Input.Count == insertIndex)
                    Params.RegisterInputParam(newParam);
                else
                    Params.RegisterInputParam(newParam, insertIndex);
            }
            
            // Destroy excess inputs
            for (int i = oldCount - 1; i >= newCount; i--)
            {
                int paramIndex = nBaseInputs + i;
                if (paramIndex < Params.Input.Count)
                {
                    var param = Params.Input[paramIndex];
                    // Sources are cleared first, so the unregistered input keeps no wires.
                    param.Sources.Clear();
                    Params.UnregisterInputParameter(param);
                }
            }
            
            // Set only after the loops, because each loop relies on the old count.
            nRoomScheduleInputs = newCount;
        }

        /// <summary>
        /// Delegate used with ScheduleSolution. It removes room inputs if the Building is
        /// disconnected, then notifies Grasshopper and solves again.
        /// </summary>
        public void CallBack(GH_Document gH_Document)
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        /// <summary>
        /// Buildings count as equal when their rooms, sorted by No, match in count, Name (ordinal)
        /// and No. Other data is ignored. Two null buildings are equal, and so are two with null
        /// Rooms.
        /// </summary>
        private bool AreBuildingsEqual(Building building1, Building building2)
        {
            if (building1 == null && building2 == null)
                return true;
            if (building1 == null || building2 == null)
                return false;
            if (building1.Rooms == null && building2.Rooms == null)
                return true;
            if (building1.Rooms == null || building2.Rooms == null)
                return false;
            if (building1.Rooms.Count != building2.Rooms.Count)
                return false;

            // Order rooms by No again on the check before compare
            var ascendRooms1 = building1.Rooms.OrderBy(r => r.No).ToList();
            var ascendRooms2 = building2.Rooms.OrderBy(r => r.No).ToList();

            for (int i = 0; i < ascendRooms1.Count; i++)
            {
                if (!string.Equals(ascendRooms1[i].Name, ascendRooms2[i].Name, StringComparison.Ordinal))
                    return false;
                if (ascendRooms1[i].No != ascendRooms2[i].No)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts either one value, repeated into every slot, or exactly the expected count. Each
        /// value must be a defined TEnum member. The expected count is 12 only for the exact label
        /// "Monthly AC mode" and 7 for any other label. Example: monthly [2] gives twelve 2s, while
        /// five weekly values are an error.
        /// </summary>
        private bool TryProcessAirConditionModeList<TEnum>(List<int> inputList, out List<TEnum> outputList, string modeTypeName) where TEnum : struct, Enum
        {
            outputList = new List<TEnum>();

            // Determine expected count based on mode type
            int expectedCount = modeTypeName == "Monthly AC mode" ? 12 : 7;

            // Only 1 item or all items (12 for monthly, 7 for weekly)
            const int singleItemCount = 1;

            // Check if only 1 item the just set it in all months or weekly else check if all items or something else
            if (inputList.Count == singleItemCount)
            {
                // Set the single item to all months
                int singleValue = inputList[0];

                // Validate single value
                if (!Enum.IsDefined(typeof(TEnum), singleValue))
                {
                    string validValues = string.Join(", ", Enum.GetValues(typeof(TEnum)).Cast<int>());
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid {modeTypeName} value: {singleValue}. Valid values are {validValues}.");
                    return false;
                }

                var singleEnum = (TEnum)Enum.ToObject(typeof(TEnum), singleValue);
                outputList = Enumerable.Repeat(singleEnum, expectedCount).ToList();
                return true;
            }
            else if (inputList.Count == expectedCount)
            {
                // Use all items (12 for monthly, 7 for weekly)
                foreach (int value in inputList)
                {
                    // Validate enum values
                    if (!Enum.IsDefined(typeof(TEnum), value))
                    {
                        string validValues = string.Join(", ", Enum.GetValues(typeof(TEnum)).Cast<int>());
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid {modeTypeName} value: {value}. Valid values are {validValues}.");
                        return false;
                    }

                    outputList.Add((TEnum)Enum.ToObject(typeof(TEnum), value));
                }
                return true;
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"{modeTypeName} list must contain either 1 or {expectedCount} elements. Current count: {inputList.Count}");
                return false;
            }
        }

        /// <summary>
        ///     Component save method contents committed to the GHX.
        ///     Store the number of room schedule Inputs.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            bool result = base.Write(writer);
            // Saves the room input count so that Read can restore the count matching the inputs
            // that base.Write stored.
            writer.SetInt32("nRoomScheduleInputs", nRoomScheduleInputs);
            writer.SetBoolean("isFirstCall", isFirstCall);
            // A save also enables VariableParameterMaintenance.
            previousParamLoaded = true;
            return result;
        }

        /// <summary>
        ///     Component load method contents committed from the GHX.
        ///     Recover the number of room schedule Inputs.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool result = base.Read(reader);
            try
            {
                // A missing key leaves the count unchanged and sets isFirstCall to true. Read
                // errors are swallowed, so loading continues.
                if (reader.ItemExists("nRoomScheduleInputs"))
                    nRoomScheduleInputs = reader.GetInt32("nRoomScheduleInputs");
                if (reader.ItemExists("isFirstCall"))
                    isFirstCall = reader.GetBoolean("isFirstCall");
                else
                    isFirstCall = true; // Default to true if property doesn't exist
            }
            catch { }
            previousParamLoaded = true;
            return result;
        }

        /// <summary>
        ///     Add event handlers.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            // Add event handlers to the base inputs for Building
            for (int i = 0; i < nBaseInputs; i++)
            {
                Params.Input[i].ObjectChanged += Param_ObjectChanged;
            }
        }

        /// <summary>
        ///     Can insert parameter.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Inputs cannot be added from the canvas. Room inputs are managed only by UpdateInputs
            // and RemoveAllRoomScheduleInputs.
            return false;
        }

        /// <summary>
        ///     Can remove parameter.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            // Inputs cannot be removed from the canvas either.
            return false;
        }

        /// <summary>
        ///     Create parameter.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Grasshopper.Kernel.Parameters.Param_GenericObject();
        }

        /// <summary>
        ///     Destroy parameter.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        ///     Maintenance.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            // Nothing happens until Read or Write has run once.
            if (!previousParamLoaded) return;

            // Automatically destroy all inputs once Building input disconnected.
            if (!IsInputConnected(0))
            {
                RemoveAllRoomScheduleInputs();
            }
        }

        /// <summary>
        /// Removes all room schedule inputs one by one
        /// </summary>
        private void RemoveAllRoomScheduleInputs()
        {
            // Create a list of parameters to remove
            var parametersToRemove = new List<IGH_Param>();
            // Inputs are collected first and removed afterwards, because unregistering shifts the
            // indices this loop walks.
            for (int i = nBaseInputs; i < nBaseInputs + nRoomScheduleInputs; i++)
            {
                if (i < Params.Input.Count)
                {
                    parametersToRemove.Add(Params.Input[i]);
                }
            }

            // Remove parameters
            foreach (var param in parametersToRemove)
            {
                param.Sources.Clear();
                Params.UnregisterInputParameter(param);
            }

            // After this, the room inputs and their saved count are back to zero.
            nRoomScheduleInputs = 0;
        }

        /// <summary>
        ///     Return the Exposure, to which component should added
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        /// <summary>
        /// Component icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Schedule_24x24;

        /// <summary>
        /// Component GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C864A3D5-5E76-4942-B341-2114F10C04D2"); 
    }
}
