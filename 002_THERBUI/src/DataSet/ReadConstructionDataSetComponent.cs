/*
 * Reads a JSON construction data set from a file and outputs its constructions as a Grasshopper
 * tree. The path goes through FileUtil.AdjustFilePath with a ".json" extension and an existence
 * check. The text is then deserialized with ConstructionJsonOptionsProvider.DefaultOptions, the
 * same options the write component serializes with.
 */
using Grasshopper.Kernel;
using THERB_UI.Utils;
using THERB.Construction;
using THERB.DataSet;
using System.Text.Json;
using Grasshopper.Kernel.Data;
using THERB.Utils;
using Rhino.UI.Controls;

namespace THERB_UI.DataSet
{
    public class ReadConstructionDataSetComponent : GH_Component
    {
        public ReadConstructionDataSetComponent()
          : base("Read Construction DataSet", "RCDS",
              "Restores a Construction DataSet from the file.",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File", "F", "File path to read", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Constructions", "C", "List of Construction objects", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath)) { return; }

            // A null result from AdjustFilePath ends the solve with no output; any message is left
            // to that helper.
            filePath = FileUtil.AdjustFilePath(this, filePath, ".json");
            if (filePath == null) { return; }

            if (!File.Exists(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File does not exist.({filePath})");
                return;
            }

            // There is no try/catch here, so read or deserialization exceptions propagate out of
            // SolveInstance rather than becoming a runtime message.
            string jsonString = File.ReadAllText(filePath);

            ConstructionDataSet constructionTable = JsonSerializer.Deserialize<ConstructionDataSet>(jsonString, ConstructionJsonOptionsProvider.DefaultOptions);
            if(constructionTable == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to deserialize({filePath})");
                return;
            }

            DataTree<ConstructionBase> outputTree = new DataTree<ConstructionBase>();
            // Every construction goes on the single branch {0} in file order, so two entries
            // become {0}[0] and {0}[1].
            GH_Path path = new GH_Path(0);
            foreach (ConstructionBase construction in constructionTable.Constructions)
            {
                outputTree.Add(construction, path);
            }

            DA.SetDataTree(0, outputTree);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConstructionDataSet_Read_24x24;
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Keep this GUID fixed, since Grasshopper uses it to match this component when a saved
        /// definition is reopened.
        /// </summary>
        public override Guid ComponentGuid => new Guid("FDB2C235-56ED-429E-A37C-65E7746E49D4");
    }
}
