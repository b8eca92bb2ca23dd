/*
 * Collects construction objects from the input list, removes duplicates, numbers them from 1 and
 * writes them as a JSON construction data set. The file is written only after the path has been
 * adjusted to ".json" and the license check passes. Serialization uses
 * ConstructionJsonOptionsProvider.DefaultOptions, so ReadConstructionDataSetComponent reads the
 * file back with the same options. A string-enum JSON writer and an XML writer sit alongside the
 * JSON writer.
 */
using Grasshopper.Kernel;
using THERB_UI.Utils;
using THERB.Construction;
using THERB.DataSet;
using THERB.Utils;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Xml.Serialization;
using Grasshopper.Kernel.Types;
using THERB.Utils.Licensing;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace THERB_UI.DataSet
{
    public class WriteConstructionDataSetComponent : GH_Component
    {
        public WriteConstructionDataSetComponent()
          : base("Write Construction DataSet", "WCDS",
              "Save construction type data as a DataSet to a file.",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Any wrapped object is accepted here; SolveInstance then rejects the whole list if
            // any item is not a ConstructionBase.
            pManager.AddGenericParameter("Constructions", "C", "List of Construction type and Window type.", GH_ParamAccess.list);
            pManager.AddTextParameter("File", "F", "File path to write", GH_ParamAccess.item);
        }

        /// <summary>
        /// There are no outputs; the component's only effect is the file it writes.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_ObjectWrapper> constructionsIn = new List<GH_ObjectWrapper>();
            if (!DA.GetDataList(0, constructionsIn)) { return; }

            // Convert GH_ObjectWrapper to ConstructionBase
            List<ConstructionBase> constructions = new List<ConstructionBase>();
            foreach (GH_ObjectWrapper item in constructionsIn)
            {
                // One non-construction item stops the solve with a single error, so nothing is
                // written rather than a partial list.
                if (item.Value is ConstructionBase construction)
                {
                    constructions.Add(construction);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One of the inputs is not a Construction.");
                    return;
                }
            }

            // Remove duplicates
            List<ConstructionBase> uniqueConstructions = ListProcessor.RemoveDuplicates(constructions);

            // Set numbers
            int number = 1;
            // Numbers follow the order of uniqueConstructions and are set on those objects before
            // serialization, so three unique constructions get No 1, 2 and 3. This step runs
            // before the file path and license are checked, so the numbers are assigned even when
            // nothing is written.
            foreach (ConstructionBase construction in uniqueConstructions)
            {
                construction.No = number;
                number++;
            }

            // Set the unique constructions to the output ConstructionDataSet
            ConstructionDataSet constructionDataSet = new ConstructionDataSet();
            constructionDataSet.Constructions = uniqueConstructions;

            // Write to JSON file
            string filePath = "";
            if (!DA.GetData(1, ref filePath)) { return; }

            filePath = FileUtil.AdjustFilePath(this, filePath, ".json");
            if (filePath == null) { return; }

            // CheckAndReportLicense gets this component, LicenseConfig.ExpiryDate and 30; when it
            // returns false, nothing is written.
            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(this, THERB.Utils.Licensing.LicenseConfig.ExpiryDate, 30)) { return; }

            try
            {
                // GetAwaiter().GetResult() waits for the task and rethrows its exception
                // unwrapped, so the catch below reports the original message rather than an
                // AggregateException.
                SerializeConstructionDataSet(constructionDataSet, filePath).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"An exception occurred during the serialization process to JSON/XML.({ex.Message})");
            }
        }

        /// <summary>
        /// This function serializes a ConstructionDataSet object to a JSON string and saves it to a file.
        /// </summary>
        /// <param name="constructionTable">The constructionTable to be serialized.</param>
        /// <param name="fileName">The path to the file where the serialized constrution table will be saved.</param>
        private static async System.Threading.Tasks.Task SerializeConstructionDataSet(ConstructionDataSet constructionTable, string fileName)
        {
            // File.WriteAllText creates the file or overwrites an existing one.
            string jsonString = JsonSerializer.Serialize(constructionTable, ConstructionJsonOptionsProvider.DefaultOptions);            
            File.WriteAllText(fileName, jsonString);
        }

        private static void SerializeConstructionTableWithStringEnums(ConstructionDataSet constructionTable, string fileName)
        {
            // Indented output with JsonStringEnumConverter writes enum values by name rather than
            // as numbers, unlike the default options.
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters = { new JsonStringEnumConverter() }
            };
            string jsonString = JsonSerializer.Serialize(constructionTable, options);
            File.WriteAllText(fileName, jsonString);
        }

        /// <summary>
        /// This function serializes a constructionTable object to a XML string and saves it to a file.
        /// </summary>
        /// <param name="constructionTable">The constructionTable to be serialized.</param>
        /// <param name="fileName">The path to the file where the serialized constrution table will be saved.</param>
        private static async System.Threading.Tasks.Task SerializeConstructionTable_to_XML(ConstructionDataSet constructionTable, string fileName)
        {
            // XmlSerializer needs ConstructionDataSet and its members to be XML-serializable, or
            // the serializer constructor throws.
            XmlSerializer serializer = new XmlSerializer(typeof(ConstructionDataSet));

            // FileMode.Create truncates an existing file, and the using block closes the stream
            // even if Serialize throws.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
            {
                serializer.Serialize(fileStream, constructionTable);
            }
        }


        /// <summary>
        /// primary places this writer in the first group of the File panel, ahead of the secondary
        /// read components.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConstructionDataSet_Write_24x24;

        /// <summary>
        /// Keep this GUID fixed so saved definitions reconnect to this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BC9B98B9-B629-4227-97E6-56E3943BF4C8");
    }
}
