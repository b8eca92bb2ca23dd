/*
 * Grasshopper component that writes a list of constructions to a w.dat file with WdatWriter. The
 * solve fetches the list, rejects an empty one, then reads and adjusts the path and reads On/Off.
 * The licence check runs before the flag is tested, so it runs even when writing is off. The type
 * of the first item picks the branch. Only ConstructionBase is handled, and every item must then
 * be one.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

using THERB;
using THERB.Room;
using THERB.Construction;
using THERB.Utils;

using THERB_UI.Utils;
using Grasshopper.Kernel.Types;

using THERB.FileWriter;

namespace THERB_UI.FileWriter
{
    public class GenericFileWriterComponent : GH_Component
    {
        public GenericFileWriterComponent()
          : base("Wall data file writer", "WDFWR",
            "Exports a THERB Wall data(w.dat) file.",
            "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Constructions", "C", "List of construction types to export.", GH_ParamAccess.list);
            pManager.AddTextParameter("File", "F", "File path to write(Default: w.dat)", GH_ParamAccess.item, "w.dat");
            pManager.AddBooleanParameter("On/Off", "O", "Set the value to 'True' to execute the process.", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Output w.dat file as text.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Items arrive as GH_ObjectWrapper because the input is generic; the wrapped Value is
            // tested for ConstructionBase further down.
            List<GH_ObjectWrapper> objects = new();
            if (!DA.GetDataList(0, objects))
                return;

            // An empty list is reported as an error instead of producing a file with no
            // constructions.
            if (objects.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data list is empty.");
                return;
            }

            string path = "";
            if (!DA.GetData(1, ref path))
                return;

            path = FileUtil.AdjustFilePath(this, path, ".dat");
            if (path == null)
                return;

            bool write = false;
            if (!DA.GetData(2, ref write))
                return;


            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(
                    this,
                    THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;

            if (write)
            {
                // Only the first item decides the branch: a list whose first item is anything
                // other than a ConstructionBase gets the unsupported-type error, which names that
                // item's value.
                if (objects[0].Value is ConstructionBase)
                {
                    List<ConstructionBase> constructions = new();
                    foreach (var gh in objects)
                    {
                        var objectValue = gh.Value;
                        if (objectValue is ConstructionBase cb)
                        {
                            constructions.Add(cb);
                        }
                        else
                        {
                            // Returning here abandons the whole write. For example, with three
                            // inputs where the third is not a ConstructionBase, the first two are
                            // collected, but no file is written and Info stays unset.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One of the inputs is not a Construction or Window type.");
                            return;
                        }
                    }
                    // Reached only when every item passed the type test, so the writer receives
                    // the full list in input order.
                    var output = new WdatWriter().WriteToFile(constructions, path);
                    DA.SetData(0, output);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Unsupported data type.({objects[0].Value})");
                    return;
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.w_dat_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("C3683DB6-408D-4E62-AC74-1720F1DBBCBA");
    }
}
