/*
 * Grasshopper component that builds a material object with thermal and moisture properties and,
 * for cavity-type classifications, an attached cavity. SolveInstance reads the classification
 * first because it sets the CavityOption flag, which decides whether the Cavity input is expected,
 * stored or discarded. It then reads the remaining inputs in index order, asks MaterialFactory for
 * a material of that classification and fills in its properties. AddedToDocument wires a name
 * panel and a classification value list to the component, and AfterSolveInstance hands the
 * classification set to that value list. VariableParameterMaintenance reads CavityOption to decide
 * whether to add or remove inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using static THERB_UI.Utils.GHDocHelper;
using THERB.Construction;
using THERB.Utils;
using THERB_UI.Utils;
using THERB_UI.Construction;

namespace THERB_UI.Construction
{
    /// <summary>
    /// Grasshopper Component to define detailed material properties such as moisture conductivity and humidity capacity.
    /// </summary>
    public class DetailedMaterialComponent : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Numbers of input & output parameters
        /// </summary>
        private const int nBaseInputs = 8;
        /// <summary>
        /// Number of trailing inputs that VariableParameterMaintenance removes when CavityOption is
        /// false; at 0 its removal loop does not run.
        /// </summary>
        private const int nOptionalInputs = 0;
        /// <summary>
        /// Set by SolveInstance from the classification: true for Transparency, AirCavity,
        /// VentilatedCavity, GlassSealedCavity and LowE, and false for the others. It is read later
        /// in the same solve and by VariableParameterMaintenance.
        /// </summary>
        private bool CavityOption
        {
            get; set;
        }
        public DetailedMaterialComponent() : base("Detailed Material", "Mat", "Detailed Material Properties of Building Construction", "THERB", "Construction") { }

        /// <summary>
        /// Registers nine inputs, indices 0 to 8, with Cavity last at index 8, one past
        /// nBaseInputs.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("EnglishName", "N", "English Name of the Material", GH_ParamAccess.item);
            pManager.AddTextParameter("Localized Name", "L", "Localized Name of the Material", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Classification", "C", "The Layer classification(default=Opaque)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Conductivity", "C", "The conductivity of the layer [W/m K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Specific Heat", "S", "The specific heat of the layer [J/kg K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Specific Weight", "W", "The specific weight of the layer [kg/m3]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Moisture Conductivity", "MC", "The moisture conductivity of the layer[kg / m s Pa] or [kg / m2 s Pa]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Moisture Capacity", "MCP", "The moisture capacity of the layer [kg / m3 (kg / kg)]", GH_ParamAccess.item);
            pManager.AddGenericParameter("Cavity", "Cv", "Cavity property", GH_ParamAccess.item);
            // The bound is inclusive, so the loop also reaches index 8 (Cavity); every input
            // except English name (0) and Classification (2) becomes optional.
            for (int i = 0; i <= nBaseInputs; i++)
            {
                if (i == 0 || i == 2)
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
            // Read index for every input except Classification, incremented after each read; it
            // runs 0, 1, skips 2, then 3 through 8.
            int iR = 0;    // counter

            int rawClassification = 0;
            // Classification is read first, before the name, so CavityOption is known before the
            // Cavity input is handled; if it is missing, nothing is output.
            if (!DA.GetData(2, ref rawClassification)) { return; }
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
            // Groups the classifications by whether they carry a cavity; the trailing numbers give
            // each member's value.
            switch(materialClassification)
            {
                case Classification.Opaque:                            // 1
                case Classification.CavityRegardedAsWall:              // 3
                    CavityOption = false;
                    break;
                case Classification.AirCavity:                         // 4
                case Classification.VentilatedCavity:                  // 5
                case Classification.GlassSealedCavity:                 // 6
                case Classification.Transparency:                      // 2
                case Classification.LowE:                              // 8
                    CavityOption = true;
                    break;
                case Classification.Sheet:                             // 7
                case Classification.WindowShade:                       // 9
                case Classification.VenetianBlind:                     // 10
                case Classification.Others:                            // 11
                    CavityOption = false;
                    break;
                default:
                    // An integer that matches none of the listed members, such as 0 or 12, lands
                    // here and raises an ArgumentException.
                    throw new ArgumentException($"Unknown material classification: {materialClassification}");
            }

            string? name = null;
            // English name at index 0 is required; without it the solve stops with no output.
            if (!DA.GetData(iR++, ref name)) { return; }

            string? localizedName = null;
            // A missing localized name becomes an empty string so that something can still be
            // stored under the current language code.
            if (!DA.GetData(iR++, ref localizedName))
            {
                localizedName = "";
            }

            // Steps past index 2 so that the counter lines up with Conductivity at index 3.
            iR++;       // Material classification is processed above

            // From here on, numeric inputs that are not wired fall back to 0.0.
            double conductivity = 0.0;
            if (!DA.GetData(iR++, ref conductivity))
            {
                conductivity = 0.0;
            }

            double specHeat = 0.0;
            if (!DA.GetData(iR++, ref specHeat))
            {
                specHeat = 0.0;
            }

            double specWeight = 0.0;
            if (!DA.GetData(iR++, ref specWeight))
            {
                specWeight = 0.0;
            }

            double moistConductivity = 0.0;
            if (!DA.GetData(iR++, ref moistConductivity))
            {
                moistConductivity = 0.0;
            }

            double moistCapacity = 0.0;
            if (!DA.GetData(iR++, ref moistCapacity))
            {
                moistCapacity = 0.0;
            }

            Cavity? cavity = null;
            // Index 8. If no cavity is supplied, a warning is raised only for classifications with
            // CavityOption set that are neither AirCavity nor LowE, namely Transparency,
            // VentilatedCavity and GlassSealedCavity; the material is still created, with a null
            // cavity.
            if (!DA.GetData(iR++, ref cavity))
            {
                if (CavityOption && materialClassification != Classification.AirCavity && materialClassification != Classification.LowE)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The material ({materialClassification}) must have a cavity.");
                }
            }

            try
            {
                MaterialFactory factory = new MaterialFactory();
                // The factory picks the concrete material type from the classification; any
                // exception from here on becomes a warning and leaves the output unset.
                MaterialBase material = factory.CreateMaterial(materialClassification);
                // Gives the material this component's instance Guid, so every solve of the same
                // component yields the same Guid.
                material.Guid = InstanceGuid;
                material.EnglishName = name;
                // The localized name is added under the current ISO language code only when that
                // key is absent, which keeps Add from meeting a duplicate key; an entry already
                // present stays unchanged.
                if (!material.MultilingualName.ContainsKey(Globalization.GetISOLanguageCode())) material.MultilingualName.Add(Globalization.GetISOLanguageCode(), localizedName);
                material.Conductivity = conductivity;
                material.SpecificHeat = specHeat;
                material.SpecificWeight = specWeight;
                material.MoistureConductivity = moistConductivity;
                material.MoistureCapacity = moistCapacity;
                // Cavity-type materials keep whatever cavity was read, including null.
                if (CavityOption)
                {
                    material.Cavity = cavity;
                }
                else
                {
                    // A cavity wired into a material that takes none is dropped with a warning, so
                    // for these classifications the output carries a null cavity.
                    if(cavity != null)
                    {
                        cavity = null;
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The material ({materialClassification}) does not require a cavity.");
                    }
                    material.Cavity = cavity;
                }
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
            // Places a panel holding "NO NAME" and a value list with one placeholder item at
            // offsets from the component and connects them to inputs 0 and 2, so a new component
            // starts with both required inputs supplied.
            CreatePanel(this, document, Params.Input[0] as Param_String, "NO NAME", 270, 10);
            List<GH_ValueListItem> emptyList = new List<GH_ValueListItem>() { new GH_ValueListItem("One", "1") };
            CreateValueList(this, document, Params.Input[2] as Param_Integer, emptyList, 310, 10);
        }

        /// <summary>
        /// User defined function to be called after SolveInstance
        /// </summary>
        protected override void AfterSolveInstance()
        {
            // Initialize "Classification" Value List
            IGH_Param? classification = Params.Input[2];
            // Returns when Classification is unwired, or, below, when its first source is not a
            // value list, such as a slider or panel.
            if (classification.SourceCount == 0) { return; }
            var source = classification.Sources[0];
            if (source is GH_ValueList)
            {
                // Each label carries its number so users see the integer the solver receives; all
                // eleven classifications are offered here, cavity types included.
                Dictionary<string, string> classificationSet = new Dictionary<string, string>()
                {
                    { "1: Opaque", "1" },
                    { "2: Transparency", "2" },
                    { "3: Cavity regarded as wall", "3" },
                    { "4: Air Cavity", "4" },
                    { "5: Ventilated Cavity", "5" },
                    { "6: Glass Sealed Cavity", "6" },
                    { "7: Sheet", "7" },
                    { "8: Film or Low-E", "8" },
                    { "9: Window Shade", "9" },
                    { "10: Venetian Blind", "10" },
                    { "11: Others", "11" }
                };
                InitializeValueList(classification, "Classification", classificationSet, 0);
                return;
            }
        }

        /// <summary>
        /// CanInsertParameter and CanRemoveParameter both return false, so users cannot add or
        /// remove inputs through the zoomable interface; inputs change only through code.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Produces an optional, item-access number input named "Dummy".
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            Param_Number param = new Param_Number();
            param.Name = "Dummy";
            param.NickName = "C";
            param.Description = "C";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Reports every destroy request as allowed.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// When CavityOption is true, adds a number input named Cavity, but only if the input count
        /// is at most nBaseInputs (8). Otherwise it removes nOptionalInputs trailing inputs,
        /// clearing their sources before unregistering them.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            if(CavityOption)
            {
                // A count above nBaseInputs means an input beyond the eight base inputs already
                // exists, so nothing is added.
                if (Params.Input.Count > nBaseInputs) { return; }
                Param_Number param = new Param_Number();
                param.Access = GH_ParamAccess.item;
                param.Name = "Cavity";
                param.NickName = "Cavity";
                param.Description = "Cavity property";
                param.Optional = true;
                Params.RegisterInputParam(param);
            }
            else
            {
                if (Params.Input.Count == nBaseInputs) { return; }
                for (int i = 0; i < (nOptionalInputs); i++)
                {
                    // Sources are cleared first so that the removed input no longer refers to any
                    // upstream parameter.
                    Params.Input[Params.Input.Count - 1].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[Params.Input.Count - 1]);
                }
            }
        }

        /// <summary>
        /// Add a new parameter control input parameter list
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nickName"></param>
        /// <param name="description"></param>
        /// <param name="access"></param>
        /// <param name="optional"></param>
        /// <param name="val"></param>
        private void AddInputParameter(string name, string nickName, string description,
            GH_ParamAccess access, bool optional, double val)
        {
            // Registers a number input at the end of the input list, with val appended to its
            // persistent data as the value used when nothing is wired.
            Param_Number param = new Param_Number();
            param.Access = access;
            param.Name = name;
            param.NickName = nickName;
            param.Description = description;
            param.Optional = optional;
            param.PersistentData.Append(new GH_Number(val));
            Params.RegisterInputParam(param);
        }

        /// <summary>
        /// Modify visibility of this component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Material Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Material_Cube_with_Air_24x24;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C1F0E269-E2BC-4B43-84F9-0D007D66525D");
    }
}
