/*
 * Grasshopper component that builds a cavity-free material object from a name, a classification
 * and thermal and moisture properties. SolveInstance reads the inputs in index order, refuses the
 * two classifications it does not support, creates the concrete material through MaterialFactory
 * and fills in its properties. AddedToDocument wires a name panel and a classification value list
 * to the component, and AfterSolveInstance hands that list the classifications this component
 * offers.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using THERB_UI.Utils;
using THERB.Construction;
using THERB.Utils;
using static THERB_UI.Utils.GHDocHelper;

namespace THERB_UI.Construction
{
    /// <summary>
    /// Grasshopper Component to define material properties such as conductivity, specific heat, and specific gravity.
    /// </summary>
    public class MaterialComponent : GH_Component
    {
        public MaterialComponent() : base("Material", "Mat", "Material Properties of Building Construction Materials", "THERB", "Construction") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            //Inputs at index 0 and 2 are required.
            pManager.AddTextParameter("English Name", "N", "English Name of the Material", GH_ParamAccess.item);
            pManager.AddTextParameter("Localized Name", "L", "Localized Name of the Material", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Classification", "CL", "The Layer classification(default=Opaque)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Conductivity", "C", "The conductivity of the layer[W/m K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Specific Heat", "S", "The specific heat of the layer[J/kg K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Specific Weight", "W", "The specific weight of the layer[kg/m3]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Moisture Conductivity", "MC", "The moisture conductivity of the layer[kg/m s Pa] or [kg/m2 s Pa]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Moisture Capacity", "MCP", "The moisture capacity of the layer[kg/m3(kJ/kg)]", GH_ParamAccess.item);
            // Every input except English Name (0) and Classification (2) is marked optional;
            // ParamCount is 8 at this point, so indices 0 to 7 are visited.
            for(int i = 0;i<pManager.ParamCount;i++)
            {
                if(i == 0 || i == 2)
                {
                    continue;
                }                
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Material object", GH_ParamAccess.item);
        }

        /// <summary>
        /// Main function to solve this component.
        /// </summary>
        /// <param name="DA"></param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Read index that advances after every read, so each value below comes from the next
            // input: 0 name, 1 localized name, 2 classification, 3 to 7 numbers.
            int iR = 0;         // counter

            // #0 English Name
            string? name = null;
            // Without an English name the solve stops and nothing is output.
            if (!DA.GetData(iR++, ref name)) { return; }

            // #1 Localized name
            string? localizedName = null;
            if (!DA.GetData(iR++, ref localizedName))
            {
                // An empty string still gives a value to store under the current language code.
                localizedName = "";
            }
            
            // #2 Material Classification
            int rawClassification = 0;
            // Classification is required; without it nothing is output.
            if (!DA.GetData(iR++, ref rawClassification)) { return; }
            Classification materialClassification;
            try
            {
                materialClassification = (Classification)rawClassification;
            }
            catch (System.InvalidCastException)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Invalid classification number({rawClassification})");
                return;
            }
            // VentilatedCavity (5) and GlassSealedCavity (6) are refused with a warning and no
            // output; every other value, including AirCavity (4), goes on to the factory.
            if(materialClassification == Classification.VentilatedCavity || materialClassification == Classification.GlassSealedCavity)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Non-supported classification number({rawClassification}: {materialClassification}) for the component");
                return;
            }

            // #3 Conductivity
            double conductivity = 0.0;
            // Optional numeric inputs that are not wired default to 0.0.
            if (!DA.GetData(iR++, ref conductivity))
            {
                conductivity = 0.0;
            }

            // #4 Specific Heat
            double specHeat = 0.0;
            if (!DA.GetData(iR++, ref specHeat))
            {
                specHeat = 0.0;
            }

            // #5 Specific Weight
            double specWeight = 0.0;
            if (!DA.GetData(iR++, ref specWeight))
            {
                specWeight = 0.0;
            }

            // #6 Moisture Conductivity
            double moistConductivity = 0.0;
            if (!DA.GetData(iR++, ref moistConductivity))
            {
                moistConductivity = 0.0;
            }

            // #7 Moisture Capacity
            double moistCapacity = 0.0;
            if (!DA.GetData(iR++, ref moistCapacity))
            {
                moistCapacity = 0.0;
            }

            try
            {
                MaterialFactory factory = new MaterialFactory();
                // The factory selects the concrete material type for the classification; an
                // exception from it or from the property assignments becomes a warning and leaves
                // the output unset.
                MaterialBase material = factory.CreateMaterial(materialClassification);
                // Uses the component's instance Guid, so repeated solves of one component produce
                // materials with the same Guid.
                material.Guid = InstanceGuid;
                material.EnglishName = name;
                // Adds the localized name under the current ISO language code only if that key is
                // not yet present, avoiding a duplicate-key Add; an existing entry is kept.
                if (!material.MultilingualName.ContainsKey(Globalization.GetISOLanguageCode())) material.MultilingualName.Add(Globalization.GetISOLanguageCode(), localizedName);
                material.Conductivity = conductivity;
                material.SpecificHeat = specHeat;
                material.SpecificWeight = specWeight;
                material.MoistureConductivity = moistConductivity;
                material.MoistureCapacity = moistCapacity;

                DA.SetData(0, material);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.Message);
            }
        }

        /// <summary>
        /// Create a panel for the name and a value list for the classification.
        /// </summary>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // Default inputs for the name and the classification
            base.AddedToDocument(document);
            // Connects a "NO NAME" panel to input 0 and a one-item placeholder value list to input
            // 2, placed at offsets from the component, so both required inputs start out supplied.
            CreatePanel(this, document, Params.Input[0] as Param_String, "NO NAME", 265, 10);
            List<GH_ValueListItem> emptyList = new List<GH_ValueListItem>() { new GH_ValueListItem("One", "1") };
            CreateValueList(this, document, Params.Input[2] as Param_Integer, emptyList, 305, 10);
        }

        /// <summary>
        /// User defined function to be called after SolveInstance
        /// </summary>
        protected override void AfterSolveInstance()
        {
            // Initialize "Classification" Value List
            IGH_Param? classification = Params.Input[2];
            // Returns when Classification is unwired, or when its first source is not a value
            // list.
            if (classification.SourceCount == 0) { return; }
            var source = classification.Sources[0];
            if (source is GH_ValueList)
            {
                // Offers 1 to 3 and 7 to 11; the cavity classifications 4, 5 and 6 are left out of
                // this list.
                Dictionary<string, string> classificationSet = new Dictionary<string, string>()
                {
                    { "1: Opaque", "1" },
                    { "2: Transparency", "2" },
                    { "3: Cavity regarded as wall", "3" },
                    { "7: Sheet", "7" },
                    { "8: Film or Low-E", "8" },
                    { "9: Window Shade", "9" },
                    { "10: Venetian Blind", "10" },
                    { "11: Others", "11" }
                };
                // The set is handed over, with index 0, on every solve in which the first
                // Classification source is a value list.
                InitializeValueList(classification, "Classification", classificationSet, 0);
                return;
            }
        }

        /// <summary>
        /// Modify visibility of this component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Material Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Material_Cube_24x24;

        /// <summary>
        /// Gets unique key for component. Do not change this key after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("C61EBC29-8313-4D16-A234-B26816868728");
    }
}
