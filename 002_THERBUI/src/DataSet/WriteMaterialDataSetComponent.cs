using Grasshopper.Kernel;
using THERB_UI.Utils;
using THERB.Construction;
using THERB.DataSet;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Xml.Serialization;
using THERB.Utils.Licensing;
using Grasshopper.Kernel.Types;

namespace THERB_UI.DataSet
{
    /// <summary>
    /// Grasshopper component that collects Material objects from a list input and saves them as one
    /// JSON DataSet file. It has no outputs.
    /// </summary>
    public class WriteMaterialDataSetComponent : GH_Component
    {
        public WriteMaterialDataSetComponent()
          : base("Write Material DataSet", "WMDS",
              "Save Material data as a DataSet to a file.",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Materials", "MDS", "Material DataSet", GH_ParamAccess.list);
            pManager.AddTextParameter("File", "F", "File path to write", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_ObjectWrapper> materialsInput = new List<GH_ObjectWrapper>();
            // If the list cannot be read, the component stops before any file is touched.
            if (!DA.GetDataList(0, materialsInput)) { return; }

            MaterialDataSet materialDataSet = new MaterialDataSet();
            foreach (GH_ObjectWrapper item in materialsInput)
            {
                // A null wrapper or a value that is not a MaterialBase raises an error but is only
                // skipped. The file is still written with the remaining materials.
                if (item?.Value is MaterialBase material)
                {
                    materialDataSet.Materials.Add(material);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One of the inputs is not a Material object.");
                }
            }

            // Write to JSON file
            string filePath = "";
            if (!DA.GetData(1, ref filePath)) { return; }

            // AdjustFilePath receives the ".json" extension. A null result means the path was
            // rejected, so nothing is written.
            filePath = FileUtil.AdjustFilePath(this, filePath, ".json");
            if (filePath == null) { return; }

            // The license check runs only after every input has been read, so a failed check never
            // leaves a partly written file.
            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(this, THERB.Utils.Licensing.LicenseConfig.ExpiryDate, 30)) { return; }

            try
            {
                // Blocking on the task keeps the write inside SolveInstance. Any exception from
                // serialization or file IO becomes an error message on the component.
                SerializeMaterialDataSet(materialDataSet, filePath).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"An exception occurred during the serialization process to JSON/XML.({ex.Message})");
            }
        }

        /// <summary>
        /// This function serializes a MaterialDataSet object to a JSON string and saves it to a file.
        /// </summary>
        /// <param name="materialDataSet">The materialDataSet to be serialized.</param>
        /// <param name="fileName">The path to the file where the serialized material data set will be saved.</param>
        private static async System.Threading.Tasks.Task SerializeMaterialDataSet(MaterialDataSet materialDataSet, string fileName)
        {
            // File.WriteAllText replaces an existing file at this path completely.
            string jsonString = JsonSerializer.Serialize(materialDataSet, ConstructionJsonOptionsProvider.DefaultOptions);
            File.WriteAllText(fileName, jsonString);
        }

        /// <summary>
        /// This function serializes a materialDataSet object to a XML string and saves it to a file.
        /// </summary>
        /// <param name="materialDataSet">The materialDataSet to be serialized.</param>
        /// <param name="fileName">The path to the file where the serialized material data set will be saved.</param>
        private static async System.Threading.Tasks.Task SerializeMaterialDataSet_to_XML(MaterialDataSet materialDataSet, string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MaterialDataSet));

            using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
            {
                serializer.Serialize(fileStream, materialDataSet);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MaterialDataSet_Write_24x24;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("12E18C91-C097-480F-96A2-8447E5C32A0C");
    }
}
