/*
 * Builds the startup data file for the THERB program from Grasshopper inputs. SolveInstance reads
 * all twenty-six inputs in the order they are registered and resolves the six data-file paths
 * through FileUtil.AdjustFilePath. It checks that each file exists and that each number is in
 * range, and it stops at the first failure, either with a runtime error or silently. When every
 * check passes and the license check allows it, it formats the values into fixed-width labeled
 * lines, overwrites the startup file in Shift_JIS, and sends the same text to the single output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Security.Permissions;
using System.Text;
using THERB.Utils.Licensing;
using THERB_UI.Utils;

namespace THERB_UI
{
    /// <summary>
    /// Grasshopper component whose only working path is SolveInstance. The other overrides supply
    /// its inputs, output, icon, identity and ribbon visibility.
    /// </summary>
    public class THERBComponent : GH_Component
    {
        private bool alreadyExecuted = false;

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public THERBComponent()
          : base("THERB", "THERB",
              "Generate THERB startup data file.",
              "THERB", "File")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by position with a running index++, so the order of these
            // registrations must match the order of the reads there. Inserting or removing a
            // parameter shifts every later read onto the wrong input. Run, THERB path and Weather
            // Data have no default, so they yield no data unless something is connected.
            pManager.AddBooleanParameter("Run", "R", "Run THERB", GH_ParamAccess.item);
            pManager.AddTextParameter("THERB path", "P", "Path to THERB program", GH_ParamAccess.item);
            pManager.AddTextParameter("THERB startup file(t.dat)", "T", "THERB startup file.", GH_ParamAccess.item, "t.dat");
            pManager.AddTextParameter("Output file", "O", "Output file", GH_ParamAccess.item, "o.dat");
            pManager.AddTextParameter("Weather Data", "WD", "Weather Data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Wall Data(w.dat)", "W", "Wall Data file", GH_ParamAccess.item, "w.dat");
            pManager.AddTextParameter("Building Data(b.dat)", "B", "Building Data file", GH_ParamAccess.item, "b.dat");
            pManager.AddTextParameter("Room Data(r.dat)", "R", "Room Data file", GH_ParamAccess.item, "r.dat");
            pManager.AddTextParameter("Ventilation(a.dat)", "A", "Ventilation data file", GH_ParamAccess.item, "a.dat");
            pManager.AddTextParameter("Schedule(s.dat)", "S", "Schedule data file", GH_ParamAccess.item, "s.dat");
            pManager.AddIntegerParameter("Year", "Y", "Year", GH_ParamAccess.item, 2003);
            pManager.AddIntegerParameter("Start Month", "SM", "Start Month", GH_ParamAccess.item, 7);
            pManager.AddIntegerParameter("Start Day", "SD", "Start Day", GH_ParamAccess.item, 20);
            pManager.AddIntegerParameter("Days", "D", "Days", GH_ParamAccess.item, 7);
            pManager.AddIntegerParameter("Pre Days", "PD", "Pre Days", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("HAM Calculation", "M", "The calculation mode for the HAM", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Latitude", "Lat", "Latitude [deg]", GH_ParamAccess.item, 33.607);
            pManager.AddNumberParameter("Longitude", "Lng", "Longitude [deg]", GH_ParamAccess.item, 130.418);
            pManager.AddNumberParameter("Building Direction", "BD", "Building Direction [deg]", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Ground Solar Absorptance", "GSA", "Ground Solar Absorptance [-]", GH_ParamAccess.item, 0.90);
            pManager.AddNumberParameter("Ground Longwave Emissivity", "GLE", "Ground Longwave Emissivity [-]", GH_ParamAccess.item, 0.90);
            pManager.AddNumberParameter("Time step", "TS", "Time step [secs]", GH_ParamAccess.item, 3600);
            pManager.AddNumberParameter("Inside Heat Transfer Coefficient", "IHTC", "Inside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item, 4.00);
            pManager.AddNumberParameter("Outside Heat Transfer Coefficient", "OHTC", "Outside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item, 18.00);
            pManager.AddNumberParameter("Inside Radiation Transfer Coefficient", "IRTC", "Inside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item, 5.00);
            pManager.AddNumberParameter("Outside Radiation Transfer Coefficient", "ORTC", "Outside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item, 5.00);

            // すべてのパラメータをオプションとして登録
            for (int index = 0; index < pManager.ParamCount; index++)
            {
                // If inputs were not optional, Grasshopper would skip solving when an input lacks
                // data and show its own warning. Making every input optional leaves that decision
                // to SolveInstance, which either returns silently or reports its own error.
                pManager[index].Optional = true;
            }
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Index 0 is the only output, filled by DA.SetData(0, ...) at the end of
            // SolveInstance. It stays empty whenever any check stops the solve.
            pManager.AddTextParameter("Info", "I", "Output t.dat file as text.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Grasshopper calls this before the SolveInstance calls of each solution, so the flag
        /// starts every solution as false.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            alreadyExecuted = false; // Flag reset before component execution
        }
        private string GetFileNameFromPath(string path)
        {
            // Keeps only the final name part, so a path such as C:\data\w.dat becomes w.dat.
            return Path.GetFileName(path); // Using System.IO.Path.GetFileName
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve data inputted and store
        /// data for output.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A single counter shared by every read below. Each read advances it, even one whose
            // result is ignored, so later reads stay aligned with the registration order.
            int index = 0;

            bool run = false;
            // Run has no default value, so an unconnected Run makes GetData return false and the
            // solve ends here with no message.
            if (!DA.GetData<bool>(index++, ref run))
            {
                return;
            }
            string therb_path = "";
            // The return value is ignored. A missing THERB path does not stop the solve, but index
            // still moves past it.
            DA.GetData<string>(index++, ref therb_path);
            string startup_path = "t.dat";
            // The input has the default t.dat, so GetData normally succeeds and the path is
            // adjusted. If GetData fails, the unadjusted t.dat stays, and StreamWriter resolves it
            // against the process's current directory.
            if (DA.GetData<string>(index++, ref startup_path))
            {
                startup_path = FileUtil.AdjustFilePath(this, startup_path, ".dat"); // 絶対パスか、.gh ファイルからの相対パス
            }

            string output_path = "";
            // The output path is never adjusted or checked for existence. Only its file name is
            // written into the startup text.
            if (!DA.GetData<string>(index++, ref output_path))
            {
                return;
            }
            string weather_path = "";
            if (!DA.GetData<string>(index++, ref weather_path))
            {
                // Weather Data is the one data file without a default name, so leaving it
                // unconnected is reported as an error instead of returning silently.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No weather data has been specified.");
                return;
            }
            weather_path = FileUtil.AdjustFilePath(this, weather_path, ".dat"); // 絶対パスか、.gh ファイルからの相対パス
            if (weather_path == null) // If we failed to recognize the file path entered,
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "An empty string has been specified as the weather data file path.");
                return;
            }
            // The path is checked right after adjustment, so a bad weather path is reported before
            // any later input is read.
            if (!File.Exists(weather_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The specified weather data file does not exist.");
                return;
            }
            string wall_path = "";
            if (!DA.GetData<string>(index++, ref wall_path))
            {
                return;
            }
            // Unlike the weather path, there is no null check here. File.Exists returns false for
            // null, so an unresolved path is reported below as a missing file.
            wall_path = FileUtil.AdjustFilePath(this, wall_path, ".dat");
            if (!File.Exists(wall_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Wall Data file(w.dat) does not exist.");
                return;
            }
            string building_path = "";
            if (!DA.GetData<string>(index++, ref building_path))
            {
                return;
            }
            // Resolved and checked the same way as the wall file.
            building_path = FileUtil.AdjustFilePath(this, building_path, ".dat");
            if (!File.Exists(building_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building Data file(b.dat) does not exist.");
                return;
            }
            string room_path = "";
            if (!DA.GetData<string>(index++, ref room_path))
            {
                return;
            }
            // Resolved and checked the same way as the wall file.
            room_path = FileUtil.AdjustFilePath(this, room_path, ".dat");
            if (!File.Exists(room_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room Data file(r.dat) does not exist.");
                return;
            }
            string ventilation_path = "";
            if (!DA.GetData<string>(index++, ref ventilation_path))
            {
                return;
            }
            // Resolved and checked the same way as the wall file.
            ventilation_path = FileUtil.AdjustFilePath(this, ventilation_path, ".dat");
            if (!File.Exists(ventilation_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ventilation data file(a.dat) does not exist.");
                return;
            }
            string schedule_path = "";
            if (!DA.GetData<string>(index++, ref schedule_path))
            {
                return;
            }
            // Resolved and checked the same way as the wall file.
            schedule_path = FileUtil.AdjustFilePath(this, schedule_path, ".dat");
            if (!File.Exists(schedule_path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Schedule data file(s.dat) does not exist.");
                return;
            }
            int year = 0;
            if (!DA.GetData<int>(index++, ref year))
            {
                return;
            }
            // This check also protects DateTime.DaysInMonth below, which throws for years below 1.
            if (year <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Year must be greater than 0.");
                return;
            }
            int start_month = 0;
            if (!DA.GetData<int>(index++, ref start_month))
            {
                return;
            }
            // The month is checked before the day because DaysInMonth throws for a month outside 1
            // to 12.
            if (start_month < 1 || 12 < start_month)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start Month must be between 1 and 12.");
                return;
            }
            int start_day = 0;
            if (!DA.GetData<int>(index++, ref start_day))
            {
                return;
            }
            // The upper limit depends on year and month. For example, 2024 and month 2 give 29, so
            // day 30 is rejected, while 2003 and month 7 give 31, so the default day 20 passes.
            if (start_day < 1 || DateTime.DaysInMonth(year, start_month) < start_day)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start Day must be between 1 and the number of days in the specified month.");
                return;
            }
            int days = 0;
            if (!DA.GetData<int>(index++, ref days))
            {
                return;
            }
            // At least one calculated day is required.
            if (days <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Days must be greater than 0.");
                return;
            }
            int pre_days = 0;
            if (!DA.GetData<int>(index++, ref pre_days))
            {
                return;
            }
            // Zero pre-calculation days is allowed; only negative values are rejected.
            if (pre_days < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Pre Days must be greater than or equal to 0.");
                return;
            }
            int ham_calc_mode = 0;
            if (!DA.GetData<int>(index++, ref ham_calc_mode))
            {
                return;
            }
            // Only the three modes 0, 1 and 2 are accepted. The message lists what each one means.
            if (ham_calc_mode < 0 || 2 < ham_calc_mode)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "HAM Calculation mode must be between 0 and 2.（0: sensible only, 1: HAM calc/Off, 2: HAM calc/On)");
                return;
            }
            double lat = 0.0;
            if (!DA.GetData<double>(index++, ref lat))
            {
                return;
            }
            // Both bounds are inclusive, so exactly -90 or 90 passes.
            if (lat < -90 || 90 < lat)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Latitude must be between -90 and 90.");
                return;
            }
            double lng = 0.0;
            if (!DA.GetData<double>(index++, ref lng))
            {
                return;
            }
            // Both bounds are inclusive, so exactly -180 or 180 passes.
            if (lng < -180 || 180 < lng)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Longitude must be between -180 and 180.");
                return;
            }
            double building_direction = 0.0;
            if (!DA.GetData<double>(index++, ref building_direction))
            {
                return;
            }
            // Directions of a full turn either way, -360 to 360, are accepted without being
            // normalized.
            if (building_direction < -360 || 360 < building_direction)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building Direction must be between -360 and 360.");
                return;
            }
            double ground_solar_absorptance = 0.0;
            if (!DA.GetData<double>(index++, ref ground_solar_absorptance))
            {
                return;
            }
            // Absorptance is a fraction, and both 0 and 1 are allowed.
            if (ground_solar_absorptance < 0 || 1 < ground_solar_absorptance)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ground Solar Absorptance must be between 0 and 1.");
                return;
            }
            double ground_longwave_emissivity = 0.0;
            if (!DA.GetData<double>(index++, ref ground_longwave_emissivity))
            {
                return;
            }
            // Emissivity is a fraction, and both 0 and 1 are allowed.
            if (ground_longwave_emissivity < 0 || 1 < ground_longwave_emissivity)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ground Longwave Emissivity must be between 0 and 1.");
                return;
            }
            double time_step = 0.0;
            if (!DA.GetData<double>(index++, ref time_step))
            {
                return;
            }
            // Zero is rejected here before it can be used as the divisor of the modulo below.
            if (time_step <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time step must be greater than 0.");
                return;
            }
            // The step must leave no remainder when dividing the seconds in one hour. Against an
            // hour of 3600 seconds, 900 leaves 0 and passes, while 700 leaves 100 and fails.
            if (THERB.Utils.Constants.Time.SecondsPerHour % time_step != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time step must be a multiple of 60 and divide 3600.");
                return;
            }
            double inside_heat_transfer_coefficient = 0.0;
            if (!DA.GetData<double>(index++, ref inside_heat_transfer_coefficient))
            {
                return;
            }
            // Zero is accepted for both convective coefficients, while both radiation coefficients
            // below must be strictly positive.
            if (inside_heat_transfer_coefficient < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inside Heat Transfer Coefficient must be greater then or equal to 0.");
                return;
            }
            double outside_heat_transfer_coefficient = 0.0;
            if (!DA.GetData<double>(index++, ref outside_heat_transfer_coefficient))
            {
                return;
            }
            // Same rule as the inside coefficient: zero or more.
            if (outside_heat_transfer_coefficient < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Outside Heat Transfer Coefficient must be greater than or equal to 0.");
                return;
            }
            double inside_radiation_transfer_coefficient = 0.0;
            if (!DA.GetData<double>(index++, ref inside_radiation_transfer_coefficient))
            {
                return;
            }
            // Strictly positive, so exactly 0 is rejected.
            if (inside_radiation_transfer_coefficient <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inside Radiation Transfer Coefficient must be greater than 0.");
                return;
            }
            double outside_radiation_transfer_coefficient = 0.0;
            if (!DA.GetData<double>(index++, ref outside_radiation_transfer_coefficient))
            {
                return;
            }
            // Strictly positive, so exactly 0 is rejected.
            if (outside_radiation_transfer_coefficient <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Outside Radiation Transfer Coefficient must be greater than 0.");
                return;
            }

            // The six data-file paths are gathered in the same order as the inputs, so any missing
            // ones are listed in that order.
            List<string> file_paths = new List<string>();
            file_paths.Add(weather_path);
            file_paths.Add(wall_path);
            file_paths.Add(building_path);
            file_paths.Add(room_path);
            file_paths.Add(ventilation_path);
            file_paths.Add(schedule_path);

            string msg = "";
            int file_count = 0;
            foreach (var file_path in file_paths)
            {
                if (File.Exists(file_path) == false)
                {
                    // Each missing path is added on its own line. With two missing files, msg
                    // becomes a newline, the first path, a newline and the second path.
                    msg += "\n" + file_path;
                    file_count++;
                }
            }
            if (0 < file_count)
            {
                // The heading is singular for one missing file and plural for more, and the
                // collected path lines follow it.
                if (file_count == 1)
                {
                    msg = "The specified file does not exist" + msg;
                }
                else
                {
                    msg = "The specified files do not exist" + msg;
                }
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                return;
            }
            // The license is checked only after all inputs have passed. An expired license adds
            // its error and returns false, so nothing is written and the output stays empty; a
            // license close to expiry adds a warning but still continues.
            if (this.CheckAndReportLicense(LicenseConfig.ExpiryDate))
            {
                StringBuilder sb = new StringBuilder();
                // The text is a sequence of sections, each opened by a separator line, followed by
                // label lines of the form label, a dash, then a value padded to a fixed width.
                sb.AppendLine("\\------------------\\ ----------------- \\（入出力データ）");
                // Only file names are written, with their directories removed. For example, a
                // weather path of D:\run\weather.dat is written as weather.dat.
                sb.AppendLine($"出 力  データ -      {System.IO.Path.GetFileName(output_path)}");
                sb.AppendLine($"気 象  データ -      {System.IO.Path.GetFileName(weather_path)}");
                sb.AppendLine($"壁 体  データ -      {System.IO.Path.GetFileName(wall_path)}");
                sb.AppendLine($"建 物  データ -      {System.IO.Path.GetFileName(building_path)}");
                sb.AppendLine($"  室   データ -      {System.IO.Path.GetFileName(room_path)}");
                sb.AppendLine($"室換気 データ -      {System.IO.Path.GetFileName(ventilation_path)}");
                sb.AppendLine($"ｽｹｼﾞｭｰﾙ データ-      {System.IO.Path.GetFileName(schedule_path)}");
                sb.AppendLine("\\------------------\\ -------i（計算日）");
                // PadLeft(7) right-aligns the integer in seven characters, so 2003 becomes three
                // spaces followed by 2003. A value wider than seven characters is not cut.
                sb.AppendLine($"計算年             - {year.ToString().PadLeft(7)}");
                sb.AppendLine($"計算開始月         - {start_month.ToString().PadLeft(7)}");
                sb.AppendLine($"計算開始日         - {start_day.ToString().PadLeft(7)}");
                sb.AppendLine($"計算日数           - {days.ToString().PadLeft(7)}");
                sb.AppendLine($"予備計算日数       - {pre_days.ToString().PadLeft(7)}");
                sb.AppendLine("\\------------------\\ -------i（0：無し，1：簡易（吸放湿無し）2：詳細（吸放湿有り）");
                // The mode is written as its bare number 0, 1 or 2 under the header line that
                // names the choices.
                sb.AppendLine($"湿度計算の有無     - {ham_calc_mode.ToString().PadLeft(7)}");
                sb.AppendLine("\\------------------\\ ---.-- - \\（計算地域等の基本データ）");
                // InvariantCulture keeps a period as the decimal mark under any user locale. The
                // pattern 0.0## gives one to three decimals: 33.607 stays 33.607, and 0 becomes
                // 0.0, padded to six characters as three spaces and 0.0.
                sb.AppendLine($"緯度(°)           - {lat.ToString("0.0##", CultureInfo.InvariantCulture).PadLeft(6)}");
                sb.AppendLine($"経度(°)           - {lng.ToString("0.0##", CultureInfo.InvariantCulture).PadLeft(6)}");
                // Same format, padded to five characters. The default 0 is written as two spaces
                // followed by 0.0, and 0.9 is written as two spaces followed by 0.9.
                sb.AppendLine($"建物方位角(°)     - {building_direction.ToString("0.0##", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine($"地表面日射吸収率   - {ground_solar_absorptance.ToString("0.0##", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine($"地表面長波放射率   - {ground_longwave_emissivity.ToString("0.0##", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine("\\------------------\\ -----.- \\（計算時間間隔）");
                // No format pattern is used, so 3600 is written as 3600 padded to five characters
                // with one leading space. A fractional step would show its decimals.
                sb.AppendLine($"計算時間間隔(secs) - {time_step.ToString(CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine("\\------------------\\ ---.-- - \\（0：毎時計算，W / m2K）");
                // The pattern 0.0# gives one or two decimals: 4 becomes 4.0, padded to five
                // characters with two leading spaces, and 18 becomes 18.0 with one leading space.
                sb.AppendLine($"対流熱伝達率inside - {inside_heat_transfer_coefficient.ToString("0.0#", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine($"           outside - {outside_heat_transfer_coefficient.ToString("0.0#", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine($"放射熱伝達率inside - {inside_radiation_transfer_coefficient.ToString("0.0#", CultureInfo.InvariantCulture).PadLeft(5)}");
                sb.AppendLine($"           outside - {outside_radiation_transfer_coefficient.ToString("0.0#", CultureInfo.InvariantCulture).PadLeft(5)}");

                // The false argument overwrites any existing file at startup_path. Shift_JIS is
                // used to encode the Japanese labels, and the using block closes and flushes the
                // file before the output is set.
                using (StreamWriter sw = new StreamWriter(startup_path, false, Encoding.GetEncoding("shift_jis")))
                {
                    sw.Write(sb.ToString());
                }
                // The output carries exactly the text that was written to the file.
                DA.SetData(0, sb.ToString());
            }
        }

        /// <summary>
        /// Exposure 
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Bitmap taken from the project's embedded resources.
                return Properties.Resources.t_dat_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // A new Guid object is built on each call, but always from the same string, so the
            // component's identity stays fixed across sessions and saved files.
            get { return new Guid("9C86C2DA-AA59-47AB-BA91-BCAA3B572088"); }
        }
    }
}
