/*
 * Turns a solid room Brep plus optional window and interior-door surface Breps into a THERB room
 * object, and adds one extra input per building surface, window and interior door so a
 * construction can be attached to each. SolveInstance validates the inputs, builds the room and
 * compares the geometry with copies kept from an earlier solve. When anything changed, it
 * schedules CallBack and returns without outputs, and CallBack rebuilds the extra inputs through
 * VariableParameterMaintenance and re-runs the solve. The extra inputs follow the eight fixed ones
 * in the order walls, windows, doors. Three count fields shared by the solve, the maintenance and
 * the removal helpers locate each group, so their index arithmetic must agree. Write and Read
 * persist the stored geometry and counts so a reloaded document finds its geometry unchanged, and
 * an event handler on the fixed inputs forces a rebuild when a geometry input loses its wires.
 */
using Grasshopper.Documentation;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using THERB_UI.Properties;
using THERB;
using THERB.Construction;
using THERB.Utils;
using THERB.Room;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;

namespace THERB_UI.Room
{
    /// <summary>
    /// Implements IGH_VariableParameterComponent so the code can add and remove inputs at runtime;
    /// the user cannot, because CanInsertParameter and CanRemoveParameter both return false.
    /// </summary>
    public class RoomComponent_v3 : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Number of fixed inputs registered in RegisterInputParams; every extra input index is
        /// offset by it, so it must change whenever a fixed input is added or removed.
        /// </summary>
        private int nBaseInputs = 8;
        /// <summary>
        /// Copy of the room Brep from the last solve that saw a change. It is compared with the new
        /// input to decide whether wall inputs need rebuilding; a null value never matches a Brep,
        /// so it always counts as a change.
        /// </summary>
        private Brep previousRoomBrep = null;

        /// <summary>
        /// Copies of the last window and door opening Breps, compared as ordered lists; a null list
        /// matches only a null list, which is what SolveInstance passes when the input has no data.
        /// </summary>
        private List<Brep> previousWindowBreps = null;
        private List<Brep> previousInDoorBreps = null;
        /// <summary>
        /// Gate for VariableParameterMaintenance: it stays false until Write or Read has run on
        /// this instance, and until then the maintenance does nothing.
        /// </summary>
        private bool previousParamLoaded = false;
        /// <summary>
        /// Change flags set in SolveInstance or Param_ObjectChanged and read by
        /// VariableParameterMaintenance in the scheduled callback; a set flag makes that group of
        /// extra inputs be removed and recreated.
        /// </summary>
        private bool isRoomUpdateRequired = false;
        private bool isWindowUpdateRequired = false;
        private bool isInDoorUpdateRequired = false;
        /// <summary>
        /// Counts of extra inputs per group. Walls start at index nBaseInputs, windows at
        /// nBaseInputs + nBuildingSurfaceInputs, doors after the windows; for example, 6 walls and
        /// 2 windows put the door inputs from index 16 on.
        /// </summary>
        private int nBuildingSurfaceInputs;
        private int nWindowInputs;
        private int nInDoorInputs;

        System.Guid roomGeoGuid = System.Guid.Empty;
        System.Guid winGeoGuid  = System.Guid.Empty;
        System.Guid inDoorGeoGuid = System.Guid.Empty;

        /// <summary>
        /// Room built by the latest solve. VariableParameterMaintenance reads its surfaces to name
        /// new inputs, and a null value makes it remove every extra input.
        /// </summary>
        private THERB.Room.Room Room;

        public RoomComponent_v3()
          : base("Room", "R",
            "Room properties",
            "THERB", "Building")
        {
        }

