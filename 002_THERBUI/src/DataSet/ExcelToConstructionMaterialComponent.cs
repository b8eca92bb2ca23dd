/*
 * Reads a named worksheet of an Excel file into construction materials and outputs them as a
 * single-branch tree. The Excel path is resolved against the folder of the saved Grasshopper
 * document, the sheet name is read, and an ExcelToMaterialFactory in construction mode builds the
 * materials. Before output, CheckDuplicateGuids rejects the whole list if any two materials share
 * a GUID and reports every clashing name. An exception thrown by CreateMaterials or the tree
 * building becomes an error message instead of output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    public class ExcelToConstructionMaterialComponent : GH_Component
    {
        public ExcelToConstructionMaterialComponent()
          : base("Excel to Construction Materials", "ETCMS",
              "Conversion from an Excel Worksheet to Construction Materials",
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
            pManager.AddGenericParameter("Construction Materials", "CM", "Material DataSet", GH_ParamAccess.tree);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath))
            {
                return;
            }
            // Path.Combine returns the input unchanged when it is already absolute; for an unsaved
            // document the directory is null, so the coalesce to an empty string leaves a relative
            // path as entered.
            filePath = Path.Combine(Path.GetDirectoryName(OnPingDocument().FilePath) ?? "", filePath);
            string sheetName = "";
            if (!DA.GetData(1, ref sheetName))
            {
                return;
            }

            ExcelToMaterialFactory converter = new ExcelToMaterialFactory(filePath, sheetName, MaterialMode.Construction);
            try
            {
                List<MaterialBase> materials = converter.CreateMaterials();
                // A duplicate ends the solve before SetDataTree, so the output stays empty rather
                // than carrying a partial list.
                if (!CheckDuplicateGuids(materials))
                {
                    return;
                }

                DataTree<MaterialBase> materialTree = new DataTree<MaterialBase>();
                // All materials go on branch {0}, in the order the factory returned them.
                GH_Path path = new GH_Path(0);
                foreach (MaterialBase material in materials)
                {
                    materialTree.Add(material, path);
                }

                DA.SetDataTree(0, materialTree);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }


        /// <summary>
        /// Groups English names by GUID and returns false after posting one error that lists every
        /// material in each clashing group. For example, A and B sharing one GUID and C on another
        /// give the groups {A, B} and {C}; only the first has more than one entry, so the message
        /// lists A and B.
        /// </summary>
        private bool CheckDuplicateGuids(List<MaterialBase> materials)
        {
            var idAndNames = materials
               .Select(mat => new { Guid = mat.Guid, EnglishName = mat.EnglishName })
               .ToList();
            var guidNameDictionary = new Dictionary<Guid, List<string>>();
            foreach (var item in idAndNames)
            {
                if (!guidNameDictionary.ContainsKey(item.Guid))
                {
                    guidNameDictionary[item.Guid] = new List<string> { item.EnglishName };
                }
                else
                {
                    guidNameDictionary[item.Guid].Add(item.EnglishName);
                }
            }
            var duplicates = guidNameDictionary
                .Where(kvp => kvp.Value.Count > 1)
                .SelectMany(kvp => kvp.Value.Select(name => new { Guid = kvp.Key, EnglishName = name }))
                .ToList();
            if (duplicates.Any())
            {
                string message = "There are materials with duplicate GUIDs.\n";
                // Aggregate without a seed throws on an empty sequence, which the Any check above
                // rules out.
                string messageTail = duplicates.Select(dup => $"GUID: {dup.Guid}, EnglishName: {dup.EnglishName}")
                    .Aggregate((current, next) => current + Environment.NewLine + next);
                message += messageTail;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                return false;
            }
            return true;
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Excel_to_ConstructionMaterial_24x24;
        public override Guid ComponentGuid => new Guid("CAFA8AF2-E56F-44BD-8DB0-BF06C538CD97");
    }
}
