/*
 * Reads a JSON material data set, sets each material's display language and outputs the materials
 * on one tree branch. SolveInstance first validates the optional language code. It then resolves
 * and checks the file path, deserializes with ConstructionJsonOptionsProvider.DefaultOptions, and
 * writes the language into each material before output. After each solve, AfterSolveInstance looks
 * at whatever is wired into the Language input and fills a connected value list or panel with
 * choices based on the current UI language.
 */
using Grasshopper.Kernel;
using THERB.Construction;
using THERB.DataSet;
using THERB.Utils;
using THERB_UI.Utils;
using Grasshopper.Kernel.Special;
using System.Text.Json;
using Grasshopper.Kernel.Data;

namespace THERB_UI.DataSet
{
    public class ReadMaterialDataSetComponent : GH_Component
    {
        public ReadMaterialDataSetComponent()
          : base("Read Material DataSet", "RMDS",
              "Restores a Material DataSet from the file.",
              "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File", "F", "File path to read", GH_ParamAccess.item);
            // "en" is the default value when nothing is connected, and Optional stops the
            // component from flagging the empty input.
            pManager.AddTextParameter("Language", "L", "Language code", GH_ParamAccess.item, "en");
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Materials", "M", "List of Material objects", GH_ParamAccess.tree);
        }

        protected async override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            if (!DA.GetData(0, ref filePath)) { return; }

            string languageCode = "";
            if (DA.GetData(1, ref languageCode))
            {
                // An invalid code is reported as an error, but the solve carries on with "en"
                // instead of stopping.
                if (!Globalization.IsValidISOLanguageCode(languageCode))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid language code(\"{languageCode}\"). Language code forced to English.");
                    languageCode = "en";
                }
            }

            filePath = FileUtil.AdjustFilePath(this, filePath, ".json");
            if (filePath == null) { return; }

            if (!File.Exists(filePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File does not exist.({filePath})");
                return;
            }

            // The catch below turns any failure in this block, file reading included, into the
            // same "Failed to deserialize" error.
            try
            {
                string jsonString = File.ReadAllText(filePath);

                MaterialDataSet materialDataSet = JsonSerializer.Deserialize<MaterialDataSet>(jsonString, ConstructionJsonOptionsProvider.DefaultOptions);
                if (materialDataSet == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to deserialize({filePath})");
                    return;
                }

                bool showLanguageMessage = false;
                foreach (MaterialBase material in materialDataSet.Materials)
                {
                    // Language is set on every material whether or not it has a name in that code.
                    // The flag only records whether at least one lacks it, so the warning below
                    // appears once however many materials are affected.
                    if (!material.MultilingualName.ContainsKey(languageCode))
                    {
                        showLanguageMessage = true;
                    }
                    material.Language = languageCode;
                }

                if (showLanguageMessage)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The language code(\"{languageCode}\") is not yet supported for some materials. They are displayed in English.");
                }

                DataTree<MaterialBase> outputTree = new DataTree<MaterialBase>();
                GH_Path path = new GH_Path(0);
                foreach (MaterialBase material in materialDataSet.Materials)
                {
                    outputTree.Add(material, path);
                }

                DA.SetDataTree(0, outputTree);
            }
            catch (Exception)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to deserialize({filePath})");
            }
        }

        protected override void AfterSolveInstance()
        {
            const int ParameterIndexLanguage = 1;
            IGH_Param paramLanguage = base.Params.Input[ParameterIndexLanguage];
            // Only the first source of the Language input is inspected, and nothing happens when
            // it has no source.
            if (paramLanguage.SourceCount == 0) { return; }

            IGH_Param param = paramLanguage.Sources[0];

            string regionLanguage = Globalization.GetISOLanguageName();
            string languageISOCode = Globalization.GetISOLanguageCode();
            // English is always the first entry, and the UI language is added only when its name
            // is not already a key. The selected index uiValues.Count - 1 is therefore 0 when
            // GetISOLanguageName returns "English" and 1 otherwise, which picks the UI language.
            if (param is GH_ValueList)
            {
                // Default
                Dictionary<string, string> uiValues = new Dictionary<string, string>
                {
                    { "English", "\"en\"" }
                };

                // The current UI Language
                if (!uiValues.ContainsKey(regionLanguage))
                {
                    // The code is wrapped in double quotes so the value list item evaluates to
                    // text, matching the "\"en\"" entry above.
                    uiValues.Add(regionLanguage, "\"" + languageISOCode + "\"");
                }

                GHDocHelper.InitializeValueList(paramLanguage, "Language", uiValues, uiValues.Count - 1);
            }
            else if (param is GH_Panel)
            {
                // A panel gets the bare ISO code of the current UI language instead of a set of
                // choices.
                GHDocHelper.InitializePanel(paramLanguage, "Langugage", languageISOCode);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MaterialDataSet_Read_24x24;

        public override Guid ComponentGuid => new Guid("F07CCEB6-854B-4185-B204-47A9DD0DC115");
    }
}
