/*
 * Grasshopper component that gathers five room lists, one per output category (environment,
 * comfort, air conditioning, heat gain, surface temperature), wraps them in an OutputSettings and
 * writes it to a .dat file with OutputSettingsWriter. Unlike the other writers it has no On/Off
 * input and no required input, so it writes on every solve that passes the path and licence
 * checks. The path is read and adjusted first, then the lists are read and the licence is checked.
 * Finally the file is written and the writer's return value goes to Info.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

using THERB;
using THERB.Room;
using THERB.Utils;
using THERB.FileWriter;

using THERB_UI.Utils;

namespace THERB_UI.FileWriter
{
    public class OutputSettingsFileComponent : GH_Component
    {
        public OutputSettingsFileComponent()
          : base("Output settings file writer", "OSFWR",
            "Exports a THERB Output settings data(o.dat) file.",
            "THERB", "File")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("File", "F", "File path to write(Default: output_settings.dat)", GH_ParamAccess.item, "output_settings.dat");
            pManager.AddGenericParameter("Environment", "Env", "To output the environment (air temperature, relative humidity, and absolute humidity) of the specified room(s).", GH_ParamAccess.list);
            pManager.AddGenericParameter("Comfort", "Com", "To output the comfort (PMV, SET*) of the specified room(s).", GH_ParamAccess.list);
            pManager.AddGenericParameter("Air Conditioning", "AC", "To output the air conditioning (heating/cooling operation status, sensible load, latent load) of the specified room(s).", GH_ParamAccess.list);
            pManager.AddGenericParameter("Heat Gain", "HG", "To output the heat gain (solar heat gain, ventilation load, heat conduction load) of the specified room(s).", GH_ParamAccess.list);
            pManager.AddGenericParameter("Surface temp.", "ST", "To output all surface temperatures for the specified room(s).", GH_ParamAccess.list);
            // Every input is optional, so the component solves even with nothing connected; in
            // that case all five lists are empty and the default path is used.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Info", "I", "Information", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Initialised to the default so that a failed GetData still leaves a usable name; the
            // warning then tells the user the fallback was taken.
            string path = "output_settings.dat";
            if (!DA.GetData(0, ref path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "File path is null. Using default: output_settings.dat");
            }
            // AdjustFilePath is applied to the default as well as to user input; a null result
            // ends the solve without writing anything.
            path = FileUtil.AdjustFilePath(this, path, ".dat");
            if (path == null)
            {
                return;
            }

            List<THERB.Room.Room> environments = new List<THERB.Room.Room>();
            // The return value of GetDataList is ignored here and for the four lists below, so an
            // unconnected input stays empty and is passed on as an empty category instead of
            // stopping the solve.
            DA.GetDataList(1, environments);
            List<THERB.Room.Room> comfort = new List<THERB.Room.Room>();
            DA.GetDataList(2, comfort);
            List<THERB.Room.Room> airConditioning = new List<THERB.Room.Room>();
            DA.GetDataList(3, airConditioning);
            List<THERB.Room.Room> heatGain = new List<THERB.Room.Room>();
            DA.GetDataList(4, heatGain);
            List<THERB.Room.Room> surfaceTemp = new List<THERB.Room.Room>();
            DA.GetDataList(5, surfaceTemp);

            if (!THERB.Utils.Licensing.GrasshopperLicenseExtensions.CheckAndReportLicense(
                this,
                THERB.Utils.Licensing.LicenseConfig.ExpiryDate))
                return;

            OutputSettings os = new THERB.FileWriter.OutputSettings(environments, comfort, airConditioning, heatGain, surfaceTemp);
            var output = new OutputSettingsWriter().WriteToFile(os, path);
            DA.SetData(0, output);
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override Bitmap Icon => Properties.Resources.OutputSettings_24x24;
        public override Guid ComponentGuid
        {
            get { return new Guid("1758459E-B45A-440D-9700-687E5B25B139"); }
        }
    }
}
