/*
 * Grasshopper component that takes one Building from its single input, runs it through
 * BdatFactory.CreateBdat and puts the result on the Info text output, with no file path involved.
 * The solve fetches the Building and stops with an error if none arrives. It then runs the licence
 * check and builds the output from a Clone of the input rather than the connected instance.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Types;

using THERB_UI.Utils;

using System;
using System.Drawing;
using THERB.Room;
using THERB.Schedule;
using THERB.Utils;



namespace THERB_UI.FileWriter
{
    public class BdatComponent : GH_Component
    {
        public BdatComponent()
          : base("B.dat File Writer", "b.dat",
            "Export THERB b.dat file.",
            "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Building", "B", "Building object", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "b.dat file", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Placeholder only: GetData replaces it with the connected Building, and when GetData
            // fails the method returns before this value is used.
            Building b = new Building();

            if (!DA.GetData(0, ref b))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building object could not be retrieved. Please ensure a valid Building is connected to the input.");
                return;
            }

            // Runs after the input check, so a missing Building gets its own error first; a false
            // result ends the solve with Info left unset.
            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(
                this,
                THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;

            var b_ = b.Clone();
            var output = new THERB.FileWriter.BdatFactory().CreateBdat(b_);
            DA.SetData(0, output);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.b_dat_24x24;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar, while definitions that already
        /// use it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            get { return new Guid("2EEEC08F-06DE-46F2-B612-D2F1E2079E1A"); }
        }
    }
}
