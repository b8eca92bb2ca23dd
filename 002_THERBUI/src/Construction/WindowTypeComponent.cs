/*
 * Grasshopper component that assembles a glazing construction type, a WindowType, from surface
 * coefficients, a list of layers and a cavity height. SolveInstance reads the inputs strictly in
 * index order with a running counter and stops without output at the first missing value. Every
 * input must therefore be supplied except the cavity height, which has a stored default. The
 * result is tagged with ElementNumber.Glazing and this component's instance Guid.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using THERB.Construction;
using static THERB_UI.Utils.GHDocHelper;

namespace THERB_UI.Construction
{
    public class WindowTypeComponent : GH_Component
    {
        public WindowTypeComponent() : base("Window Type", "W.Tyep", "Define construction type", "THERB", "Construction") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of the Material", GH_ParamAccess.item);                                         //0

            pManager.AddNumberParameter("Inside Solar Absorptance", "ISA", "Inside Solar Absorptance", GH_ParamAccess.item);      //1
            pManager.AddNumberParameter("Inside Longwave Emissivity", "ILE", "Inside Longwave Emissivity", GH_ParamAccess.item);   //2
            pManager.AddNumberParameter("Solar Transmittance", "ST", "Solar Transmittance", GH_ParamAccess.item);                   //3
            pManager.AddNumberParameter("Outside Longwave Emissivity", "OLE", "Outside Longwave Emissivity", GH_ParamAccess.item);   //4
            pManager.AddNumberParameter("Inside Moisture Transfer Coefficient", "IMTC", "Inside Moisture Transfer Coefficient", GH_ParamAccess.item);       //5
            pManager.AddNumberParameter("Outside Moisture Transfer Coefficient", "OMTC", "Outside Moisture Transfer Coefficient", GH_ParamAccess.item);     //6

            pManager.AddGenericParameter("Layers", "L", "List of Layer objects to process", GH_ParamAccess.list);               //7
            // The 999.0 default is stored as persistent data, so reading index 8 succeeds even
            // when nothing is wired.
            pManager.AddNumberParameter("Cavity height", "CH", "Cavity height [m]", GH_ParamAccess.item, 999.0);  //8
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Window type", "W", "Window type object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input index advanced after each read; the order of the reads below must match the
            // registration order above.
            int i = 0;

            // #0: String: The name of the construction type
            string? name = null;
            // Each value up to the layer list is required; a missing one ends the solve with no
            // warning and no output.
            if (!DA.GetData(i++, ref name)) { return; }

            // #1: Double: inside solar absorptance
            double inSol = 0.0;
            if (!DA.GetData(i++, ref inSol)) { return; }

            // #2: Double: Inside long-wave emissivity
            double inLC = 0.0;
            if (!DA.GetData(i++, ref inLC)) { return; }

            // #3: Double: Solar transmittance
            double solarTransmittance = 0.0;
            if (!DA.GetData(i++, ref solarTransmittance)) { return; }

            // #4: Double: Outside long-wave emissivity
            double outLC = 0.0;
            if (!DA.GetData(i++, ref outLC)) { return; }

            // #5: Double: inside moisture transfer coefficient
            double inMT = 0.0;
            if (!DA.GetData(i++, ref inMT)) { return; }

            // #6: Double: outside moisture transfer coefficient
            double outMT = 0.0;
            if (!DA.GetData(i++, ref outMT)) { return; }

            // #7: Layer: List of layers, layer structure
            List<GH_ObjectWrapper>? layerStruct = new List<GH_ObjectWrapper>();
            // The whole list is read at once; an unwired list stops the solve.
            if (!DA.GetDataList(i++, layerStruct)) { return; }
            // More than 20 items, for example 21, raise a warning and produce no output, while
            // exactly 20 are accepted; the count includes items that are not layers.
            if (layerStruct.Count > 20)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There are more than 20 layers. Please make sure there are no more than 20 layers.");
                return;
            }
            List<Layer> layers = new List<Layer>();
            foreach (var layerObject in layerStruct)
            {
                // Items that are null or hold something other than a Layer are skipped with a
                // warning, and the window type is still built from the remaining layers in input
                // order.
                Layer? layer = layerObject?.Value as Layer;
                if(layer != null)
                {
                    layers.Add(layer);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One of the inputs is not a Layer object.");
                }
            }
            double cavityHeight = 0.0;
            // Index 8, the cavity height, which falls back to its 999.0 default when unwired.
            if (!DA.GetData(i++, ref cavityHeight)) { return; }
            WindowType windowType = new WindowType(name, ElementNumber.Glazing, inSol, inLC, solarTransmittance, outLC, inMT, outMT, layers, cavityHeight);
            // The window type takes this component's instance Guid, which stays the same across
            // solves.
            windowType.Guid = InstanceGuid;
            DA.SetData(0, windowType);
        }

        /// <summary>
        /// Create a panel for the name
        /// </summary>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // Default input for the name
            base.AddedToDocument(document);
            CreatePanel(this, document, Params.Input[0] as Param_String, "NO NAME", 295, 10);
        }

        /// <summary>
        /// Modify visibility of this component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// ConstructionType Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.glazing_24px;

        /// <summary>
        /// Gets unique key for component. Do not change this key after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("BBBB2F71-9C6F-4AD8-9BEC-B21EA7F7E44F");
    }
}
