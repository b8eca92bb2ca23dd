/*
 * Grasshopper component that writes a Building to a b.dat file through BdatWriter.WriteToFile and
 * shows the returned value on Info. Inputs are read in order: Building, path, then On/Off. A
 * failed read of the Building raises an error, and a failed read of either later input ends the
 * solve silently. The path goes through FileUtil.AdjustFilePath with the .dat extension, and a
 * null result stops the solve. Only when On/Off is true does the licence check run and the write
 * happen, on a Clone of the input.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using THERB;
using THERB.Room;

using THERB_UI.Utils;

using THERB.FileWriter;

namespace THERB_UI.FileWriter
{
    public class BdatComponent_v2 : GH_Component
    {
        public BdatComponent_v2()
          : base("Building data file writer", "BDFWR",
            "Exports a THERB Building data(b.dat) file.",
            "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "B", "Building to Export.", GH_ParamAccess.item);
            // The default "b.dat" means an unconnected File input still yields a path, so the
            // GetData check on index 1 normally passes.
            pManager.AddTextParameter("File", "F", "File path to write(Default: b.dat)", GH_ParamAccess.item, "b.dat");
            pManager.AddBooleanParameter("On/Off", "O", "Set the value to 'True' to execute the process.", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Output b.dat file as text.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Building b = new Building();

            if (!DA.GetData(0, ref b))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                return;
            }

            string path = "";
            if (!DA.GetData(1, ref path))
                return;

            path = FileUtil.AdjustFilePath(this, path, ".dat");
            if (path == null)
                return;


            bool writeFile = false;
            if (!DA.GetData(2, ref writeFile))
                return;

            // Setting On/Off to false leaves Info empty and also skips the licence check, because
            // that check comes after this point.
            if (!writeFile)
                return;

            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(
                    this,
                    THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;

            var b_ = b.Clone();

            var output = new BdatWriter().WriteToFile(b_, path);
            DA.SetData(0, output);
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.b_dat_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// Grasshopper identifies saved component instances by this GUID, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("D2C8F9F2-0C2F-4BC5-8C7B-BF20C0B99032");
    }
}