        /// <summary>
        /// Registers the eight fixed inputs. SolveInstance and Param_ObjectChanged rely on their
        /// order by index, and nBaseInputs must equal their count.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Room name", GH_ParamAccess.item);
            pManager.AddBrepParameter("Room Geo", "R", "Room geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Window Geos", "W", "Window Geometries", GH_ParamAccess.list);
            pManager.AddGeometryParameter("In-door Geos", "D", "Interior Door Geometries", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thermal Capacity", "T", "Thermal Capacity [kg/m3K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Humidity Capacity", "H", "Humidity Capacity [kg/m3(kg/kg')]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("HAM Calculation", "M", "Toggles the calculation process for the HAM, enabling or disabling its computation.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Is Indoor", "I", "Toggle switch to treat Room as indoor or outdoor air", GH_ParamAccess.item, true);
            // Only Room Geo (1) is required. Is Indoor (7) is left non-optional but falls back to
            // its default of true.
            pManager[0].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        /// <summary>
        /// Output 0 carries a clone of the room, and output 1 carries a text summary of its
        /// surfaces.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Room", "R", "Room object", GH_ParamAccess.item);
            pManager.AddTextParameter("Info", "I", "Information", GH_ParamAccess.item);
        }

        // Helper method to check if a specific parameter is connected to a source
        public bool IsInputConnected(int inputIndex)
        {
            // Out-of-range indices report not connected instead of throwing, so callers can pass
            // any index.
            if (inputIndex < 0 || inputIndex >= Params.Input.Count)
            {
                return false;
            }

            var param = Params.Input[inputIndex];
            return param.Sources.Count > 0;
        }

        // Write serialization 
        public override bool Write (GH_IO.Serialization.GH_IWriter writer)
        {
            // Base data is written first; the keys below are extra entries that Read looks up by
            // the same names.
            bool result = base.Write(writer);

            // Only the geometry copies that exist are written; Read keeps a field's current value
            // when its key is missing.
            if (previousRoomBrep != null)
            {
                var bytes = GH_Convert.CommonObjectToByteArray(previousRoomBrep);
                if (bytes != null)
                {
                    writer.SetByteArray("PreviousRoomBrep", bytes);
                }
            }

            if (previousWindowBreps != null)
            {
                WriteBrepList(writer, "PreviousWindowBrepsCount", "PreviousWindowBrep", previousWindowBreps);
            }

            if (previousInDoorBreps != null)
            {
                WriteBrepList(writer, "PreviousInDoorBrepsCount", "PreviousInDoorBrep", previousInDoorBreps);
            }

            // The counts let the first solve after loading find each group of extra inputs by
            // index.
            writer.SetInt32("nBuildingSurfaceInputs", nBuildingSurfaceInputs);
            writer.SetInt32("nWindowInputs", nWindowInputs);
            writer.SetInt32("nInDoorInputs", nInDoorInputs);
            // Writing also opens the gate in VariableParameterMaintenance, so a component that has
            // been serialized once starts managing its inputs.
            previousParamLoaded = true;

            return result;

        }

        /// <summary>
        /// Stores a list as a count entry plus one byte-array entry per item, keyed prefix_0,
        /// prefix_1 and so on. An item that fails to convert is skipped, leaving a gap in the key
        /// numbers that ReadBrepList steps over; any exception silently abandons the rest.
        /// </summary>
        private static void WriteBrepList(
        GH_IO.Serialization.GH_IWriter writer,
        string countKey,
        string itemKeyPrefix,
        System.Collections.Generic.List<Brep> breps)
             {
        if (breps == null) return;

        try
        {
        writer.SetInt32(countKey, breps.Count);

        for (int i = 0; i < breps.Count; i++)
        {
            var bytes = GH_Convert.CommonObjectToByteArray(breps[i]);
            if (bytes != null)
                writer.SetByteArray($"{itemKeyPrefix}_{i}", bytes);
        }
        }
        catch
        {
        }
        }

        // Read serialization
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Restores the fields written by Write. Geometry and counts are read in separate try
            // blocks, so a failure in one does not stop the other.
            bool result = base.Read(reader);

            try
            {
                // A missing or undecodable room entry keeps the current field value rather than
                // clearing it.
                if (reader.ItemExists("PreviousRoomBrep"))
                {
                    var bytes = reader.GetByteArray("PreviousRoomBrep");
                    if (bytes != null && bytes.Length > 0)
                    {
                        var b = GH_Convert.ByteArrayToCommonObject<Brep>(bytes);
                        if (b != null)
                        {
                            previousRoomBrep = b;
                        }
                    }
                }

                var readWindowBreps = ReadBrepList(reader, "PreviousWindowBrepsCount", "PreviousWindowBrep");
        if (readWindowBreps != null)
        {
            previousWindowBreps = readWindowBreps;
        }

        var readInDoorBreps = ReadBrepList(reader, "PreviousInDoorBrepsCount", "PreviousInDoorBrep");
        if (readInDoorBreps != null)
        {
            previousInDoorBreps = readInDoorBreps;
        }
    }
            catch
            {
                previousRoomBrep = null; // Explicitly clear to ensure AreBrepsIdentical doesn't throw after missed breps
                previousWindowBreps = null;
                previousInDoorBreps = null;
            }

            try
            {
                // Each count is read only when its key exists, so a file without it keeps the
                // field's current value, which is zero for a new instance.
                if (reader.ItemExists("nBuildingSurfaceInputs"))
                {
                    nBuildingSurfaceInputs = reader.GetInt32("nBuildingSurfaceInputs");
                }

                if (reader.ItemExists("nWindowInputs"))
                {
                    nWindowInputs = reader.GetInt32("nWindowInputs");
                }

                if (reader.ItemExists("nInDoorInputs"))
                {
                    nInDoorInputs = reader.GetInt32("nInDoorInputs");
                }
            }
            catch
            { }

            // Reading opens the maintenance gate even when no extra entries were found.
            previousParamLoaded = true;
            return result;
        }

        /// <summary>
        /// Rebuilds a list saved by WriteBrepList. It returns null rather than an empty list when
        /// the count key is missing, the count is zero or negative, nothing decodes, or anything
        /// throws. Missing or empty item entries are skipped, so count 3 with entry _1 absent gives
        /// two Breps.
        /// </summary>
        private static List<Brep> ReadBrepList(
     GH_IO.Serialization.GH_IReader reader,
     string countKey,
     string itemKeyPrefix)
                {
            try
        {
        if (!reader.ItemExists(countKey)) return null;
            int count = reader.GetInt32(countKey);
            if (count <= 0) return null;

            var list = new List<Brep>(count);
            for (int i = 0; i < count; i++)
            {
                string key = $"{itemKeyPrefix}_{i}";
                if (!reader.ItemExists(key)) continue;

                var bytes = reader.GetByteArray(key);
                if (bytes == null || bytes.Length == 0) continue;

                var b = GH_Convert.ByteArrayToCommonObject<Brep>(bytes);
                if (b != null) list.Add(b);
            }

            return list.Count > 0 ? list : null;
        }
            catch
            {
        return null;
            }
        }


        /// <summary>
        /// Handler attached to the eight fixed inputs in AddedToDocument; it acts only on wire
        /// changes that leave an input with no sources.
        /// </summary>
        private void Param_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            if (Grasshopper.Instances.ActiveCanvas.Document == null) return;

            if (e.Type == GH_ObjectEventType.Sources)
            {
                IGH_Param param = sender as IGH_Param;

                if (param != null)
                {
                    if (param.Sources.Count == 0)  // Not connected
                    {
                        // The index selects the case below; disconnecting any fixed input other
                        // than 1, 2 or 3 only posts the message.
                        int idx = Params.Input.IndexOf(param);
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Input " + idx + " disconnected!");

                        switch (idx)
                        {
                            case 1: // Room Geometry disconnected
                                // SolveInstance returns before it can schedule anything when input
                                // 1 has no data, so the callback is scheduled here. With input 1
                                // unwired, VariableParameterMaintenance takes its not-connected
                                // branch and removes every extra input.
                                if (!IsInputConnected(1)) // check if inputIndex=1 disconnection, this causes removing window inputs
                                {
                                    previousRoomBrep = null;
                                    isRoomUpdateRequired = true;
                                    Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                                }
                                break;
                            case 2: // Window geometry disconnected
                                if (!IsInputConnected(2)) // check if inputIndex=2 disconnection
                                {
                                    // Input 1 is still wired here, so the maintenance keeps the
                                    // wall inputs and removes the window inputs because input 2 is
                                    // unwired.
                                    previousWindowBreps = null;
                                    isWindowUpdateRequired = true;
                                    Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                                }
                                break;
                            case 3: // Interior Door disconnected
                                if (!IsInputConnected(3)) // check if inputIndex=3 disconnection
                                {
                                    // Only the flag is set and the stored door copy is kept; the
                                    // maintenance removes the door inputs because input 3 is
                                    // unwired.
                                    isInDoorUpdateRequired = true;
                                    Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs in two passes when geometry changes. The first pass records the change, schedules
        /// CallBack and returns without outputs. After the inputs are rebuilt, the second pass
        /// finds the geometry unchanged, reads the per-surface constructions from the extra inputs
        /// and sets the outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            // A missing name is passed to CreateRoom as null, not as an empty string.
            if (!(DA.GetData<string>(0, ref name)))
            {
                name = null;
            }

            List<Brep> roomBreps = new List<Brep>();

            Brep roomGeo = null;
            // No room data ends the solve silently and leaves the outputs empty.
            if (!DA.GetDataList<Brep>(1, roomBreps)) return;

            if (roomBreps == null)
            {
                return;
            }

            // List access lets a multi-Brep input be caught and rejected here, so only a
            // single-item list reaches the line below.
            if (roomBreps.Count() > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a single Brep, not a list.");
                return;
            }

            roomGeo = roomBreps[0];

            // Both rejections clear the Room field, so VariableParameterMaintenance removes all
            // extra inputs if it runs before a valid room is built.
            if (roomGeo == null)
            {
                Room = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room geometry is null.");
                return;
            }
            if (!roomGeo.IsSolid)
            {
                Room = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room geometry must be a solid Brep.");
                return;
            }

            List<Brep> windowBreps = new List<Brep>();
            // No window data leaves windowBreps null, which matches a null stored copy and skips
            // window installation; data that fails validation stops the solve.
            if (!DA.GetDataList<Brep>(2, windowBreps)) windowBreps = null;
            else
            {
                // On success the list holds only the non-null, valid Breps.
                if (!TryValidateOpeningBreps(windowBreps, out var windowSurfaceBreps, "window")) return;
                windowBreps = windowSurfaceBreps;
            }
            
            List<Brep> inDoorBreps = new List<Brep>();
            if (!DA.GetDataList<Brep>(3, inDoorBreps)) inDoorBreps = null;
            else
            {
                if (!TryValidateOpeningBreps(inDoorBreps, out var inDoorSurfaceBreps, "interior door")) return;
                inDoorBreps = inDoorSurfaceBreps;
            }

            // Capacities stay null when unset; a supplied value of zero or less stops the solve,
            // so 0.0 is rejected and 0.5 is accepted.
            double? thermalCapacity = null;
            if (!(DA.GetData<double?>(4, ref thermalCapacity)))
            {
                thermalCapacity = null;
            }
            else if (thermalCapacity <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thermal capacity must be greater than zero.");
                return;
            }

            double? humidityCapacity = null;
            if (!(DA.GetData<double?>(5, ref humidityCapacity)))
            {
                humidityCapacity = null;
            }
            else if (humidityCapacity <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Humidity capacity must be greater than zero.");
                return;
            }

            // An unset HAM Calculation stays null, which skips the fill-in step near the end so
            // surfaces keep their own settings.
            bool? hamCalculation = null;
            if (!(DA.GetData<bool?>(6, ref hamCalculation)))
            {
                hamCalculation = null;
            }

            bool isIndoor = true;
            if (!(DA.GetData<bool>(7, ref isIndoor)))
            {
                isIndoor = true;
            }

            // Comparison tolerance is the Rhino document's absolute tolerance, or 1e-6 when no
            // document is active.
            var tol = RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 1e-6;

            // A changed room is stored as a duplicate, so the stored copy is a separate object
            // from the input Brep.
            if (!AreBrepsEffectivelyIdentical(previousRoomBrep, roomGeo, tol))
            {
                isRoomUpdateRequired = true;
                previousRoomBrep = roomGeo?.DuplicateBrep();
            }
            else
            {
                isRoomUpdateRequired = false;
            }

            // A room change also marks windows and doors as changed even when their geometry is
            // the same. Their extra inputs are placed after the wall inputs, and the openings are
            // installed onto the rebuilt room's surfaces.
            if ( !AreBrepsIdentical(previousWindowBreps, windowBreps, tol))
            {
                isWindowUpdateRequired = true;
                previousWindowBreps = windowBreps?.Select(b => b?.DuplicateBrep()).ToList();
            }
            else if (isRoomUpdateRequired)
            {
                isWindowUpdateRequired = true;
                previousWindowBreps = windowBreps?.Select(b => b?.DuplicateBrep()).ToList();
            }
            else
            {
                isWindowUpdateRequired = false;
            }

            // Interior doors follow the same rule as windows.
            if (!AreBrepsIdentical(previousInDoorBreps, inDoorBreps, tol))
            {
                isInDoorUpdateRequired = true;
                previousInDoorBreps = inDoorBreps?.Select(b => b?.DuplicateBrep()).ToList();
            }
            else if (isRoomUpdateRequired)
            {
                isInDoorUpdateRequired = true;
                previousInDoorBreps = inDoorBreps?.Select(b => b?.DuplicateBrep()).ToList();
            }
            else
            {
                isInDoorUpdateRequired = false;
            }

            // The room is rebuilt from scratch on every solve, so constructions from earlier
            // passes are not carried over; they are read again from the extra inputs below.
            RoomFactory roomFactory = new RoomFactory();
            Room = roomFactory.CreateRoom(roomGeo, name);
            Room.ThermalCapacity = thermalCapacity;
            Room.HumidityCapacity = humidityCapacity;
            Room.HAMCalculation = hamCalculation;
            Room.IsIndoor = isIndoor;

            List<THERB.Room.Room> rooms = new List<THERB.Room.Room>();
            rooms.Add(Room);
            // Failures while installing windows or doors only post a warning, and the solve
            // continues with the room as the factory left it.
            try
            {
                        if (windowBreps != null)
                        {
                            new RoomFactory().InstallWindowsToBuildingSurfaces(rooms, windowBreps, false);
                        }
            }
                    catch (Exception ex)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Window could not be generated from the geometries.\n" + ex.Message);
                    }
            
            try
            {
                if (inDoorBreps != null)
                {
                    new RoomFactory().InstallInteriorDoorsToBuildingSurfaces(rooms, inDoorBreps, false);
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Interior door could not be generated from the geometries.\n" + ex.Message);
            }
            
            // Names are set before the early return because VariableParameterMaintenance names
            // each new input from a surface's LocalName.
            Room.SetLocalNames();

            // Any change defers all reading of the extra inputs to the rescheduled solve, since
            // the current extra inputs may not match the new surfaces.
            if (isRoomUpdateRequired || isWindowUpdateRequired || isInDoorUpdateRequired)
            {
                Grasshopper.Instances.ActiveCanvas.Document.ScheduleSolution(0, CallBack);
                return;
            }

            // Wall input i, at index nBaseInputs + i, is applied to the i-th entry of
            // GetAllWallsAsList, so that list's order must match the order used when the inputs
            // were created.
            if (nBuildingSurfaceInputs > 0)
            {
                for (int i = 0; i < nBuildingSurfaceInputs; i++)
                {
                    ConstructionBase construction = null;
                    if (!DA.GetData<ConstructionBase>(i + nBaseInputs, ref construction))
                    {
                        construction = null;
                    }
                    if (construction != null)
                    {
                        // A window type on a wall input stops the whole solve without outputs.
                        if (construction is WindowType)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input is Window type; only ConstructionType can be specified for BuildingSurface.");
                            return;
                        }
                        else if (construction is ConstructionType constructionType)
                        {
                            BuildingSurface buildingSurface = Room.GetAllWallsAsList()[i];
                            // A plain ConstructionType is always applied, and a ConstructionTypeEx
                            // only when IsValid; its adjacent room and HAM settings below are
                            // copied either way.
                            if (construction is not ConstructionTypeEx constructionTypeEx || constructionTypeEx.IsValid)
                            {
                                buildingSurface.ConstructionType = constructionType;
                                if (constructionType.ElementNumber != ElementNumber.InteriorDoor && constructionType.ElementNumber != ElementNumber.Glazing)
                                {
                                    // The element number becomes the surface type through a cast,
                                    // so each accepted ElementNumber value needs a matching
                                    // SurfaceType value.
                                    buildingSurface.SurfaceType = (SurfaceType)constructionType.ElementNumber;
                                }
                                else
                                {
                                    string msg = "A Construction type of Interior Door or Glazing is specified for Building surface.\n";
                                    msg += "Exterior wall, Interior wall, Floor & Ceiling, Roof, or Ground Construction type must be specified.";
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                                    return;
                                }
                            }

                            if (construction is ConstructionTypeEx constructionTypeEx1)
                            {
                                // The check uses the SurfaceType just set from this construction,
                                // or the surface's earlier type when an invalid ConstructionTypeEx
                                // was not applied.
                                if (buildingSurface.SurfaceType != SurfaceType.InteriorWall && constructionTypeEx1.AdjacentRoomNo != null)
                                {
                                    string msg = "Adjacent Room No. can be specified ONLY for Interior Wall.";
                                    msg += "\nPlease specify it with an interior wall.";
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                                    return;
                                }
                                buildingSurface.AdjacentRoomNo = constructionTypeEx1.AdjacentRoomNo;
                                buildingSurface.HAMCalc = constructionTypeEx1.HAMCalc;
                                }
                                    }
                                    else
                        {
                            // Other object types post an error, but the loop continues with the
                            // next input.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input type");
                        }
                    }
                }
            }

            // Window input i applies to the i-th surface from GetWindowSurfaces. An empty or
            // unrecognised input is ignored, while a ConstructionType stops the solve.
            if (nWindowInputs > 0)
            {
                List<WindowSurface> windows = Room.GetWindowSurfaces();

                for (int i = 0; i < nWindowInputs; i++)
                {

                    ConstructionBase construction = null;
                    if (!DA.GetData<ConstructionBase>(i + nBaseInputs + nBuildingSurfaceInputs, ref construction))
                    {
                        construction = null;
                    }
                    if(construction is ConstructionType)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input is Construction type; only WindowType can be specified for WindowSurface.");
                        return;
                    }
                    else if (construction is WindowType windowType) 
                    {
                        windows[i].WindowType = windowType;
                    }
                }
            }

            // Door input i applies to the i-th entry from GetInteriorDoorSurfaces and must carry
            // the InteriorDoor element number.
            if (nInDoorInputs > 0)
            {
                List<InteriorDoorSurface> interiorDoors = Room.GetInteriorDoorSurfaces();

                for (int i = 0; i < nInDoorInputs; i++)
                {
                    ConstructionBase construction = null;
                    if (!DA.GetData<ConstructionBase>(i + nBaseInputs + nBuildingSurfaceInputs + nWindowInputs, ref construction))
                    {
                        construction = null;
                    }
                    
                    if (construction is WindowType)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input is Window type; Construction type must be specified for InteriorDoorSurface.");
                        return;
                    }
                    else if (construction is ConstructionType constructionType)
                    {
                        if (constructionType.ElementNumber == ElementNumber.InteriorDoor)
                        {
                            interiorDoors[i].ConstructionType = constructionType;
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The input is not Interior Door type; Interior Door type must be specified for InteriorDoorSurface.");
                            return;
                        }

                        // The HAM setting is copied only from a ConstructionTypeEx; a plain
                        // construction leaves the door's value to the room-level fill-in below.
                        if (construction is ConstructionTypeEx constructionTypeEx)
                        {
                            interiorDoors[i].HAMCalc = constructionTypeEx.HAMCalc;
                        }

                    }

                }
            }

            // The room-level HAM Calculation fills only surfaces still null, so a value from a
            // ConstructionTypeEx input wins; with the room set to true and one wall set to false,
            // that wall stays false.
            if (Room.HAMCalculation != null)
            {
                foreach (BuildingSurface wall in Room.GetAllWallsAsList())
                {
                    if (wall.HAMCalc == null)
                    {
                        wall.HAMCalc = Room.HAMCalculation;
                    }

                    if (wall.HasInteriorDoor)
                    {
                        foreach (InteriorDoorSurface interiorDoor in wall.InteriorDoors)
                        {
                            if (interiorDoor.HAMCalc == null)
                            {
                                interiorDoor.HAMCalc = Room.HAMCalculation;
                            }
                        }
                    }
                }
            }

            // Names are set again after constructions and surface types have been assigned.
            Room.SetLocalNames();

            string info = "Name : " + Room.Name + "\n";

            info += $"Room has {Room.GetAllWallsAsList().Count} surfaces.\n";
            foreach (BuildingSurface wall in Room.GetAllWallsAsList())
            {
                // Areas are printed with two decimals, so 12.5 becomes 12.50.
                info += wall.SurfaceType.ToString() + " (" + wall.Name + ")  : " + (wall.Area).ToString("F2") + " m2\n";
            }

            // A non-convex room posts an error but still produces outputs.
            if (!RhinoUtils.IsConvexBrep(Room.Brep, 1e-05))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room is not convex in shape. Please check the geometry.");
            }

            // The output is the Clone result, not the Room field that later solves rebuild and the
            // maintenance reads.
            THERB.Room.Room room = Room.Clone();

            DA.SetData(0, room);
            DA.SetData(1, info);
        }

        /// <summary>
        /// Checks window or door opening Breps and returns the usable ones. Null or invalid items
        /// are dropped silently as long as one valid item remains; every remaining Brep must be a
        /// non-solid, single-face surface according to GeometryCheckerFactory. Any failure posts an
        /// error naming the subject and returns false, which stops the solve.
        /// </summary>
        private bool TryValidateOpeningBreps(
        List<Brep> candidates,
        out List<Brep> valid,
        string subject="interior door")
    {
        valid = new List<Brep>();
        if (candidates == null || candidates.Count == 0)
        {
        AddRuntimeMessage(
            GH_RuntimeMessageLevel.Error,
            $"All {subject} geometries must be of type Surface.");
        return false;
        }

        var surfaces = candidates
            .Where(b => b != null && b.IsValid)
            .ToList();

        if (surfaces.Count == 0)
        {
            AddRuntimeMessage(
                GH_RuntimeMessageLevel.Error,
                $"All {subject} geometries must be of type Surface.");
            return false;
        }

        if (surfaces.Any(brep => GeometryCheckerFactory.IsSolid(brep)))
        {
            AddRuntimeMessage(
                GH_RuntimeMessageLevel.Error,
                $"A solid Brep has been specified, but all {subject} geometry must be defined as surface Breps.");
            return false;
        }

        if (!surfaces.All(brep => GeometryCheckerFactory.IsSurface(brep)))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"{subject} geometry must be defined as a surface.");
            return false;
        }

        if (surfaces.Any(brep => brep.Faces.Count != 1))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"{subject} geometry must be a single face.");
            return false;
        }

        valid = surfaces;

        return true;
        }

        /// <summary>
        /// Runs when Grasshopper executes the scheduled solution. The inputs are rebuilt first,
        /// OnParametersChanged refreshes the component's layout, and ExpireSolution(true) starts
        /// the second pass of SolveInstance with the new inputs.
        /// </summary>
        public void CallBack(GH_Document gH_Document)
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
            // Can not add another Input
            => false;

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
            // Can not remove Input
            => false;

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
            => new Param_GenericObject();

        public bool DestroyParameter(GH_ParameterSide side, int index)
            => true;

        /// <summary>
        /// Rebuilds the extra inputs from the current Room according to the change flags. Groups
        /// are handled walls, windows, doors, because each group's start index depends on the
        /// counts of the groups before it. A group whose geometry input is unwired, or every group
        /// when Room is null, is removed; a wired group with a clear flag keeps its inputs and
        /// their wires.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            // Nothing happens until Write or Read has set previousParamLoaded.
            if (!previousParamLoaded)
            {
                return;
            }

            bool isRoomGeoConnected = this.Params.Input[1].Sources.Count > 0;
            bool isWindowConnected = this.Params.Input[2].Sources.Count > 0;
            bool isInDoorConnected = this.Params.Input[3].Sources.Count > 0;

            if (isRoomGeoConnected && Room != null)
            {
                if (isRoomUpdateRequired)
                {
                    // Remove existing inputs beyond base
                    RemoveBuildingSurfaceInputs();

                    // New wall inputs start at index nBaseInputs, ahead of any window and door
                    // inputs that RemoveBuildingSurfaceInputs left in place.
                    int currentInputIndex = nBaseInputs;

                    foreach (BuildingSurface wall in Room.GetAllWallsAsList())
                    {
                        Param_GenericObject param = new Param_GenericObject
                        {
                            Name = wall.LocalName,
                            NickName = wall.LocalName,
                            Description = wall.LocalName,
                            Access = GH_ParamAccess.item,
                            Optional = true
                        };

                        // Register parameter at the designated index
                        if (Params.Input.Count == currentInputIndex)
                        {
                            // The input is appended when the index equals the input count and
                            // inserted otherwise; with 8 fixed inputs and 2 window inputs still
                            // present, the first wall goes to index 8 ahead of the windows.
                            Params.RegisterInputParam(param);
                        }
                        else
                        {
                            Params.RegisterInputParam(param, currentInputIndex);
                        }
                        currentInputIndex++;
                    }


                    // The count is updated after registering, so the window step below places and
                    // removes window inputs against the new wall count.
                    nBuildingSurfaceInputs = Room.GetAllWallsAsList().Count;

                }
            }
            else
            {
                // With no room geometry wired or no Room, every extra group is removed, in order,
                // because each removal relies on the counts of the groups before it.
                RemoveBuildingSurfaceInputs();
                RemoveWindowInputs();
                RemoveInDoorInputs();
            }

            if (isWindowConnected && Room != null)
            {
                List<WindowSurface> windows = Room.GetWindowSurfaces();
               
                if (isWindowUpdateRequired)
                {
                    RemoveWindowInputs();

                    // Window inputs start right after the wall inputs as they stand now.
                    int currentInputIndex = nBaseInputs + nBuildingSurfaceInputs;

                    foreach (WindowSurface window in windows)
                    {
                        if (window != null)
                        {
                            Param_GenericObject param = new Param_GenericObject
                            {
                                Name = window.LocalName,
                                NickName = window.LocalName,
                                Description = window.LocalName,
                                Access = GH_ParamAccess.item,
                                Optional = true
                            };

                            // Register parameter at the designated index
                            if (Params.Input.Count == currentInputIndex)
                            {
                                Params.RegisterInputParam(param);
                            }
                            else
                            {
                                Params.RegisterInputParam(param, currentInputIndex);
                            }
                            currentInputIndex++;
                        }
                    }

                    nWindowInputs = windows.Count;

                }
            }
            else
            {
                RemoveWindowInputs();  
            }

            if (isInDoorConnected && Room != null)
            {
                List<InteriorDoorSurface> inDoors = Room.GetInteriorDoorSurfaces();

                if (isInDoorUpdateRequired)
                {
                    RemoveInDoorInputs();

                    int currentInputIndex = nBaseInputs + nBuildingSurfaceInputs + nWindowInputs;

                    foreach (InteriorDoorSurface inDoor in inDoors)
                    {
                        if (inDoor != null)
                        {
                            Param_GenericObject param = new Param_GenericObject
                            {
                                Name = inDoor.LocalName,
                                NickName = inDoor.LocalName,
                                Description = inDoor.LocalName,
                                Access = GH_ParamAccess.item,
                                Optional = true
                            };

                            // Register parameter at the designated index
                            if (Params.Input.Count == currentInputIndex)
                            {
                                Params.RegisterInputParam(param);
                            }
                            else
                            {
                                Params.RegisterInputParam(param, currentInputIndex);
                            }
                            currentInputIndex++;
                        }
                    }
                    nInDoorInputs = inDoors.Count;
                    return;
                }
            }  
            else
            {
                RemoveInDoorInputs();
            }    
        }

        // Helper method to remove all inputs starting from a specific index
        private void RemoveBuildingSurfaceInputs()
        {
            // Parameters are collected before any is removed, because each unregister shifts the
            // later inputs down and would change what Params.Input[i] refers to.
            List<IGH_Param> paramsToRemove = new List<IGH_Param>();
            for (int i = nBaseInputs; i < nBaseInputs + nBuildingSurfaceInputs; i++)
            {
                paramsToRemove.Add(Params.Input[i]);
            }

            foreach (IGH_Param param in paramsToRemove)
            {
                param.Sources.Clear();
                Params.UnregisterInputParameter(param);
            }

            // Reset nBuildingSurfaceInputs to zero
            nBuildingSurfaceInputs = 0;
        }


        // Helper method to remove all inputs starting from a specific index
        private void RemoveWindowInputs()
        {
            // Walks backwards from the last window input, just before the door inputs, to the
            // first one, so no removal shifts an index still to be visited; with 20 inputs, 6
            // walls and 1 door it removes indices 18 down to 14.
            for (int i = (Params.Input.Count - nInDoorInputs - 1); i >= (nBaseInputs + nBuildingSurfaceInputs); i--)
            {
                Params.Input[i].Sources.Clear();
                Params.UnregisterInputParameter(Params.Input[i]);
            }

            // Reset nWindowInputs to zero
            nWindowInputs = 0;
        }

        private void RemoveInDoorInputs()
        {
            // Removes from the last input down to the first door input, so every input after the
            // windows goes, whatever the door count says.
            for (int i = (Params.Input.Count-1); i >= (nBaseInputs + nBuildingSurfaceInputs + nWindowInputs); i--)
            {
                Params.Input[i].Sources.Clear();
                Params.UnregisterInputParameter(Params.Input[i]);
            }
            // Reset nInDoorInputs to zero
            nInDoorInputs = 0;
        }
       
        /// <summary>
        /// Compares two opening lists slot by slot with IsDuplicate, so order matters and the same
        /// Breps in another order count as different. Two null lists match, and so do two nulls in
        /// the same slot; a null against a Brep does not.
        /// </summary>
        bool AreBrepsIdentical(List<Brep> list1, List<Brep> list2, double tolerance)
        {
            if (list1 == null && list2 == null){ return true; }
                
            if (list1 == null || list2 == null) {return false; }

            if(list1.Count != list2.Count) { return false; }

            for (int i = 0; i < list1.Count; i++)
            {
                    if (list1[i] != null || list2[i] != null)
                    {
                        if (list1[i] == null || list2[i] == null)
                        {
                            return false;
                        }

                        if (!list1[i].IsDuplicate(list2[i], tolerance))
                        {
                            return false;
                        }
                    }
            }

            return true;
        }


        private bool AreBrepsIdentical(Brep brep1, Brep brep2, double tolerance)
        {
            if (brep1 == null && brep2 == null) { return true; }

            if (brep1 == null ||brep2 == null) {return false; }

            return brep1.IsDuplicate(brep2, tolerance);
         
        }

        /// <summary>
        /// Decides whether the room geometry changed, running cheap checks before the costly
        /// IsDuplicate. The same object always matches, including two nulls, while an invalid Brep
        /// never matches a different object.
        /// </summary>
        private bool AreBrepsEffectivelyIdentical(Brep a, Brep b, double tol)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;

            // Fast sanity checks
            if (!a.IsValid || !b.IsValid) return false;
            if (a.Faces.Count != b.Faces.Count ||
                a.Edges.Count != b.Edges.Count ||
                a.Vertices.Count != b.Vertices.Count)
                return false;

            // Bounding-box comparison (Min/Max points)
            var bboxA = a.GetBoundingBox(true);
            var bboxB = b.GetBoundingBox(true);
            if (!bboxA.IsValid || !bboxB.IsValid) return false;

            // Bounding boxes must agree in centre and diagonal length within the tolerance; with
            // tol 0.001, a room moved by 0.01 fails here.
            if (bboxA.Center.DistanceTo(bboxB.Center) > tol) return false;

            if (Math.Abs(bboxA.Diagonal.Length - bboxB.Diagonal.Length) > tol)
                return false;

            // Volume check
            var mpA = VolumeMassProperties.Compute(a);
            var mpB = VolumeMassProperties.Compute(b);
            if (mpA != null && mpB != null)
            {
                // Volumes must match within a relative 1e-6 with a floor of 1, so a volume of 60
                // allows 6e-5 and a volume of 0.5 allows 1e-6; the check is skipped when either
                // volume cannot be computed.
                if (Math.Abs(mpA.Volume - mpB.Volume) > Math.Max(1.0, mpA.Volume) * 1e-6)
                    return false;
            }

            return a.IsDuplicate(b, tol);
        }


        string GetGeometryHash(List<Brep> breps)
        {
            if (breps == null) return string.Empty;

            var hashElements = breps.Select(brep => brep.GetBoundingBox(true).Min.X.ToString() +
                brep.GetBoundingBox(true).Min.Y.ToString() + brep.GetBoundingBox(true).Min.Z.ToString() +
                brep.GetBoundingBox(true).Max.X.ToString() + brep.GetBoundingBox(true).Max.Y.ToString() +
                brep.GetBoundingBox(true).Max.Z.ToString() + brep.Faces.Count.ToString());

            return string.Join("-", hashElements);
        }

        /// <summary>
        /// The change handler is subscribed only on the fixed inputs, so rewiring an extra input
        /// does not trigger it.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            for (int i = 0; i < nBaseInputs; ++i)
            {
                Params.Input[i].ObjectChanged += Param_ObjectChanged;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Room_24x24;
            }
        }

        /// <summary>
        /// Grasshopper identifies this component in saved documents by this Guid, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8E2E5845-CCBF-489E-85F6-F1C3ABE4E2D9"); }
        }
    }
}
