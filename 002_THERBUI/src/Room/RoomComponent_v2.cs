/*
 * Builds a thermal room model from one solid room Brep, optional window and interior-door
 * geometry, capacities and a HAM flag, and outputs a clone of the room plus a text summary of its
 * surfaces. Each solve validates the inputs, fingerprints the room, window and door geometry,
 * rebuilds the room and installs windows and doors on its surfaces. If any fingerprint changed,
 * the solve stops and schedules CallBack, which rebuilds the dynamic inputs and triggers a new
 * solve. On the next solve the fingerprints match, so constructions are read from those inputs and
 * assigned to walls, windows and doors. The dynamic inputs follow the seven fixed ones in three
 * groups (walls, then windows, then doors), and the count fields are shared by SolveInstance,
 * VariableParameterMaintenance and the remove methods to work out each group's offset.
 */
using THERB;
using THERB.Construction;
using THERB.Room;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Undo.Actions;
using Rhino.Display;
using Rhino.Geometry;
using THERB_UI.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace THERB_UI.Room
{
    /// <summary>
    /// Implements IGH_VariableParameterComponent, but the Can* methods refuse user edits, so inputs
    /// beyond the fixed seven are added and removed only by VariableParameterMaintenance.
    /// </summary>
    public class RoomComponent_v2 : GH_Component, IGH_VariableParameterComponent
    {
        #region fields
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Number of fixed inputs registered in RegisterInputParams; the first dynamic input sits
        /// at this index. For example, with six walls the wall inputs occupy indices 7 to 12.
        /// </summary>
        int nBaseInputs = 7;
        /// <summary>
        /// Set on every valid solve and read later by VariableParameterMaintenance, which renames
        /// the existing inputs when a flag is false and rebuilds that group when it is true.
        /// </summary>
        private bool isRoomUpdateRequired = false;
        private bool isWindowUpdateRequired = false;
        private bool isInDoorUpdateRequired = false;
        Guid roomGeoGuid = Guid.Empty;
        Guid winGeoGuid = Guid.Empty;
        Guid inDoorGeoGuid = Guid.Empty;
        /// <summary>
        /// Fingerprints from GetGeometryHash kept from the previous solve, compared with the
        /// current ones to set the update flags.
        /// </summary>
        string previousRoomHash = string.Empty;
        string previousWindowHash = string.Empty;
        string previousInDoorHash = string.Empty;
        /// <summary>
        /// Sizes of the three dynamic input groups. They are used to compute group offsets and are
        /// reset to zero by the matching remove method.
        /// </summary>
        int nBuildingSurfaceInputs = 0;
        int nWindowInputs = 0;
        int nInDoorInputs = 0;
        /// <summary>
        /// The room built by the last valid solve. It is kept between solves so CallBack can name
        /// the inputs after its surfaces, and it is set to null on invalid room geometry, which
        /// makes the next maintenance pass remove all dynamic inputs.
        /// </summary>
        THERB.Room.Room? Room;
        #endregion

        #region Constructor and Override Methods
        public RoomComponent_v2()
          : base("Room", "R", "Room properties", "THERB", "Building")
        {
        }
        /// <summary>
        /// Registers the fixed inputs at indices 0 to 6, matching nBaseInputs. SolveInstance reads
        /// them by these indices.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Room name", GH_ParamAccess.item);
            pManager.AddBrepParameter("Room Geo", "R", "Room geometry", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Window Geos", "W", "Window Geometries", GH_ParamAccess.list);
            pManager.AddGeometryParameter("In-door Geos", "D", "Interior Door Geometries", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thermal Capacity", "T", "Thermal Capacity [kg/m3K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Humidity Capacity", "H", "Humidity Capacity [kg/m3(kg/kg')]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("HAM Calculation", "M", "Toggles the calculation process for the HAM, enabling or disabling its computation.", GH_ParamAccess.item);

            // Index 1 (Room Geo) is the only required input; without it SolveInstance returns
            // before doing anything.
            pManager[0].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }
        /// <summary>
        /// Output 0 carries the room object and output 1 the summary text. Neither is set on a
        /// solve that stops early or reschedules.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Room", "R", "Room object", GH_ParamAccess.item);
            pManager.AddTextParameter("Info", "I", "Information", GH_ParamAccess.item);
        }
        /// <summary>
        /// Reads and validates the inputs, rebuilds the room, then either schedules an input
        /// rebuild or assigns constructions from the dynamic inputs and sets the outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Name
            var roomName = "";
            // A missing name becomes null, which is what CreateRoom then receives.
            if (!DA.GetData(0, ref roomName))
            {
                roomName = null;
            }
            // Room Geo
            List<Rhino.Geometry.Brep>? roomBreps = new List<Rhino.Geometry.Brep>();
            Rhino.Geometry.Brep? roomBrep = null;
            // When no room geometry is read, the solve stops with no message and Room keeps its
            // previous value.
            if (!DA.GetDataList(1, roomBreps) || roomBreps == null)
            {
                return;
            }

            // The input uses list access, so several Breps can arrive, but only a single room Brep
            // is accepted.
            if (roomBreps.Count > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be a single Brep, not a list.");
                return;
            }
            roomBrep = roomBreps[0];

            // Clearing Room here makes a later VariableParameterMaintenance take its remove
            // branches for all three groups.
            if (roomBrep is null)
            {
                Room = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room geometry is null.");
                return;
            }

            if (!roomBrep.IsSolid)
            {
                Room = null;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room geometry must be a solid Brep.");
                return;
            }

            // Window Geos
            List<Rhino.Geometry.Brep>? windowBreps = new List<Rhino.Geometry.Brep>();
            // With nothing connected the list becomes null. Null skips window installation and
            // gives an empty fingerprint.
            if (!DA.GetDataList(2, windowBreps))
            {
                windowBreps = null;
            }

            // InDoor Geo
            List<Rhino.Geometry.Brep> inDoorBreps = new List<Rhino.Geometry.Brep>();
            // Doors arrive as generic geometry; only Breps that have at least one face are kept.
            List<Rhino.Geometry.GeometryBase> doorBrepInput = new List<Rhino.Geometry.GeometryBase>();
            if (!DA.GetDataList(3, doorBrepInput))
            {
                doorBrepInput = null;
            }
            else
            {
                //convert doorBrepInput to Rhino.Geometry.Brep
                inDoorBreps = doorBrepInput.OfType<Rhino.Geometry.Brep>().Where(brep => brep.Faces.Count > 0).ToList();
                // If none survive, the solve stops; if only some survive, it warns and carries on
                // with the rest. For example, three inputs of which two are Breps give a warning
                // and two doors.
                if (inDoorBreps.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"All interior door geometry must be Surface.");
                    return;
                }
                else if (inDoorBreps.Count != doorBrepInput.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"All interior door geometry must be Surface.");
                }

                //solid Brep check
                if (inDoorBreps.Any(indoor => GeometryCheckerFactory.IsSolid(indoor)))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"A solid Brep is specified. All interior door geometry must be surface Brep.");
                    return;
                }

                //surface check
                if (!inDoorBreps.Any(indoor => GeometryCheckerFactory.IsSurface(indoor)))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Interior Door geometry must be a surface.");
                    return;
                }

                //single face check
                if (inDoorBreps.Any(brep => brep.Faces.Count != 1))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Interior Door geometry must be a single face.");
                    return;
                }
            }

            // Thermal Capacity
            double? thermalCapacity = null;
            if (!DA.GetData(4, ref thermalCapacity))
            {
                thermalCapacity = null;
            }
            else
            {
                // Zero and negative values are rejected; an unconnected input stays null and is
                // passed to the room as null.
                if (thermalCapacity <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Thermal capacity must be greater than zero.");
                    return;
                }
            }

            // Humidity Capacity
            double? humidityCapacity = null;
            if (!DA.GetData(5, ref humidityCapacity))
            {
                humidityCapacity = null;
            }
            else
            {
                if (humidityCapacity <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Humidity capacity must be greater than zero.");
                    return;
                }
            }

            // HAM Calc
            bool? hamCalc = null;
            // A null flag leaves per-surface HAMCalc values untouched in the fill step near the
            // end.
            if (!DA.GetData(6, ref hamCalc))
            {
                hamCalc = null;
            }

            
            // Check if Update is required
            isRoomUpdateRequired = previousRoomHash == GetGeometryHash(roomBreps) ? false : true;
            previousRoomHash = GetGeometryHash(roomBreps);
            if ( previousWindowHash == GetGeometryHash(windowBreps))
            {
                isWindowUpdateRequired = isRoomUpdateRequired ? true : false;
            }
            else
            {
                isWindowUpdateRequired = true;
                previousWindowHash = GetGeometryHash(windowBreps);
            }
            if ( previousInDoorHash == GetGeometryHash(inDoorBreps))
            {
                isInDoorUpdateRequired = isRoomUpdateRequired ? true : false;
            }
            else
            {
                isInDoorUpdateRequired = true;
                previousInDoorHash = GetGeometryHash(inDoorBreps);
            }

            // The room is rebuilt from scratch on every solve, so constructions from earlier
            // solves do not carry over and are reapplied below.
            RoomFactory roomFactory = new RoomFactory();

            // Create Room Object
            Room = roomFactory.CreateRoom(roomBrep,roomName);
            //assign ThermalCapacity/HumidityCapacity
            Room.ThermalCapacity = thermalCapacity;
            Room.HumidityCapacity = humidityCapacity;
            Room.HAMCalculation = hamCalc;


            var surfaceCount= Room.WallDictionary.Values.SelectMany(surfaces => surfaces).Count();

            // The factory install methods take a list of rooms, so the single room is wrapped in
            // one.
            List<THERB.Room.Room> rooms = new List<THERB.Room.Room>();
            rooms.Add(Room);
            // Installation failures become warnings so that the room without windows or doors is
            // still produced.
            try
            {
                //Install Windows
                if (windowBreps != null)
                {
                    new RoomFactory().InstallWindowsToBuildingSurfaces(rooms, windowBreps, false);
                }
            }
            catch(Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,$"Window could not be generated from the geometries.\n{e.Message}");
            }

            try
            {
                //Install InteriorDoors
                if (doorBrepInput != null)
                {
                    new RoomFactory().InstallInteriorDoorsToBuildingSurfaces(rooms, inDoorBreps, false);
                }
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Interior door could not be generated from the geometries.\n{e.Message}");
            }

            // Local names are set before the possible reschedule so that
            // VariableParameterMaintenance can name the new inputs after them.
            Room.SetLocalNames();

            // When anything changed, the inputs are rebuilt after this solution and the outputs
            // stay unset. The re-solve triggered by CallBack then sees matching fingerprints and
            // reaches the assignment code below.
            if (isRoomUpdateRequired || isWindowUpdateRequired || isInDoorUpdateRequired)
            {
                // Schedules on the document shown in the active canvas, with a zero delay.
                GH_Document doc = Instances.ActiveCanvas.Document;
                doc.ScheduleSolution(0, new GH_Document.GH_ScheduleDelegate(CallBack));
                return;
            }

            // Set Construction type for building surfaces
            if (nBuildingSurfaceInputs > 0)
            {
                // Input i + nBaseInputs is paired with the i-th entry of GetAllWallsAsList, the
                // same list order that VariableParameterMaintenance used to create and name the
                // inputs.
                for (int i = 0; i < nBuildingSurfaceInputs; i++)
                {
                    ConstructionBase construction = null;
                    if (!DA.GetData(i + nBaseInputs, ref construction))
                    {
                        construction = null;
                    }

                    if (construction != null)
                    {
                        // A window type on a wall input stops the whole solve.
                        if (construction is WindowType)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input is Window type; only ConstructionType can be specified for BuildingSurface.");
                            return;
                        }
                        else if (construction is ConstructionType constructionType)
                        {
                            BuildingSurface surface = Room.GetAllWallsAsList()[i];
                            // A plain ConstructionType is always applied, while a
                            // ConstructionTypeEx is applied only when IsValid. The surface type
                            // comes from casting ElementNumber to SurfaceType, which carries the
                            // enum's numeric value across.
                            if (!(construction is ConstructionTypeEx constructionTypeEx) || constructionTypeEx.IsValid)
                            {
                                surface.ConstructionType = constructionType;
                                if (constructionType.ElementNumber  != ElementNumber.InteriorDoor 
                                    && constructionType.ElementNumber != ElementNumber.Glazing)
                                {
                                    surface.SurfaceType = (SurfaceType)constructionType.ElementNumber;
                                }
                                else
                                {
                                    string strError = $"A Construction type of Interior Door or Glazing is specified for Building surface.\n";
                                           strError += $"Exterior wall, Interior wall, Floor & Ceiling, Roof, or Ground Construction type must be specified.";
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, strError);
                                    return;
                                }
                            }

                            // Adjacency and HAMCalc from an extended type are copied even when the
                            // type was not applied above. Adjacency is checked against the surface
                            // type that may have just been set.
                            if (construction is ConstructionTypeEx constructionTypeEx2)
                            {
                                if (surface.SurfaceType != SurfaceType.InteriorWall)
                                {
                                    if (constructionTypeEx2.AdjacentRoomNo != null) 
                                    {
                                        var strError = "Adjacent Room No. can be specified ONLY for Interior Wall.";
                                        strError += "\nPlease specify it with an interior wall.";
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, strError);
                                        return;
                                    }
                                }
                                surface.AdjacentRoomNo = constructionTypeEx2.AdjacentRoomNo;
                                surface.HAMCalc = constructionTypeEx2.HAMCalc;
                            }
                        }
                        else
                        {
                            // An unrecognised input type is reported, but the loop continues with
                            // the next wall.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid input type");
                        }
                    }
                }
            }

            // Set Construction type for Window surfaces
            if (nWindowInputs > 0)
            {
                // Window input i maps to winSurfaces[i], and the group offset is nBaseInputs +
                // nBuildingSurfaceInputs.
                var winSurfaces = Room.GetWindowSurfaces();
                for (int i = 0; i < nWindowInputs; i++)
                {
                    ConstructionBase construction = null;
                    if (!DA.GetData(i + nBaseInputs + nBuildingSurfaceInputs, ref construction))
                    {
                        construction = null;
                    }
                    // A construction type on a window input stops the solve; unconnected inputs
                    // leave the window unchanged.
                    if (construction is ConstructionType)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input is Construction type; only WindowType can be specified for WindowSurface.");
                        return;
                    }

                    if (construction is WindowType winType)
                    {
                        winSurfaces[i].WindowType = winType;
                    }
                }
            }

            // Set Construction type for InteriorDoor surfaces
            if (nInDoorInputs != 0)
            {
                var inDoorSurfaces = Room.GetInteriorDoorSurfaces();
                for (int i = 0; i < nInDoorInputs; i++)
                {
                    ConstructionBase construction = null;
                    if (!DA.GetData(i + nBaseInputs + nBuildingSurfaceInputs + nWindowInputs, ref construction))
                    {
                        construction = null;
                    }
                    if (construction is WindowType)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input is Window type; Construction type must be specified for InteriorDoorSurface.");
                        return;
                    }

                    if (construction is ConstructionType conType)
                    {
                        // Only an InteriorDoor element number is accepted; any other construction
                        // type stops the solve.
                        if (conType.ElementNumber == ElementNumber.InteriorDoor)
                        {
                            inDoorSurfaces[i].ConstructionType = conType;
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The input is not Interior Door type; Interior Door type must be specified for InteriorDoorSurface.");
                            return;
                        }

                        if (construction is ConstructionTypeEx conTypeEx)
                        {
                            inDoorSurfaces[i].HAMCalc = conTypeEx.HAMCalc;
                        }
                    }
                }
            }

            // Reassign HAMCalc to surfaces if it is not assigned
            if (Room.HAMCalculation != null)
            {
                foreach (var wall in Room.GetAllWallsAsList())
                {
                    if (wall.HAMCalc == null)
                        wall.HAMCalc = Room.HAMCalculation;


                    if (wall.HasInteriorDoor)
                    {
                        foreach (var interiorDoor in wall.InteriorDoors)
                        {
                            if (interiorDoor.HAMCalc == null)
                                interiorDoor.HAMCalc = Room.HAMCalculation;
                        }
                    }
                }
            }

            // Called again after surface types and constructions have been assigned.
            Room.SetLocalNames();
            // Build and set Info
            string strInfo = "Name : " + Room.Name + "\n";
            strInfo += $"Room has {Room.GetAllWallsAsList().Count} surfaces.\n";
            foreach (var surface in Room.GetAllWallsAsList())
            {
                strInfo += (surface.SurfaceType.ToString() + " (" + surface.Name + ")  : " + surface.Area.ToString("F2") + " m2\n");
            }



            // The output is a clone rather than the stored Room, which later solves and CallBack
            // keep using.
            THERB.Room.Room outRoom = Room.Clone();

            DA.SetData(0, outRoom);
            DA.SetData(1, strInfo);
        }

        /// <summary>
        /// Runs after the current solution: it rebuilds the dynamic inputs, reports the parameter
        /// change and expires the component so that it solves again.
        /// </summary>
        public void CallBack(GH_Document gH_Document)
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
            ExpireSolution(true);
        }
        #endregion

        #region Variable Parameter Methods
        /// <summary>
        /// Returning false on both sides blocks users from adding inputs or outputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        /// <summary>
        /// Likewise blocks users from removing any input or output.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        /// <summary>
        /// Not reachable through the UI since insertion is refused; it would supply a generic
        /// object parameter.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Param_GenericObject();
        }

        /// <summary>
        /// Always allows destruction, which lets UnregisterInputParameter proceed from the remove
        /// methods.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }
        /// <summary>
        /// Handles walls, then windows, then doors. For each group whose fixed geometry input has a
        /// source, while Room is set, it either renames the existing inputs in place (flag false)
        /// or removes the group and registers one optional generic input per surface at the group's
        /// offset. Otherwise it removes the group.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            // Window and indoor gemetries need Room's input gemetry to retrieve all the constructions/modifiers
            bool surfaceInputAvailable = Params.Input[1].Sources.Count > 0;
            bool windowInputAvailable = Params.Input[2].Sources.Count > 0;
            bool inDoorInputAvailable = Params.Input[3].Sources.Count > 0;

            // RegisterInputParams for BuildingSurfaces
            if (surfaceInputAvailable && this.Room != null)
            {
                if (!isRoomUpdateRequired)
                {
                    // Renaming assumes the group already holds one input per surface, in the same
                    // order as the surfaces.
                    var index = nBaseInputs;
                    foreach (BuildingSurface surface in this.Room.GetAllWallsAsList())
                    {
                        Params.Input[index].Name = surface.LocalName;
                        Params.Input[index].NickName = surface.LocalName;
                        index += 1;
                    }
                }
                else
                {
                    // The wall group is removed first, which shifts any window and door inputs
                    // left; the new wall inputs are then inserted before them.
                    RemoveBuildingSurfaceInputs();
                    var index = nBaseInputs;
                    foreach (BuildingSurface surface in this.Room.GetAllWallsAsList())
                    {
                        Param_GenericObject? genericObject = new Param_GenericObject()
                        {
                            Name = surface.LocalName,
                            NickName = surface.LocalName,
                            Description = surface.LocalName,
                            Access = GH_ParamAccess.item,
                            Optional = true
                        };
                        // Appends when the index is at the end; otherwise inserts, which pushes
                        // the later groups to the right.
                        if (Params.Input.Count == index)
                        {
                            Params.RegisterInputParam(genericObject);
                        }
                        else
                        {
                            Params.RegisterInputParam(genericObject, index);
                        }
                        index += 1;
                    }
                    // The count is updated only after registering, so the window offset below uses
                    // the new wall count.
                    nBuildingSurfaceInputs = this.Room.GetAllWallsAsList().Count;
                }
            }
            else
            {
                RemoveBuildingSurfaceInputs();
            }

            // RegisterInputParams for WindowSurfaces
            if (windowInputAvailable && this.Room != null)
            {
                // The window list is read before the branch and drives both renaming and
                // rebuilding.
                var windows = this.Room.GetWindowSurfaces();
                if (!isWindowUpdateRequired)
                {
                    var index = nBaseInputs + nBuildingSurfaceInputs;
                    foreach (var window in windows)
                    {
                        Params.Input[index].Name = window.LocalName;
                        Params.Input[index].NickName = window.LocalName;
                        index += 1;
                    }
                }
                else
                {
                    // Removal uses the current nInDoorInputs to leave the door group in place.
                    RemoveWindowInputs();
                    var index = nBaseInputs + nBuildingSurfaceInputs;
                    foreach (var win in windows)
                    {
                        if (win != null)
                        {
                            Param_GenericObject? genericObject = new Param_GenericObject()
                            {
                                Name = win.LocalName,
                                NickName = win.LocalName,
                                Description = win.LocalName,
                                Access = GH_ParamAccess.item,
                                Optional = true
                            };

                            if (Params.Input.Count == index)
                            {
                                Params.RegisterInputParam(genericObject);
                            }
                            else
                            {
                                Params.RegisterInputParam(genericObject, index);
                            }
                            index += 1;
                        }
                    }
                    nWindowInputs = windows.Count;
                }
            }
            else
            {
                RemoveWindowInputs();
            }

            // RegisterInputParams for InteriorDoorSurfaces
            if (inDoorInputAvailable && this.Room != null)
            {
                // The door group is always last, so rebuilding it appends or inserts at the end of
                // the input list.
                var interiorDoors = this.Room.GetInteriorDoorSurfaces();
                if (!isInDoorUpdateRequired)
                {
                    var index = nBaseInputs + nBuildingSurfaceInputs + nWindowInputs;
                    foreach (var interiorDoor in interiorDoors)
                    {
                        Params.Input[index].Name = interiorDoor.LocalName;
                        Params.Input[index].NickName = interiorDoor.LocalName;
                        index += 1;
                    }
                }
                else
                {
                    // Clears every input after the window group before the doors are registered
                    // again.
                    RemoveInDoorInputs();
                    var index = nBaseInputs + nBuildingSurfaceInputs + nWindowInputs;
                    foreach (var indoor in interiorDoors)
                    {
                        if (indoor != null)
                        {
                            Param_GenericObject? genericObject = new Param_GenericObject()
                            {
                                Name = indoor.LocalName,
                                NickName = indoor.LocalName,
                                Description = indoor.LocalName,
                                Access = GH_ParamAccess.item,
                                Optional = true
                            };

                            if (Params.Input.Count == index)
                            {
                                Params.RegisterInputParam(genericObject);
                            }
                            else
                            {
                                Params.RegisterInputParam(genericObject, index);
                            }
                            index += 1;
                        }
                    }
                    nInDoorInputs = interiorDoors.Count;
                }
            }
            else
            {
                RemoveInDoorInputs();
            }
        }



        #endregion

        #region Remove Methods
        /// <summary>
        /// Collects the group first and unregisters afterwards so that removals do not shift
        /// indices still to be visited. Sources are cleared so that the attached wires are dropped.
        /// </summary>
        private void RemoveBuildingSurfaceInputs()
        {
            List<IGH_Param> paramsToRemove = new List<IGH_Param>();

            // Identify the parameters to be removed
            for (int i = nBaseInputs; i < nBaseInputs + nBuildingSurfaceInputs; i++)
            {
                paramsToRemove.Add(Params.Input[i]);
            }

            // Remove the identified parameters
            foreach (var param in paramsToRemove)
            {
                param.Sources.Clear();
                Params.UnregisterInputParameter(param);
            }
            nBuildingSurfaceInputs = 0;
        }
        /// <summary>
        /// Walks backward from the input just before the door group down to the first window input.
        /// For example, with 16 inputs (7 base, 6 walls, 2 windows, 1 door), it removes indices 14
        /// and 13.
        /// </summary>
        private void RemoveWindowInputs()
        {
            for (int i = Params.Input.Count - nInDoorInputs - 1; i >= nBaseInputs + nBuildingSurfaceInputs; i--)
            {
                Params.Input[i].Sources.Clear();
                Params.UnregisterInputParameter(Params.Input[i]);
            }

            nWindowInputs = 0;
        }
        /// <summary>
        /// Removes every input from the end down to the first door position, which is the whole
        /// tail after the window group.
        /// </summary>
        private void RemoveInDoorInputs()
        {
            for (int i = Params.Input.Count - 1; i >= nBaseInputs + nBuildingSurfaceInputs + nWindowInputs; i--)
            {
                Params.Input[i].Sources.Clear();
                Params.UnregisterInputParameter(Params.Input[i]);
            }

            nInDoorInputs = 0;
        }
        #endregion

        /// <summary>
        /// Fingerprints each Brep as its bounding-box corners followed by its face count, and joins
        /// the Breps with "-". Only changes that move the box or change the face count are
        /// detected, and a null list gives an empty string.
        /// </summary>
        private string GetGeometryHash(List<Rhino.Geometry.Brep> breps)
        {
            if (breps == null) return string.Empty;

            var geometryStrings = breps.Select(brep =>
            {
                // Passing true requests an accurate rather than an estimated bounding box.
                var box = brep.GetBoundingBox(true);
                return box.Min.X.ToString() + box.Min.Y.ToString() + box.Min.Z.ToString() +
                       box.Max.X.ToString() + box.Max.Y.ToString() + box.Max.Z.ToString() +
                       brep.Faces.Count.ToString();
            });

            return string.Join("-", geometryStrings);
        }
        protected override Bitmap Icon => Resources.Room_24x24;
        /// <summary>
        /// Grasshopper identifies the component type by this fixed id, so it must not change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("0C4973C0-8A31-48F9-AAD5-49F1C0FEEE1D");
            }
        }


        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
        }
    }
}
