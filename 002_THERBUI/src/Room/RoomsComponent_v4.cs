/*
 * Gathers room, window, in-door and shading geometry, room objects, a construction set, optional
 * thermal and humidity capacities and a HAM toggle, and turns them into one Building output. Each
 * list input is rejected if any item is null, and the room objects are cloned into a Rooms
 * collection before use. BuildingFactory_v2.CreateBuilding builds the Building from the geometry
 * lists and rooms. The capacities and HAM flag are then set, and SetBuildingCondition applies the
 * construction set. After that, rooms and shadings are numbered, misplaced doors are cleared with
 * a warning, and non-convex rooms are reported before the Building is output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using THERB.Construction;
using THERB.Room;
using THERB.Utils;

namespace THERB_UI.Room
{
    /// <summary>
    /// Shows up as "Building" in the THERB tab, Building subcategory, and has exactly one output.
    /// </summary>
    public class RoomsComponent_v4 : GH_Component
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the RoomsComponent_v4 class.
        /// </summary>
        public RoomsComponent_v4()
          : base("Building", "B",
              "Building properties",
              "THERB", "Building")
        {
        }

        #endregion Constructor

        #region Revit: Methods

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by index 0 to 8, so reordering or inserting a
            // parameter here means updating every DA.GetData/GetDataList index there.
            pManager.AddGeometryParameter("Room geos", "Geo", "Building geometies", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Room objs", "R", "Room objects", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGeometryParameter("Window geos", "W", "Window Surface geometries", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGeometryParameter("In-door geos", "D", "In-door Surface geometries", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGeometryParameter("Shading geos", "S", "Shading geometries", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Construction Set", "C", "Default construction type and window type set", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thermal Capacity", "T", "Thermal Capacity [kg/m3K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Humidity Capacity", "H", "Humidity Capacity [kg/m3(kg/kg')]", GH_ParamAccess.item);
            pManager.AddBooleanParameter("HAM Calculation", "M", "Toggles the calculation process for the HAM, enabling or disabling its computation.", GH_ParamAccess.item);

            // WindowSに関する部分をOptionalにする
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            // Index 5 is deliberately not marked optional, so the construction set is the only
            // required input; SolveInstance also errors out when it is missing.
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Set once per solve and only when every check above the final DA.SetData has passed.
            pManager.AddGenericParameter("Building", "B", "Rooms object", GH_ParamAccess.item);
        }

        /// <summary>
        /// update
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GeometryBase> geos = new List<GeometryBase>();    // brep
            DA.GetDataList(0, geos);

            // An unconnected optional list arrives empty, and Any on an empty list is false, so
            // only items that failed to convert to GeometryBase trigger this error.
            if (geos.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The contents of Room geos are empty.");
                return;
            }

            List<THERB.Room.Room> roomObjs = new List<THERB.Room.Room>();
            DA.GetDataList(1, roomObjs);
            Rooms rooms = new Rooms();
            // A single null entry aborts the whole solve, so no Building is output even if the
            // other rooms are valid.
            foreach (THERB.Room.Room r in roomObjs)
            {
                if (r == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room object is null.");
                    return;
                }
                // The Building is built from clones rather than the instances passed in from
                // upstream components.
                rooms.Add(r.Clone());
            }



            // Window and in-door surfaces are read as Brep, unlike room and shading geometry,
            // which accept any GeometryBase.
            List<Brep> windowSurfaceGeos = new List<Brep>();
            DA.GetDataList(2, windowSurfaceGeos);

            if (windowSurfaceGeos.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The contents of Window geos are empty.");
                return;
            }

            List<Brep> indoorSurfaceGeos = new List<Brep>();
            DA.GetDataList(3, indoorSurfaceGeos);

            if (indoorSurfaceGeos.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The contents of In-door geos are empty.");
                return;
            }

            List<GeometryBase> shadingSurfaceGeos = new List<GeometryBase>();
            DA.GetDataList(4, shadingSurfaceGeos);

            if (shadingSurfaceGeos.Any(geo => geo == null))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The contents of Shading geos are empty.");
                return;
            }

            ConstructionSet constructionSet = null;
            // GetData returns false when nothing is connected, which is the case that produces
            // this error.
            if (!DA.GetData(5, ref constructionSet))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ConstructionSet is null. ConstructionSet must be specified.");
                return;
            }

            double? thermalCapacity = null;
            // Left null when unconnected, and the null is handed to the Building unchanged; when
            // supplied, 0 or -2.5 stop the solve, while 0.01 passes.
            if (DA.GetData(6, ref thermalCapacity))
            {
                if (thermalCapacity <= 0) //When zero or negative
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thermal capacity must be greater than zero.");
                    return;
                }
            }

            double? humidityCapacity = null;
            // Same rule as thermal capacity: unconnected stays null, and any supplied value must
            // be strictly positive.
            if (DA.GetData(7, ref humidityCapacity))
            {
                if (humidityCapacity <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Humidity capacity must be greater than zero.");
                    return;

                }
            }

            bool? hamCalculation = null;
            // An unconnected toggle leaves the flag null, not false, so the Building can tell "not
            // set" apart from "off".
            if (!DA.GetData(8, ref hamCalculation))
            {
                hamCalculation = null;
            }

            //  BuildingFactory_v2を使用してBuilding生成
            Building building = null;
            try
            {
                // Capacities and the HAM flag are set before SetBuildingCondition runs, so that
                // call already sees them; an exception from either factory call becomes an error
                // message and leaves the output unset.
                building = BuildingFactory_v2.CreateBuilding(geos, rooms, windowSurfaceGeos, indoorSurfaceGeos, shadingSurfaceGeos);
                building.ThermalCapacity = thermalCapacity;
                building.HumidityCapacity = humidityCapacity;
                building.HAMCalculation = hamCalculation;

                // The returned Building replaces the local reference, so the numbering and checks
                // below act on whatever SetBuildingCondition returns.
                building = BuildingFactory_v2.SetBuildingCondition(building, constructionSet, this);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                return;
            }


            // No
            building.NumberingRooms();
            building.NumberingShadings();

            // check door
            ValidateDoorPlacement(building);

            // 凸室形状のチェック
            foreach (THERB.Room.Room room in building.Rooms)
            {
                // A non-convex room only adds an error message; the loop does not return, so the
                // Building is still output below.
                if (!RhinoUtils.IsConvexBrep(room.Brep))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room {room.No} is not convex in shape. Please check the geometry.");
                }
            }

            //出力設定
            DA.SetData(0, building);
        }

        /// <summary>
        /// 室モデル全体のドア配置バリデーション
        /// </summary>
        private void ValidateDoorPlacement(Building building)
        {
            // This call sits outside the try block in SolveInstance, so the
            // InvalidEnumArgumentException thrown below propagates out of SolveInstance instead of
            // becoming a runtime message.
            foreach (THERB.Room.Room room in building.Rooms)
            {
                foreach (var wall in room.GetAllWallsAsList())
                {
                    // Null walls and walls without an interior door are skipped without any
                    // message.
                    if (wall != null)
                    {
                        if (wall.HasInteriorDoor)
                        {
                            switch (wall.SurfaceType)
                            {
                                case SurfaceType.FloorAndCeiling:
                                case SurfaceType.Roof:
                                case SurfaceType.Ground:
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"There is a door on {wall.Name}{wall.LocalName} in Room {room.No}. This door is ignored as data.");
                                    // Doors are removed from the wall in place, so the Building
                                    // that is output no longer carries them.
                                    wall.InteriorDoors.Clear();
                                    break;

                                // Doors on interior and exterior walls are kept as they are.
                                case SurfaceType.InteriorWall:
                                case SurfaceType.ExteriorWall:
                                    // do nothing
                                    break;

                                case SurfaceType.Window:
                                case SurfaceType.Shading:
                                default:
                                    // Window, Shading and any SurfaceType value not listed above
                                    // all reach this throw.
                                    throw new InvalidEnumArgumentException("The SurfaceType does not correspond to the door configuration.");
                            }
                        }
                    }
                }
            }
        }

        // Exposure
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon
        {
            // The 24-pixel building image is taken from the project resources.
            get { return THERB_UI.Properties.Resources.Buildingx24; }
        }

        // ComponentGuid
        public override Guid ComponentGuid => new Guid("7dae8e5a-0808-43c5-897e-aad20706884e");

        #endregion Revit: Methods
    }
}
