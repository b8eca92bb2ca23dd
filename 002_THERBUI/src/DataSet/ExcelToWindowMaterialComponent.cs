/*
 * Reads a named worksheet into window materials through ExcelToMaterialFactory in window mode and
 * outputs them on a single tree branch. The Excel path is resolved relative to the saved
 * document's folder, as in the construction-material component, but no duplicate-GUID check runs
 * here, so the factory's list is published as returned. An exception from CreateMaterials or the
 * tree building is reported as an error and leaves the output unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using THERB;
using THERB.Construction;
using THERB.DataSet;
using THERB.FileWriter;
using THERB.Schedule;

namespace THERB_UI.DataSet
{
    public class ExcelToWindowMaterialComponent : GH_Component
    {
        public ExcelToWindowMaterialComponent()
          : base("Excel to Window Materials", "EWMAT",
              "Conversion from an Excel worksheet to Window Materials",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Excel", "E", "Excel file path to read", GH_ParamAccess.item);
            pManager.AddTextParameter("Sheet", "S", "Sheet name to read", GH_ParamAccess.item);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output nickname CM is the same as the construction component's output nickname.
            pManager.AddGenericParameter("Window Materials", "CM", "Material DataSet", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath))
            {
                return;
            }
            // Absolute paths pass through Path.Combine unchanged; an unsaved document contributes
            // an empty directory, leaving a relative path as entered.
            filePath = Path.Combine(Path.GetDirectoryName(OnPingDocument().FilePath) ?? "", filePath);
            string sheetName = "";
            if (!DA.GetData(1, ref sheetName))
            {
                return;
            }

            var converter = new ExcelToMaterialFactory(filePath, sheetName, MaterialMode.Window);
            try
            {
                List<MaterialBase> materials = converter.CreateMaterials();
                DataTree<MaterialBase> materialTree = new DataTree<MaterialBase>();
                // Branch {0} holds all materials in factory order.
                GH_Path path = new GH_Path(0);
                foreach (MaterialBase material in materials)
                {
                    materialTree.Add(material, path);
                }

                DA.SetDataTree(0, materialTree);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, without the file path or sheet name.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Excel_to_DetailedMaterial_24x24;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("17A9C712-46F3-40FA-8FBC-0927E7A714C4");
    }
}
