/*
 * Writes a THERB ventilation data file from a Building and maintains one optional list input per
 * room to carry its VentilationType objects. Each solve sorts rooms by number and compares their
 * names and count with the current extra inputs; on a first call, a changed room set or any
 * mismatch, it schedules a follow-up solution that rebuilds the inputs and returns without
 * writing. Otherwise it validates each supply room, assigns the lists to rooms, checks the licence
 * and calls VentilationFileWriter. Disconnecting the Building input removes all room inputs
 * through Param_ObjectChanged, CallBack and VariableParameterMaintenance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using THERB.FileWriter;
using THERB.Room;
using THERB.Schedule;
using THERB.Utils.Licensing;
using THERB_UI.Utils;
using static THERB_UI.Utils.FileUtil;
using IGH_Goo = Grasshopper.Kernel.Types.IGH_Goo;

namespace THERB_UI.FileWriter
{
    /// <summary>
    /// Component to write a THERB Ventilation data(a.dat) file from a Building input.
    /// </summary>
    public class VentilationFileWriterComponent : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Number of room inputs registered after the fixed inputs; input nBaseInputs + i belongs
        /// to the i-th room in ascending No order.
        /// </summary>
        private int nRoomScheduleInputs;
        /// <summary>
        /// Snapshot of the last building that caused an input rebuild, compared by
        /// AreBuildingsEqual to detect a changed room set.
        /// </summary>
        private Building previousBuilding;
        /// <summary>
        /// Becomes true after Write or Read; until then VariableParameterMaintenance does nothing.
        /// </summary>
        private bool previousParamLoaded; // Flag to check if previousInput is loaded
        private bool isBuildingUpdateRequired;
        /// <summary>
        /// Count of fixed inputs (Building and File) that precede the room inputs and are never
        /// removed by the room-input code.
        /// </summary>
        private int nBaseInputs = 2;
        /// <summary>
        /// Forces an input rebuild on the next solve even when the room set looks unchanged; reset
        /// when the Building wire is removed and persisted by Write and Read.
        /// </summary>
        private bool isFirstCall = true;
        public VentilationFileWriterComponent()
          : base("Ventilation data file writer", "VDFWR",
              "Exports a THERB Ventilation data(a.dat) file.",
              "THERB", "File")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "B", "Building to Export.", GH_ParamAccess.item);
            pManager.AddTextParameter("File", "F", "File path to write(Default: a.dat)", GH_ParamAccess.item);
            pManager[0].Optional = false;
            pManager[1].Optional = false;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Output a.dat file as text.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Out-of-range indices report false instead of throwing, so callers can probe room inputs
        /// that may already be gone.
        /// </summary>
        public bool IsInputConnected(int inputIndex)
        {
            if (inputIndex < 0 || inputIndex >= Params.Input.Count)
            {
                return false;
            }
            return Params.Input[inputIndex].Sources.Count > 0;
        }

        /// <summary>
        /// Subscribed only on the fixed inputs in AddedToDocument. Acts only on a source change
        /// that leaves the Building input with no wires: the snapshot is cleared, the next solve is
        /// forced to rebuild, and CallBack is scheduled to strip the room inputs.
        /// </summary>
        private void Param_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            if (Instances.ActiveCanvas.Document == null)
            {
                return;
            }
            if (e.Type == GH_ObjectEventType.Sources)
            {
                if (sender is IGH_Param param)
                {
                    if (param.Sources.Count == 0)
                    {
                        if (Params.Input.IndexOf(param) == 0)
                        {
                            if (!IsInputConnected(0))
                            {
                                previousBuilding = null;
                                isBuildingUpdateRequired = true;
                                isFirstCall = true;
                                Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                            }
                        }
                    }
                }
            }
        }



        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Building building = null;

            if (!DA.GetData(0, ref building))
            {
                building = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                return;
            }
            // Ventilation lists are assigned further down to rooms of the object returned here,
            // not of the input Building.
            building = building.Clone();
            string filePath = "";
            if (!DA.GetData(1, ref filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "File path could not be retrieved. Please ensure a valid file path is connected to the File input.");
                return;
            }
            filePath = AdjustFilePath(this, filePath, ".dat");
            if (filePath == null)
            {
                return;
            }
            // With the Building wire gone but room inputs still present, another maintenance pass
            // is scheduled so they get removed.
            if (!IsInputConnected(0) || building == null)
            {
                if (nRoomScheduleInputs > 0)
                {
                    Instances.ActiveCanvas?.Document?.ScheduleSolution(0, CallBack);
                }
                if (building == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                    DA.SetData(0, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                }
                return;
            }
            if (building.Rooms == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building has no rooms.");
                DA.SetData(0, "Building has no rooms.");
                return;
            }

            // Rooms are ordered by No so room inputs follow numbering, not list order. For
            // example, rooms numbered 3, 1, 2 map to inputs 2, 3, 4 as rooms 1, 2, 3.
            List<THERB.Room.Room> sortedRooms = building.Rooms.OrderBy(r => r.No).ToList();
            List<string> desiredNames = sortedRooms.Select(r => r.GetDisplayName()).ToList();

            // Names are compared only when the counts already agree and room inputs exist; a count
            // mismatch alone is enough to rebuild.
            bool countMismatch = nRoomScheduleInputs != desiredNames.Count;
            bool nameMismatch = false;
            if (!countMismatch && nRoomScheduleInputs > 0)
            {
                List<string> currentNames = new List<string>();
                for (int i = nBaseInputs; i < nBaseInputs + nRoomScheduleInputs; i++)
                {
                    if (i < Params.Input.Count)
                    {
                        currentNames.Add(Params.Input[i].Name);
                    }
                }
                nameMismatch = !currentNames.SequenceEqual(desiredNames);
            }
            // Any rebuild condition ends this solve without writing a file; the scheduled callback
            // renames, adds or removes inputs and expires the component, so the write happens on a
            // later solve once names and count match.
            if ((isFirstCall || !AreBuildingsEqual(building, previousBuilding)) || countMismatch || nameMismatch)
            {
                GH_Document document = Instances.ActiveCanvas?.Document;
                if (document != null)
                {
                    // Inputs are changed in a callback run by ScheduleSolution rather than during
                    // this solve.
                    document.ScheduleSolution(0, (Grasshopper.Kernel.GH_Document doc) =>
                    {
                        UpdateInputs(desiredNames);
                        Params.OnParametersChanged();
                        ExpireSolution(true);
                    });
                    // The snapshot and first-call flag are updated only when a document is
                    // available to run the rebuild; otherwise the next solve tries again.
                    previousBuilding = building;
                    isFirstCall = false;
                }
                return;
            }
            if (nRoomScheduleInputs > 0)
            {
                if (building?.Rooms != null)
                {
                    for (int i = 0; i < Math.Min(nRoomScheduleInputs, sortedRooms.Count); i++)
                    {
                        List<VentilationType> ventilationList = new List<VentilationType>();
                        // When GetDataList reports failure, the room keeps its existing
                        // VentilationTypes; otherwise the fetched list replaces it below.
                        if (DA.GetDataList(i + nBaseInputs, ventilationList))
                        {
                            foreach (VentilationType vt in ventilationList)
                            {
                                // Entries without a supply room skip both checks and are still
                                // assigned.
                                if (vt?.SupplyRoom != null)
                                {
                                    // The first supply room not found in this building aborts the
                                    // whole write, with the error also sent to the Info output.
                                    if (!IsRoomInBuilding(building, vt.SupplyRoom))
                                    {
                                        string recvRoomName = desiredNames[i];
                                        string suppRoomName = vt.SupplyRoom.GetDisplayName();
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                            $"For '{recvRoomName}', the supply room '{suppRoomName}' does not belong to the current building.");
                                        DA.SetData(0, $"Error: Supply room '{suppRoomName}' for '{recvRoomName}' does not belong to the current building.");
                                        return;
                                    }
                                    // Self-supply is detected by comparing room numbers only.
                                    if (vt.SupplyRoom.No == sortedRooms[i].No)
                                    {
                                        string roomName = desiredNames[i];

                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                                            $"For '{roomName}', VentilationType cannot be set when the supply air source is the same as '{roomName}'.");
                                        DA.SetData(0, $"Error: Room '{roomName}' cannot be designated as the supply air source room itself.");
                                        return;
                                    }
                                }
                            }
                            sortedRooms[i].VentilationTypes = ventilationList;
                        }
                    }
                }
            }
            // A failed licence check stops before any file is written.
            if (!GrasshopperLicenseExtensions.CheckAndReportLicense(this, LicenseConfig.ExpiryDate, 30, null))
            {
                return;
            }
            string resultString = new VentilationFileWriter().WriteToFile(building, filePath);
            DA.SetData(0, resultString);
        }

        /// <summary>
        /// Reconciles the room inputs with the names in three passes: rename the inputs both counts
        /// share, append new ones after them, then unregister surplus ones from the highest index
        /// down so lower indices stay valid. For example, going from 3 to 2 names renames inputs 2
        /// and 3 and removes input 4; going from 1 to 3 renames input 2 and adds inputs 3 and 4.
        /// Wires on renamed inputs are kept.
        /// </summary>
        private void UpdateInputs(List<string> names)
        {
            int oldCount = nRoomScheduleInputs;
            int newCount = names.Count;
            for (int i = 0; i < Math.Min(oldCount, newCount); i++)
            {
                int paramIndex = nBaseInputs + i;
                if (paramIndex < Params.Input.Count)
                {
                    IGH_Param param = Params.Input[paramIndex];
                    param.Name = names[i];
                    param.NickName = names[i];
                    param.Description = "VentilationType list for " + names[i];
                }
            }

            for (int i = oldCount; i < newCount; i++)
            {
                Param_GenericObject newParam = new Param_GenericObject
                {
                    Name = names[i],
                    NickName = names[i],
                    Description = "VentilationType list for " + names[i],
                    Access = GH_ParamAccess.list,
                    Optional = true
                };
                int insertIndex = nBaseInputs + i;
                // RegisterInputParam without an index appends; the indexed overload is used when
                // more inputs already follow that position.
                if (Params.Input.Count == insertIndex)
                {
                    Params.RegisterInputParam(newParam);
                }
                else
                {
                    Params.RegisterInputParam(newParam, insertIndex);
                }
            }
            for (int i = oldCount - 1; i >= newCount; i--)
            {
                int paramIndex = nBaseInputs + i;
                if (paramIndex < Params.Input.Count)
                {
                    IGH_Param param = Params.Input[paramIndex];
                    // Wires are cleared before unregistering so no source still points at the
                    // removed input.
                    param.Sources.Clear();
                    Params.UnregisterInputParameter(param);
                }
            }
            nRoomScheduleInputs = newCount;
        }


        /// <summary>
        /// Runs from ScheduleSolution after the Building wire is dropped or missing: removes room
        /// inputs if maintenance is allowed, refreshes the layout and re-solves.
        /// </summary>
        public void CallBack(GH_Document gH_Document)
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
            ExpireSolution(true);
        }


        /// <summary>
        /// Treats buildings as equal when both are null, both lack rooms, or their rooms sorted by
        /// No match one-to-one on number and case-sensitive name; all other room data is ignored,
        /// so changing only ventilation does not trigger a rebuild.
        /// </summary>
        private bool AreBuildingsEqual(Building building1, Building building2)
        {
            if (building1 == null && building2 == null)
            {
                return true;
            }
            if (building1 == null || building2 == null)
            {
                return false;
            }

            if (building1.Rooms == null && building2.Rooms == null)
            {
                return true;
            }
            if (building1.Rooms == null || building2.Rooms == null)
            {
                return false;
            }
            if (building1.Rooms.Count != building2.Rooms.Count)
            {
                return false;
            }
            List<THERB.Room.Room> sortedRooms1 = building1.Rooms.OrderBy(r => r.No).ToList();
            List<THERB.Room.Room> sortedRooms2 = building2.Rooms.OrderBy(r => r.No).ToList();
            for (int i = 0; i < sortedRooms1.Count; i++)
            {
                if (!String.Equals(sortedRooms1[i].Name, sortedRooms2[i].Name) || sortedRooms1[i].No != sortedRooms2[i].No)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Stores the room-input count and first-call flag with the document so a reopened
        /// component keeps nRoomScheduleInputs in step with its saved inputs.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            bool result = base.Write(writer);
            writer.SetInt32("nRoomScheduleInputs", nRoomScheduleInputs);
            writer.SetBoolean("isFirstCall", isFirstCall);
            previousParamLoaded = true;
            return result;
        }

        /// <summary>
        /// Missing keys keep the current count and reset the first-call flag to true; any read
        /// error is swallowed, leaving whatever values were already read.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool result = base.Read(reader);
            try
            {
                if (reader.ItemExists("nRoomScheduleInputs"))
                {
                    nRoomScheduleInputs = reader.GetInt32("nRoomScheduleInputs");
                }
                if (reader.ItemExists("isFirstCall"))
                {
                    isFirstCall = reader.GetBoolean("isFirstCall");
                }
                else
                {
                    isFirstCall = true;
                }
            }
            catch
            {
            }
            previousParamLoaded = true;
            return result;
        }

        /// <summary>
        /// Only the fixed inputs get the change handler, so wire changes on room inputs do not
        /// trigger maintenance.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            for (int i = 0; i < nBaseInputs; i++)
            {
                Params.Input[i].ObjectChanged += Param_ObjectChanged;
            }
        }


        /// <summary>
        /// Returning false here and in CanRemoveParameter hides the user's add and remove controls;
        /// room inputs change only through UpdateInputs and RemoveAllRoomScheduleInputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Param_GenericObject();
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }
        /// <summary>
        /// Strips room inputs only when the Building input has no wires, and only after a Write or
        /// Read has set previousParamLoaded.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if (!previousParamLoaded)
            {
                return;
            }
            if (!IsInputConnected(0))
            {
                RemoveAllRoomScheduleInputs();
            }
        }

        /// <summary>
        /// Collects the inputs first and unregisters them afterwards, because unregistering while
        /// indexing Params.Input would shift the positions being read.
        /// </summary>
        private void RemoveAllRoomScheduleInputs()
        {
            List<IGH_Param> paramsToRemove = new List<IGH_Param>();
            for (int i = nBaseInputs; i < nBaseInputs + nRoomScheduleInputs; i++)
            {
                if (i < Params.Input.Count)
                {
                    paramsToRemove.Add(Params.Input[i]);
                }
            }
            foreach (IGH_Param param in paramsToRemove)
            {
                param.Sources.Clear();
                Params.UnregisterInputParameter(param);
            }
            nRoomScheduleInputs = 0;
        }

        private void RemoveRoomScheduleInputs()
        {
            RemoveAllRoomScheduleInputs();
        }

        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.VentilationFile_24x24;
        public override Guid ComponentGuid => new Guid("ACAE064C-F868-41C4-A9A7-188B464FAD45");

        /// <summary>
        /// Matches by Guid first; failing that, a room with the same No and a name equal ignoring
        /// case also counts, so a room object with a different Guid can still be accepted.
        /// </summary>
        private bool IsRoomInBuilding(Building building, THERB.Room.Room room)
        {
            THERB.Room.Room foundRoom = building.Rooms.FirstOrDefault(r => r.Guid == room.Guid);
            if (foundRoom != null)
            {
                return true;
            }
            return building.Rooms.Any(r => r.No == room.No && string.Equals(r.Name, room.Name, StringComparison.OrdinalIgnoreCase));
        }
    }
    
}
