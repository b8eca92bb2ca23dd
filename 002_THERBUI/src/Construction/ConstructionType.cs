/*
 * Builds a construction type from a name, an element number, surface solar, longwave and moisture
 * coefficients, a list of layers and a cavity height, and sends it out as the single output.
 * SolveInstance reads the inputs in registration order. It stops at the first missing value or
 * rejected element number, and it stamps the result with the component's instance id. When the
 * component is first placed, helper calls attach a text panel and a value list to the first two
 * inputs. After each solve, a value list feeding the element number input is refilled with seven
 * labelled element kinds.
 */
using Grasshopper.Kernel;
using THERB_UI.Utils;
using THERB.Construction;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using System;
using Grasshopper.Kernel.Special;

namespace THERB_UI.Construction
{
    public class ConstructionTypeComponent : GH_Component
    {
        public ConstructionTypeComponent() : base("Construction Type", "C.Tyep", "Define construction type", "THERB", "Construction") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of the Material", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Element Number", "EN", "Element number", GH_ParamAccess.item);
            pManager.AddNumberParameter("Inside Solar Absorptance", "ISA", "Inside Solar Absorptance", GH_ParamAccess.item);
            pManager.AddNumberParameter("Inside Longwave Emissivity", "ILE", "Inside Longwave Emissivity", GH_ParamAccess.item);
            pManager.AddNumberParameter("Outside Solar Absorptance", "OSA", "Outside Solar Absorptance", GH_ParamAccess.item);
            pManager.AddNumberParameter("Outside Longwave Emissivity", "OLE", "Outside Longwave Emissivity", GH_ParamAccess.item);
            pManager.AddNumberParameter("Inside Moisture Transfer Coefficient", "IMTC", "Inside Moisture Transfer Coefficient", GH_ParamAccess.item);
            pManager.AddNumberParameter("Outside Moisture Transfer Coefficient", "OMTC", "Outside Moisture Transfer Coefficient", GH_ParamAccess.item);
            pManager.AddGenericParameter("Layers", "L", "List of Layer objects to process", GH_ParamAccess.list);
            // The 999.0 default lets the solve go ahead when nothing is connected here, since
            // GetData then returns the default instead of failing.
            pManager.AddNumberParameter("Cavity height", "CH", "Cavity height [m]", GH_ParamAccess.item, 999.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction type", "C", "Construction type object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The counter i advances once per read, so the reads below must stay in the same order
            // as the registrations in RegisterInputParams; adding an input there without placing
            // its read at the matching position here shifts every later index.
            var i = 0;
            string name = null;
            if (!DA.GetData(i++, ref name)) { return; }
            int elementNumber = 0;
            if (!DA.GetData(i++, ref elementNumber)) { return; }
            // Accepted values are 1 to 5 and 7, which are then cast straight to ElementNumber; for
            // example 6 passes this range check but is caught by the next branch, while 0 or 8
            // stop here.
            if (elementNumber < 1 || elementNumber > 7)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Element number must be between 1 and 7.");
                return;
            }
            else if (elementNumber == 6)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Element number 6(Glazing) can not be specified for construction type.");
                return;
            }

            double insideSolarAbs = 0.0;
            if (!DA.GetData(i++, ref insideSolarAbs)) { return; }
            double insideLongwaveEmissivity = 0.0;
            if (!DA.GetData(i++, ref insideLongwaveEmissivity)) { return; }
            double outsideSolarAbs = 0.0;
            if (!DA.GetData(i++, ref outsideSolarAbs)) { return; }
            double outsideLongwaveEmissivity = 0.0;
            if (!DA.GetData(i++, ref outsideLongwaveEmissivity)) { return; }
            double insideMoistureTransferCoeff = 0.0;
            if (!DA.GetData(i++, ref insideMoistureTransferCoeff)) { return; }
            double outsideMoistureTransferCoeff = 0.0;
            if (!DA.GetData(i++, ref outsideMoistureTransferCoeff)) { return; }

            var ghLayers = new List<GH_ObjectWrapper>();
            if (!DA.GetDataList(i++, ghLayers)) { return; }
            // Up to 20 layer items are accepted; a list of 21 stops the solve before any item is
            // inspected.
            if (ghLayers.Count > 20)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There are more than 20 layers. Please make sure there are no more than 20 layers.");
                return;
            }

            var layers = new List<Layer>();
            foreach (var ghLayer in ghLayers)
            {
                // An item whose wrapped value is null or not a Layer is reported as an error and
                // left out, but the loop goes on and the construction is still built from the
                // Layer items that remain.
                var layer = ghLayer?.Value as Layer;
                if (layer != null)
                {
                    layers.Add(layer);
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One of the inputs is not a Layer object.");
                }
            }

            var cavityHeight = 0.0;
            if (!DA.GetData(i++, ref cavityHeight)) { return; }

            var constructionType = new ConstructionType(name, (ElementNumber)elementNumber, insideSolarAbs, insideLongwaveEmissivity, outsideSolarAbs, outsideLongwaveEmissivity, insideMoistureTransferCoeff, outsideMoistureTransferCoeff, layers, cavityHeight);

            // The output carries the id of the component instance that produced it.
            constructionType.Guid = this.InstanceGuid;
            DA.SetData(0, constructionType);
        }

        /// <summary>
        /// This method is called when the component is added to the canvas, not when the script runs. 
        /// </summary>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // The numbers passed to the helpers below are canvas placement values, and the value
            // list starts with a single item until AfterSolveInstance refills it.
            base.AddedToDocument(document);

            // Put a panel for Name.(Upper Left)
            GHDocHelper.CreatePanel(this, document, base.Params.Input[0] as Grasshopper.Kernel.Parameters.Param_String, "NO NAME", 295, 10);

            // Put a value list for Element No(Upper Left)
            var valuesList = new List<GH_ValueListItem>
            {
                new GH_ValueListItem("One", "1")
            };
            GHDocHelper.CreateValueList(this, document, base.Params.Input[1] as Grasshopper.Kernel.Parameters.Param_Integer, valuesList, 390, 10);
        }

        protected override void AfterSolveInstance()
        {
            // Initialize the value list.
            var param = base.Params.Input[1];
            // Only the first source is examined, and nothing happens when the input is unwired or
            // fed by something other than a value list, such as a slider or panel.
            if (param.SourceCount == 0) { return; }
            if (param.Sources[0] is GH_ValueList)
            {
                // Keys are the labels shown in the list and values are the element numbers
                // SolveInstance reads; the Glazing entry is listed even though choosing it
                // produces the error raised in SolveInstance.
                var valuesList = new Dictionary<string, string>
                {
                    { "1: Exterior wall(incl. ext. door)", "1" },
                    { "2: Interior wall(incl. adj. opening)", "2" },
                    { "3: Floor and Ceiling", "3" },
                    { "4: Roof", "4" },
                    { "5: Ground", "5" },
                    { "6: Glazing", "6" },
                    { "7: Interior door", "7" }
                };
                GHDocHelper.InitializeValueList(param, "Element No.", valuesList, 0);
            }
        }

        /// <summary>
        /// Places the component in the third group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConstructionType_24px;

        /// <summary>
        /// Grasshopper uses this id to find the component in saved files, so changing it detaches
        /// the component from existing definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B820F7CD-2E3D-4E72-A3FD-9E3478CCB659");
    }
}
