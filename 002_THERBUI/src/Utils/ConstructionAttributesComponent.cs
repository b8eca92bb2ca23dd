/*
 * Takes a Building or a single Room and groups the Brep faces of its walls, windows, interior
 * doors and shadings by SurfaceType. It meshes the faces of the types chosen in the integer input,
 * colors each mesh with one fixed color per type, and collects the open boundary edges of those
 * meshes as curves. SolveInstance fills both outputs, and DrawViewportWires reads output 1 back to
 * draw the edges in black, so the viewport shows the edges from the last solve. When the component
 * is placed, a one-item value list is set up through GHDocHelper. After each solve, a connected
 * value list is switched to check-list mode and loaded with the eight construction choices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using THERB_UI.Utils;
using Grasshopper.Kernel.Parameters;
using THERB.Room;

namespace THERB_UI.Utils
{
    public class ConstructionAttributesComponent : GH_Component
    {
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Room_attrs_24x24;
        public override Guid ComponentGuid => new Guid("497A3A54-B58C-489F-B0A0-ECA0708F4DEE");
        public ConstructionAttributesComponent() : base("Construction Attributes", "CA", "Preview the attributes of each type of building construction.", "THERB", "Utilities")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building or Room object", "B", "Building/Room to Preview", GH_ParamAccess.item);
            // The integers are compared with (int)SurfaceType further down, so each number selects
            // the enum member with that underlying value; numbers matching no member are ignored.
            pManager.AddIntegerParameter("Construction attributes", "S", "Construction types with color-coded display", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh of the surface.", GH_ParamAccess.item);
            pManager.AddCurveParameter("Edges", "E", "The boundary edges of the meshes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper gh_ObjWrapper = null;

            // GetData fails when nothing usable arrives on input 0; the solve stops with an error
            // and sets no outputs.
            if (!DA.GetData(0, ref gh_ObjWrapper))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building or Room object could not be retrieved. Please ensure a valid object is connected to the input.");
                return;
            }

            Building building = null;

            if (gh_ObjWrapper.Value is Building)
            {
                building = (Building)gh_ObjWrapper.Value;
            }
            else if (gh_ObjWrapper.Value is THERB.Room.Room room)
            {
                // A lone Room is wrapped in a one-room Building so the rest of the method handles
                // a single shape.
                building = new Building(new Rooms(room));
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid object.");
                return;
            }

            List<int> selectedSurfaceTypes = new List<int>();
            // If the list cannot be read, the solve stops here with an error and no meshes or
            // edges are produced.
            if (!DA.GetDataList(1, selectedSurfaceTypes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Element numbers are null or invalid.");
                return;
            }

            // Initialize dictionary to hold BrepFaces for each SurfaceType
            var elementDictionary = new Dictionary<SurfaceType, List<BrepFace>>();

            // Initialize the dictionary for all SurfaceType
            foreach (SurfaceType type in Enum.GetValues(typeof(SurfaceType)))
            {
                // Seeding every enum value means the Add calls below can index by any surface's
                // SurfaceType without a missing-key exception.
                elementDictionary[type] = new List<BrepFace>(); // Empty list
            }

            // Define colors for SurfaceType values
            Dictionary<SurfaceType, Color> surfaceColors = new Dictionary<SurfaceType, Color>
            {
                { SurfaceType.ExteriorWall, Color.Goldenrod },
                { SurfaceType.InteriorWall, Color.BurlyWood },
                { SurfaceType.FloorAndCeiling, Color.Beige },
                { SurfaceType.Roof, Color.SaddleBrown },
                { SurfaceType.Ground, Color.Gray },
                { SurfaceType.Window, Color.SkyBlue },
                { SurfaceType.InteriorDoor, Color.Yellow },
                { SurfaceType.Shading, Color.Indigo }
            };

            // Iterate through the room dictionary and classify surfaces
            foreach (var room in building.Rooms)
            {
                // WallDictionary groups a room's surfaces by orientation; every surface in every
                // group is filed under its own SurfaceType.
                foreach (var orientation in room.WallDictionary.Keys)
                {
                    foreach (var surface in room.WallDictionary[orientation])
                    {
                        // Add to the corresponding SurfaceType
                        elementDictionary[surface.SurfaceType].Add(surface.BrepFace);

                        // Windows are collected only from exterior walls, and interior doors only
                        // from interior walls; each is filed under its own SurfaceType rather than
                        // its host's.
                        switch (surface.SurfaceType)
                        {
                            case SurfaceType.ExteriorWall:
                                // Surfaces that are not BuildingSurface carry no windows or doors
                                // here and are skipped.
                                if (surface is BuildingSurface bs)
                                {
                                    if (bs.HasWindow)
                                    {
                                        foreach (var window in bs.Windows)
                                        {
                                            elementDictionary[window.SurfaceType].Add(window.BrepFace);
                                        }
                                    }
                                }
                                break;
                            case SurfaceType.InteriorWall:
                                if (surface is BuildingSurface bs2)
                                {
                                    if (bs2.HasInteriorDoor)
                                    {
                                        foreach (var door in bs2.InteriorDoors)
                                        {
                                            elementDictionary[door.SurfaceType].Add(door.BrepFace);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // Iterate through the shadings and classify surfaces
            foreach (var shading in building.Shadings)
            {
                // Shading surfaces come from the building, not from rooms, so they are gathered in
                // a separate pass.
                foreach (var surface in shading.Surfaces)
                {
                    elementDictionary[surface.SurfaceType].Add(surface.BrepFace);
                }
            }

            List<Mesh> meshOutput = new List<Mesh>();
            List<Curve> boundaryEdgesOutput = new List<Curve>();

            // Create and color meshes for each surface type
            foreach (var kvp in elementDictionary)
            {
                var surfaceType = kvp.Key;
                var faces = kvp.Value;
                // Every SurfaceType key is looked up here, so each enum member needs an entry in
                // surfaceColors or this line throws.
                var color = surfaceColors[surfaceType];

                // For example, a selection of [1, 6] meshes only the types whose values are 1 and
                // 6; a selected type with no faces adds nothing.
                if (selectedSurfaceTypes.Contains((int)surfaceType))
                {
                    var meshes = CreateColoredMeshes(faces, color);
                    meshOutput.AddRange(meshes);
                }
            }

            // Iterate through each mesh to find boundary edges
            foreach (Mesh mesh in meshOutput)
            {
                // Iterate through each edge of the mesh and find the boundary edges
                for (int i = 0; i < mesh.TopologyEdges.Count; i++)
                {
                    // Get the adjacent faces for this edge
                    int[] faceIndices = mesh.TopologyEdges.GetConnectedFaces(i);

                    // Check if this edge is a boundary (edge is adjacent to fewer than 2 faces)
                    if (faceIndices.Length == 1)
                    {
                        // If it's a boundary edge, add it to the list
                        Curve edgeLine = mesh.TopologyEdges.EdgeLine(i).ToNurbsCurve();
                        // The check above keeps only edges that touch exactly one face. For
                        // example, a rectangle meshed as two triangles has five topology edges:
                        // the diagonal touches two faces and is skipped, and the four sides each
                        // touch one and become curves.
                        if (edgeLine != null)
                        {
                            boundaryEdgesOutput.Add(edgeLine);
                        }
                    }
                }
            }

            // Set the output data
            DA.SetDataList(0, meshOutput);  // Set the list of colored meshes
            // DrawViewportWires reads these curves back from output 1, so this index and the one
            // used there must match.
            DA.SetDataList(1, boundaryEdgesOutput);
        }

        /// <summary>
        /// Meshes each face separately and returns one mesh per face that meshes successfully. A
        /// null or empty list gives an empty result. DuplicateFace(false) turns the face into a
        /// one-face Brep for Mesh.CreateFromBrep, and only the first mesh returned is kept. Faces
        /// that fail to mesh are dropped without a message.
        /// </summary>
        private List<Mesh> CreateColoredMeshes(List<BrepFace> BrepFaces, Color color)
        {
            List<Mesh> coloredMeshes = new List<Mesh>();

            if (BrepFaces == null || BrepFaces.Count == 0)
                return coloredMeshes;

            foreach (var brepFace in BrepFaces)
            {
                // Create mesh from BrepFace
                var meshedFaces = Mesh.CreateFromBrep(brepFace.DuplicateFace(false), MeshingParameters.Default);

                if (meshedFaces != null && meshedFaces.Length > 0)
                {
                    Mesh mesh = meshedFaces[0];

                    // Clear existing vertex colors and assign the new color to all vertices
                    mesh.VertexColors.Clear();
                    // One color is added per vertex so that the color count matches the vertex
                    // count, which Rhino needs before it will shade by vertex color.
                    foreach (var vertex in mesh.Vertices)
                    {
                        mesh.VertexColors.Add(color);
                    }

                    coloredMeshes.Add(mesh);
                }
            }

            return coloredMeshes;
        }


        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            // AllData(true) skips null items; the curves read here are the ones stored by the last
            // solve.
            var boundaryEdgesOutput = Params.Output[1].VolatileData.AllData(true);

            // Iterate over the boundary edges and draw them
            foreach (var edgeGoo in boundaryEdgesOutput)
            {
                // Only GH_Curve items are drawn; any other goo in the output is ignored.
                if (edgeGoo is GH_Curve ghCurve)
                {
                    // Extract the Rhino Curve object from the GH_Curve
                    Rhino.Geometry.Curve curve = ghCurve.Value;

                    // Draw the curve in the Rhino preview, using a black color with a thickness of 2
                    args.Display.DrawCurve(curve, Color.Black, 2);
                }
            }
        }

        /// <summary>
        /// Runs when the component is placed on the canvas. A single "One"/"1" item and the two
        /// offsets are handed to GHDocHelper.CreateValueList for the integer input.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            List<GH_ValueListItem> list = new List<GH_ValueListItem>();
            list.Add(new GH_ValueListItem("One", "1"));

            GHDocHelper.CreateValueList(this, document, Params.Input[1] as Param_Integer, list, 300, 50);
        }

        protected override void AfterSolveInstance()
        {
            // Runs after every solve. Only the first source of the integer input is examined.
            var param = Params.Input[1];
            if (param.SourceCount == 0)
            {
                return;
            }
            // The as-cast yields null when the source is not a value list, such as a panel or a
            // slider, and the list is then left alone.
            var source = param.Sources[0] as GH_ValueList;
            if (source != null)
            {
                // Display names map to the strings "1" to "8", the same integers the solve
                // compares with (int)SurfaceType.
                var values = new Dictionary<string, string>
                {
                    { "1: Exterior wall", "1" },
                    { "2: Interior wall", "2" },
                    { "3: Floor and Ceiling", "3" },
                    { "4: Roof", "4" },
                    { "5: Ground", "5" },
                    { "6: Window", "6" },
                    { "7: Interior door", "7" },
                    { "8: Shading", "8" }
                };
                // Check-list mode lets several types be ticked at once, each ticked value feeding
                // into the integer list.
                source.ListMode = GH_ValueListMode.CheckList;
                GHDocHelper.InitializeValueList(param, "Construction", values, 0);
            }
        }
    }
}
