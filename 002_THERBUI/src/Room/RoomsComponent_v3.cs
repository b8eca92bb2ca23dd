/*
 * Collects room geometries, room objects, window and interior-door surfaces, a required
 * construction set, optional thermal and humidity capacities and a HAM flag, and assembles them
 * into a Building. Each list input is rejected if any entry is null, and each capacity is rejected
 * if supplied as zero or negative. Creation and condition-setting run through BuildingFactory_v2
 * inside a try block, so a failure becomes an error message and no output. After that, rooms are
 * numbered, doors on floors, roofs and ground surfaces are dropped with a warning, and every room
 * is checked for convexity before the building is output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using THERB.Room;
using THERB.Utils;
using THERB.Construction;
using System.ComponentModel;
using System.Linq;

namespace THERB_UI.Room
{
    /// <summary>
    /// This class represents the component to define room.
    /// </summary>
    public class RoomsComponent_v3 : GH_Component
    {
        /// <summary>
        /// Initialize a new instance of RoomsComponent_v3 class.
        /// </summary>
        public RoomsComponent_v3()
          : base("Building", "B",
              "Building properties",
              "THERB", "Building")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Room geos", "Geo", "Building geometies", GH_ParamAccess.list);
            pManager.AddGenericParameter("Room objs", "R", "Room objects", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Window geos", "W", "Window Surface geometries", GH_ParamAccess.list);
            pManager.AddGeometryParameter("In-door geos", "D", "Window Surface geometries", GH_ParamAccess.list);
            pManager.AddGenericParameter("Construction Set", "C", "Default construction type and window type set", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thermal Capacity", "T", "Thermal Capacity [kg/m3K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Humidity Capacity", "H", "Humidity Capacity [kg/m3(kg/kg')]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("HAM Calculation", "M", "Toggles the calculation process for the HAM, enabling or disabling its computation.", GH_ParamAccess.item);

            // The four geometry and room lists may be left empty; only the construction set at
            // index 4 stays required.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;

            // THERB API to THERB v3.0
            pManager[5].Optional = true;
            // Humidity capacity and the HAM flag are optional, and a missing value reaches the
            // building as null.
            pManager[6].Optional = true;
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // You can register parameters as an optional array.
            // You can learn more about managing component parameters
            // from the SDK Help file.
            pManager.AddGenericParameter("Building", "B", "Rooms object", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object is used to retrieve from inputs and store in outputs.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare variables
            List<GeometryBase> ros_geoBase = new List<GeometryBase>();
            List<THERB.Room.Room> ros_Room = new List<THERB.Room.Room>();
            List<Brep> wnd_Brep = new List<Brep>();
            List<Brep> dor_Brep = new List<Brep>();
            ConstructionSet ros_conSet = null;
            // Nullable types let an unsupplied optional input stay null rather than become zero or
            // false.
            bool? humCap_mode = null;
            double? the_dens = null;
            double? humCap_dens = null;

            // Room geometry input
            DA.GetDataList(0, ros_geoBase);
            // An empty list passes this check; only a list containing a null entry stops the
            // solve.
            if (ros_geoBase.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The contents of Room geos are empty.");
                return;
            }

            // Room input
            DA.GetDataList(1, ros_Room);
            Rooms ros = new Rooms();
            foreach (var ro in ros_Room)
            {
                if (ro == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room object is null.");
                    return;
                }
                // The Rooms collection receives the result of Clone, not the incoming Room object.
                ros.Add(ro.Clone());
            }

            // Window input
            DA.GetDataList(2, wnd_Brep);
            if (wnd_Brep.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The contents of Window geos are empty.");
                return;
            }

            // Door input
            DA.GetDataList(3, dor_Brep);
            if (dor_Brep.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The contents of In-door geos are empty.");
                return;
            }

            // Construction set input
            if (!DA.GetData(4, ref ros_conSet))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"ConstructionSet is null. ConstructionSet must be specified.");
                return;
            }

            // Thermal and humidity capacity
            if (DA.GetData(5, ref the_dens))
            {
                // GetData succeeded, so the value is not null here; for example, 0 and -1.5 are
                // rejected and 0.01 is accepted.
                if (the_dens <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thermal capacity must be greater than zero.");
                    return;
                }
            }
            if (DA.GetData(6, ref humCap_dens))
            {
                if (humCap_dens <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Humidity capacity must be greater than zero.");
                    return;
                }
            }

            // If the flag is not supplied, HAMCalculation is set to null rather than false.
            if (!DA.GetData(7, ref humCap_mode))
            {
                humCap_mode = null;
            }

            // Create building instance and configure
            Building building = null;
            try
            {
                // The order matters: capacities are set on the newly created building before
                // SetBuildingCondition applies the construction set. Any exception from either
                // factory call ends the solve with its message as an error.
                building = BuildingFactory_v2.CreateBuildingFromGeometries(ros_geoBase, ros, wnd_Brep, dor_Brep);
                building.ThermalCapacity = the_dens;
                building.HumidityCapacity = humCap_dens;
                building.HAMCalculation = humCap_mode;
                building = BuildingFactory_v2.SetBuildingCondition(building, ros_conSet, this);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                return;
            }
            // Rooms are numbered before validation, so the room numbers in the warnings and errors
            // below refer to this numbering.
            building.NumberingRooms();

            // Validate door placement
            ValidateDoorPlacement(building);

            // Check that each room has a convex shape
            foreach (var ro in building.Rooms)
            {
                // A non-convex room adds an error with tolerance 1e-5, but the loop goes on and
                // the building is still output.
                if (!RhinoUtils.IsConvexBrep(ro.Brep, 1e-5))
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room {ro.No} is not convex in shape. Please check the geometry.");
            }

            // Return the constructed building
            DA.SetData(0, building);
        }

        /// <summary>
        /// Validate door placement based on surface types.
        /// </summary>
        /// <param name="building"></param>
        private void ValidateDoorPlacement(Building building)
        {
            foreach (var room in building.Rooms)
            {
                foreach (var surface in room.GetAllWallsAsList())
                {
                    // Only BuildingSurface walls that report an interior door are examined; other
                    // surfaces are skipped.
                    if (surface is BuildingSurface wall && wall.HasInteriorDoor)
                    {
                        switch (wall.SurfaceType)
                        {
                            // Doors on exterior and interior walls are kept as they are.
                            case SurfaceType.ExteriorWall:
                            case SurfaceType.InteriorWall:
                                break;
                            case SurfaceType.FloorAndCeiling:
                            case SurfaceType.Roof:
                            case SurfaceType.Ground:
                                // v0.3.0 caution用メッセージに変更
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"There is a door on {wall.Name}{wall.LocalName} in Room {room.No}. This door is ignored as data.");
                                // Clearing the list changes the building that is output, so
                                // downstream consumers see no door on this surface.
                                wall.InteriorDoors.Clear();
                                break;
                            default:
                                // This throw sits outside SolveInstance's try block, so an
                                // unlisted surface type ends the solve with an exception rather
                                // than a runtime message.
                                throw new InvalidEnumArgumentException("The SurfaceType does not correspond to the door configuration.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Buildingx24;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A69264A3-B481-4813-9EA3-1E8DA8C08077");   // (改善) デフォルト（Building）の方のコンポーネントをこちらに採用

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, though existing instances still
        /// load by their Guid.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
