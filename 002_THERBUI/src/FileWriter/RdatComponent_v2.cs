/*
 * Grasshopper component that writes a Building to an r.dat file through RdatWriter.WriteToFile and
 * places the returned value on Info. It reads its inputs in the same sequence as BdatComponent_v2:
 * Building (error if missing), then the path adjusted to .dat, then On/Off. Here the Building is
 * cloned before the licence check. The write runs inside a try block, so a failure becomes a
 * component error instead of an exception escaping the solve.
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
    public class RdatComponent_v2 : GH_Component
    {
        public RdatComponent_v2()
          : base("Room data file writer", "RDFWR",
            "Exports a THERB Room data(r.dat) file.",
            "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "B", "Building to Export.", GH_ParamAccess.item);
            pManager.AddTextParameter("File", "F", "File path to write(Default: r.dat)", GH_ParamAccess.item, "r.dat");
            pManager.AddBooleanParameter("On/Off", "O", "Set the value to 'True' to execute the process.", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Output r.dat file as text.", GH_ParamAccess.item);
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

            // False leaves Info empty: nothing is cloned or written, and the licence is not
            // checked.
            if (!writeFile)
                return;

            var b_ = b.Clone();

            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(
                    this,
                    THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;
            // Any exception from the writer is caught and shown as an error with its message; Info
            // is then left unset because SetData comes after the write.
            try
            {
                var output = new RdatWriter().WriteToFile(b_, path);
                DA.SetData(0, output);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error writing to file:\n" + ex.Message);
            }
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.r_dat_24x24;
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// Saved definitions find this component by its GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7A1301B1-A87B-40AC-8593-89572D16872E");
    }
}
