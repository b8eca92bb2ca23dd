/*
 * Grasshopper component that combines a material, a thickness and a division count into a Layer.
 * When the Division input is left empty, SolveInstance derives the count from the material's
 * classification and, for thin-layer types, from whether the thickness is zero. Any exception
 * along the way is reported as a warning instead of producing an output.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using THERB.Construction;

namespace THERB_UI.Construction
{
    public class LayerComponent : GH_Component
    {
        public LayerComponent() : base("Layer", "Layer", "Define the type of building material, thickness and number of divisions.", "THERB", "Construction") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only Division is optional; Thickness and Material must both be supplied for any
            // output.
            pManager.AddIntegerParameter("Division", "D", "Number of divisions in this layer(default=2)", GH_ParamAccess.item);     //0
            pManager.AddNumberParameter("Thickness", "T", "The thickness of the layer[m]", GH_ParamAccess.item);                    //1
            pManager.AddGenericParameter("Material", "M", "Material object", GH_ParamAccess.item);                                  //2
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Layer", "L", "Layer object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // #0 Number of Sub layers
                int? division = null;
                // The return value is ignored: an unwired Division leaves the value null, which
                // triggers the default logic below.
                DA.GetData<int?>(0, ref division);

                // #1 Thickness
                double thickness = 0.0;
                // A missing thickness ends the solve without a warning.
                if (!DA.GetData(1, ref thickness)) { return; }

                // #2 Material
                MaterialBase? material = null;
                if(!DA.GetData(2, ref material))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Material could not be retrieved.");
                    return;
                }

                Layer layer = new Layer();

                // An explicit division is kept exactly as given, including 0 or values that differ
                // from these defaults.
                if(division is null && material is not null)
                {
                    switch(material.Classification)
                    {
                        case Classification.Opaque:                            // 1
                        case Classification.AirCavity:                         // 4
                        case Classification.CavityRegardedAsWall:              // 3
                        case Classification.Transparency:                      // 2
                            division = 1;
                            break;
                        case Classification.VentilatedCavity:                  // 5
                        case Classification.GlassSealedCavity:                 // 6
                            // These cavity types get two divisions: a VentilatedCavity material
                            // with no Division input yields Division 2.
                            division = 2;
                            break;
                        case Classification.Sheet:                             // 7
                        case Classification.LowE:                              // 8
                        case Classification.WindowShade:                       // 9
                        case Classification.VenetianBlind:                     // 10
                        case Classification.Others:                            // 11
                            // Thin layers get 0 divisions when the thickness is 0 and 1 otherwise:
                            // a Sheet at 0.0 m gives 0, and at 0.003 m gives 1.
                            if(thickness == 0)
                            {
                                division = 0;
                            }
                            else
                            {
                                division = 1;
                            }
                            break;
                        default:
                            // Raised inside the try, so an unrecognised classification shows up as
                            // "Failed to create Layer." with this message, and no layer is output.
                            throw new ArgumentException($"Unknown material classification: {material.Classification}");
                    }
                }

                layer.Division = division;
                layer.Material = material;
                layer.Thickness = thickness;

                DA.SetData(0, layer);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to create Layer.({e.Message})");
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Layer Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Layer;

        /// <summary>
        /// Gets unique key for component. Do not change this key after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("597AB8C5-8E51-4D8C-ACB3-CE22EF05FD65");
    }
}
