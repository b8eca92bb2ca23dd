/*
 * Collects THERB startup settings through a Grasshopper component, checks each value, writes them
 * to a startup .dat file and can then run the THERB executable on that file. SolveInstance reads
 * the inputs by index in the same order they are registered, stops at the first hard error and
 * copies each accepted value onto one StartupData object. After a license check, StartFileWriter
 * writes that object to the startup file and the result goes to the single Info output. If Run is
 * true and an executable path was given, the program starts on a background task, guarded by a
 * flag shared with that task, and any failure is written to a log file by LogProcessError.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using THERB;
using THERB.FileWriter;
using THERB.Startup;
using THERB.Utils.Licensing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using THERB_UI.Utils;

namespace THERB_UI
{
    /// <summary>
    /// Grasshopper component whose inputs, fixed in RegisterInputParams, are read back by position
    /// in SolveInstance, so both lists must change together.
    /// </summary>
    public class THERBComponent_v3 : GH_Component
    {
        /// <summary>
        /// Set on the UI thread before a run starts and cleared by the background task when it
        /// ends; volatile makes the change written on one thread visible when the other thread
        /// reads it.
        /// </summary>
        private volatile bool _isProcessRunning = false;

        /// <summary>
        /// Initializes a new instance of the THERBComponent_v3 class.
        /// </summary>
        public THERBComponent_v3()
          : base(
                  name: "THERB Startup Data File Writer",
                  nickname: "TSDFW",
                  description: "Exports a THERB Startup data(start.dat) file.",
                  "THERB", "File")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The order of these registrations defines the input indices 0 to 29 that
            // SolveInstance reads with its running counter, so inserting or moving a parameter
            // shifts every later read.
            pManager.AddBooleanParameter("Run", "R", "Run THERB", GH_ParamAccess.item);
            pManager.AddTextParameter("THERB path", "P", "Path to THERB program", GH_ParamAccess.item);

            // Only the path is taken here; this is the file the component writes, so its existence
            // is never checked.
            pManager.AddTextParameter("THERB startup file", "T", "THERB startup file.", GH_ParamAccess.item);

            // Stored in the startup data for THERB to use; it is not checked for existence.
            pManager.AddTextParameter("Output file", "O", "Output file", GH_ParamAccess.item);
            pManager.AddTextParameter("Weather Data file", "WD", "Weather Data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Wall Data file", "W", "Wall Data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Building Data file", "B", "Building Data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Room Data file", "R", "Room Data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Schedule Data file", "S", "Schedule data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Ventilation Data file", "A", "Ventilation data file", GH_ParamAccess.item);
            pManager.AddTextParameter("Output Settings file", "OS", "Output Settings file", GH_ParamAccess.item);

            // The calculation period inputs, read in order as year, month, day, calculation days
            // and pre-calculation days.
            pManager.AddIntegerParameter("Year", "Y", "Year", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Start Month", "SM", "Start Month", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Start Day", "SD", "Start Day", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Calc Days", "D", "Calc Days", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Pre Calc Days", "PD", "Pre Calc Days", GH_ParamAccess.item);
            // Optional input; when it is connected, SolveInstance only warns and still uses the
            // value.
            pManager.AddIntegerParameter("HAM Calculation", "M", "The calculation mode for the HAM", GH_ParamAccess.item);

            // Site and ground inputs that follow; each is range-checked in SolveInstance before it
            // is stored.
            pManager.AddNumberParameter("Latitude", "Lat", "Latitude [deg]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Longitude", "Lng", "Longitude [deg]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Meridian Longitude", "MdLng", "Meridian Longitude [deg]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Building Direction", "BD", "Building Direction [deg]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ground Solar Absorptance", "GSA", "Ground Solar Absorptance [-]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ground Longwave Emissivity", "GLE", "Ground Longwave Emissivity [-]", GH_ParamAccess.item);
            // Integer seconds; SolveInstance accepts only values that divide one hour evenly.
            pManager.AddIntegerParameter("Time interval", "TI", "Time step [sec]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Initial Temperature", "IT", "Initial Temperature [C]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Initial Relative Humidity", "IH", "Initial Relative Humidity [%]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Inside Heat Transfer Coefficient", "IHTC", "Inside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Outside Heat Transfer Coefficient", "OHTC", "Outside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Inside Radiation Transfer Coefficient", "IRTC", "Inside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
            pManager.AddNumberParameter("Outside Radiation Transfer Coefficient", "ORTC", "Outside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item);

            // The Optional flags are set by a counter that must walk the parameters in
            // registration order; there are ten lines in this first group and twenty in the
            // second, thirty in all.
            int iPM = 0;
            // Run and the program path are optional, so the file can be written without running
            // THERB.
            pManager[iPM++].Optional = true; // Run
            pManager[iPM++].Optional = true; // Path
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;

            // This second group starts at index 10, the output settings file, and runs to index
            // 29, the outside radiation coefficient.
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            // Index 16 is the HAM calculation mode, the only optional input in this second group.
            pManager[iPM++].Optional = true; // HAM Calculation
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;
            pManager[iPM++].Optional = false;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output index 0, which SolveInstance fills with the value returned by
            // StartFileWriter.WriteToFile.
            pManager.AddTextParameter("Info", "I", "Output t.dat file as text.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Every accepted value below is copied onto this object, and only this object is
            // handed to the writer at the end.
            var startupData = new StartupData(ProductType.THERB_Mac);

            // Running input index; each GetData call uses and then increments it, so every read
            // must happen even on the optional inputs for the later indices to line up.
            int iGD = 0;
            bool run = false;
            // If Run is not connected, run stays false and the file is written without starting
            // THERB.
            DA.GetData(iGD++, ref run);

            // --- Program file path ---
            string exepath = "";
            string exefile = "";
            // The path is optional; when it is missing, exefile stays empty and the run step at
            // the end is skipped even if Run is true.
            if (DA.GetData(iGD++, ref exepath))
            {
                // The adjusted path, not the raw input, is what is checked, launched and logged
                // later.
                exefile = FileUtil.AdjustFilePath(this, exepath, ".exe");
                // A bad program path stops the whole solve, so no startup file is written either.
                if (!File.Exists(exefile))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified executable file '{Path.GetFileName(exepath)}' does not exist.");
                    return;
                }
            }

            string? startupFile = "";
            // Missing startup file is fatal because it is the destination of the write.
            if (!DA.GetData(iGD++, ref startupFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No THERB Startup file has been specified.");
                return;
            }

            // --- Adjust the startup file path ---
            startupFile = FileUtil.AdjustFilePath(this, startupFile, ".dat");

            // --- Get output file ---
            string? outputFile = "";
            if (!DA.GetData(iGD++, ref outputFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Output file has been specified.");
                return;
            }

            // The adjusted output path is only stored; whether it exists does not matter here.
            outputFile = FileUtil.AdjustFilePath(this, outputFile, ".csv");
            startupData.OutputFileName = outputFile;

            // --- Get weather data file ----
            string? weatherDataFile = "";
            if (!DA.GetData(iGD++, ref weatherDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Weather data has been specified.");
                return;
            }

            // Shared by all the .dat inputs below, which each follow the same steps: read, adjust
            // the extension, check that the file exists and store the adjusted path.
            var datExtension = ".dat";
            weatherDataFile = FileUtil.AdjustFilePath(this, weatherDataFile, datExtension);
            // Missing input files stop the solve before anything is written, so THERB is never
            // started with a reference to a file that does not exist.
            if (!File.Exists(weatherDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified weather data file '{Path.GetFileName(weatherDataFile)}' does not exist.");
                return;
            }

            startupData.WeatherDataFile = weatherDataFile;


            // --- Get wall data file ----
            string? wallDataFile = "";
            // Wall, building, room, schedule, ventilation and output settings files all go into
            // StartupData.DataFiles and use the same pattern as the weather file.
            if (!DA.GetData(iGD++, ref wallDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Wall data file has been specified.");
                return;
            }

            wallDataFile = FileUtil.AdjustFilePath(this, wallDataFile, datExtension);
            if (!File.Exists(wallDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified wall data file '{Path.GetFileName(wallDataFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.WallFile = wallDataFile;

            // --- Get building data file ----
            string? buildingDataFile = "";
            if (!DA.GetData(iGD++, ref buildingDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Building data file has been specified.");
                return;
            }

            buildingDataFile = FileUtil.AdjustFilePath(this, buildingDataFile, datExtension);
            if (!File.Exists(buildingDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Building Data file '{Path.GetFileName(buildingDataFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.BuildingFile = buildingDataFile;

            // --- Get room data file ----
            string? roomDataFile = "";
            if (!DA.GetData(iGD++, ref roomDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Room data file has been specified.");
                return;
            }

            roomDataFile = FileUtil.AdjustFilePath(this, roomDataFile, datExtension);
            if (!File.Exists(roomDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room Data file '{Path.GetFileName(roomDataFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.RoomFile = roomDataFile;

            // --- Get schedule data file ----
            string? scheduleDataFile = "";
            if (!DA.GetData(iGD++, ref scheduleDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Schedule data file has been specified.");
                return;
            }

            scheduleDataFile = FileUtil.AdjustFilePath(this, scheduleDataFile, datExtension);
            if (!File.Exists(scheduleDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Schedule data file '{Path.GetFileName(scheduleDataFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.ScheduleFile = scheduleDataFile;

            // --- Get ventilation data file ----
            string? ventilationDataFile = "";
            if (!DA.GetData(iGD++, ref ventilationDataFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Ventilation data file has been specified.");
                return;
            }

            ventilationDataFile = FileUtil.AdjustFilePath(this, ventilationDataFile, datExtension);
            if (!File.Exists(ventilationDataFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Ventilation data file '{Path.GetFileName(ventilationDataFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.VentilationFile = ventilationDataFile;

            // --- Get output settings data file ----
            string? outputSettingsFile = "";
            if (!DA.GetData(iGD++, ref outputSettingsFile))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Output settings data file has been specified.");
                return;
            }

            outputSettingsFile = FileUtil.AdjustFilePath(this, outputSettingsFile, datExtension);
            if (!File.Exists(outputSettingsFile))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Output Settings file '{Path.GetFileName(outputSettingsFile)}' does not exist.");
                return;
            }

            startupData.DataFiles.OutputSettingsFile = outputSettingsFile;

            // ---------------------------------------------------------------------------------------------
            // --- Add in the calculation period ---

            var year = 0;
            // Year has no range check of its own, but DateTime.DaysInMonth and the DateTime
            // constructor below accept only years 1 to 9999.
            if (!DA.GetData(iGD++, ref year))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No calculation start year has been specified.");
                return;
            }

            var month = 1;
            if (!DA.GetData(iGD++, ref month))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No calculation start month has been specified.");
                return;
            }

            // Checked before the day because DaysInMonth needs a valid month.
            if (month < 1 || month > 12)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Start Month must be between 1 and 12.");
                return;
            }

            var day = 1;
            if (!DA.GetData(iGD++, ref day))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No calculation start day has been specified.");
                return;
            }
            // The upper bound depends on year and month; for example month 2 gives 28 in 2023 and
            // 29 in 2024, so day 29 fails for the first and passes for the second.
            if (day < 1 || day > DateTime.DaysInMonth(year, month))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Start Day must be between 1 and the number of days in the specified month.");
                return;
            }

            // Year, month and day are stored only as this combined date, not as separate fields.
            startupData.StartDate = new DateTime(year, month, day);


            var calcDays = 3;
            if (!DA.GetData(iGD++, ref calcDays))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No calculation days has been specified.");
                return;
            }

            // At least one calculation day is required, so zero and negative values are rejected.
            if (calcDays <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Days must be greater than 0.");
                return;
            }

            startupData.CalculationDays = calcDays;

            var precalcDays = 5;
            if (!DA.GetData(iGD++, ref precalcDays))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Pre Calculation days has been specified.");
                return;
            }

            // Unlike the calculation days, zero pre-calculation days are accepted.
            if (precalcDays < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Pre Calculation Days must be greater than or equal to 0.");
                return;
            }

            startupData.PreCalculationDays = precalcDays;


            // --- Get HAM calc mode ----
            var calc_mode = 0;
            // Reading the input still moves the index on; when a value is present the component
            // only warns, and the value read, or 0 if none is read, is still cast to
            // HumidityCalculationMode and stored.
            if (DA.GetData(iGD++, ref calc_mode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The HAM Calculation mode cannot be specified in this product.");
            }
            // The cast does not check the number, so any integer becomes a HumidityCalculationMode
            // value.
            startupData.HumidityMode = (HumidityCalculationMode)calc_mode;

            // --- Get latitude value ---
            var latitude = 0.0;
            if (!DA.GetData(iGD++, ref latitude))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Site Latitude has been specified.");
            else if (latitude < -90 || latitude > 90)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Latitude must be between -90 and 90.");
                return;
            }
            // The limits checked above are inclusive, so exactly -90 and 90 pass.
            startupData.BuildingLocation.SiteLatitude = latitude;

            // --- Get longitude value ---
            var longitude = 0.0;
            if (!DA.GetData(iGD++, ref longitude))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Site Longitude has been specified.");
            else if (longitude < -180 || longitude > 180)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Longitude must be between -180 and 180.");
                return;
            }
            startupData.BuildingLocation.SiteLongitude = longitude;

            // --- Get meridian longitude value ---
            var meridianLongitude = 0.0;
            if (!DA.GetData(iGD++, ref meridianLongitude))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Meridian Longitude has been specified.");
            else if (meridianLongitude < -180 || meridianLongitude > 180)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Meridian Longitude must be between -180 and 180.");
                return;
            }
            // Meridian longitude uses the same inclusive -180 to 180 limits as the site longitude.
            startupData.BuildingLocation.MeridianLongitude = meridianLongitude;

            // --- Get building direction value ---
            var buildingDirection = 0.0;
            if (!DA.GetData(iGD++, ref buildingDirection))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Building Orientation has been specified.");
                return;
            }

            // Both ends are inclusive, so a full turn either way, -360 or 360, is accepted as
            // given.
            if (buildingDirection < -360 || buildingDirection > 360)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Building Direction must be between -360 and 360.");
                return;
            }
            startupData.BuildingLocation.Orientation = buildingDirection;

            // --- Ground solar absorptance value
            var gsa = 0.0;
            if (!DA.GetData(iGD++, ref gsa))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Ground Solar Absorptance has been specified.");
                return;
            }

            // Absorptance is a fraction; 0 and 1 themselves are allowed.
            if (gsa < 0 || gsa > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Ground Solar Absorptance must be between 0 and 1.");
                return;
            }

            startupData.GroundSurface.SolarAbsorptance = gsa;


            // --- Ground longwave emissivity value
            var gle = 0.0;
            if (!DA.GetData(iGD++, ref gle))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Ground Longwave Emissivity has been specified.");
                return;
            }

            // Same inclusive 0 to 1 rule as the absorptance.
            if (gle < 0 || gle > 1.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Ground Longwave Emissivity must be between 0 and 1.");
                return;
            }

            startupData.GroundSurface.LongwaveEmissivity = gle;

            // --- Time step [sec] ----
            var timeStep = default(int);
            if (!DA.GetData(iGD++, ref timeStep))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Time interval has been specified.");
                return;
            }

            // Checked before the modulo below, which would fail with a divide-by-zero for 0.
            if (timeStep <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Time step must be greater than 0.");
                return;
            }

            // The step must divide the number of seconds in an hour; for example 600 gives 3600 %
            // 600 = 0 and is accepted, while 700 gives 3600 % 700 = 100 and is rejected.
            if (THERB.Utils.Constants.Time.SecondsPerHour % timeStep != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Time step must be a multiple of 60 and divide 3600.");
                return;
            }
            startupData.TimeInterval = timeStep;

            // --- Initial Temperature ----
            var initialTemperature = default(double);
            if (!DA.GetData(iGD++, ref initialTemperature))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Initial Temperature has been specified.");
                return;
            }

            // The comparison is strict, so a value equal to absolute zero is rejected as well.
            if (initialTemperature <= PhysicalConstants.AbsoluteZeroCelsius)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Initial Temperature must be greater than {PhysicalConstants.AbsoluteZeroCelsius} C");
                return;
            }

            startupData.InitialTemperature = initialTemperature;


            // --- Initial Relative Humidity [0 to 100%] ----
            var initHumidity = 50.0;
            // If the read fails, the default of 50 set above is what is stored; if it succeeds,
            // the value must lie between 0 and 100 inclusive.
            if (DA.GetData(iGD++, ref initHumidity))
            {
                if (initHumidity < 0 || initHumidity > 100)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Initial Relative Humidity must be between 0 and 100.");
                    return;
                }
            }
            startupData.InitialRelativeHumidity = initHumidity;

            // --- Inside Heat Transfer Coefficient ----
            var hConInside = 0.0;
            if (!DA.GetData(iGD++, ref hConInside))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Inside Heat Transfer Coefficient has been specified.");
            }
            else if (hConInside < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Inside Heat Transfer Coefficient must be greater then or equal to 0.");
                return;
            }

            // Convective coefficients may be zero, while the radiative ones below must be strictly
            // positive.
            startupData.ConvectiveHeatTransfer.Inside = hConInside;

            // --- Outside Heat Transfer Coefficient ----
            var hConOutside = 0.0;
            if (!DA.GetData(iGD++, ref hConOutside))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Outside Heat Transfer Coefficient has been specified.");
                return;
            }

            if (hConOutside < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Outside Heat Transfer Coefficient must be greater than or equal to 0.");
                return;
            }

            startupData.ConvectiveHeatTransfer.Outside = hConOutside;

            // --- Inside Radiation Heat Transfer Coefficient ----
            var hRadInside = 0.0;
            if (!DA.GetData(iGD++, ref hRadInside))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Inside Radiation Transfer Coefficient has been specified.");
                return;
            }

            // Zero is rejected here, unlike the convective coefficients above.
            if (hRadInside <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Inside Radiation Transfer Coefficient must be greater than 0.");
                return;
            }


            startupData.RadiativeHeatTransfer.Inside = hRadInside;

            // --- Outside Radiation Heat Transfer Coefficient ----
            var hRadOutside = 0.0;
            if (!DA.GetData(iGD++, ref hRadOutside))
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No Outside Radiation Transfer Coefficient has been specified.");
                return;
            }

            if (hRadOutside <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Outside Radiation Transfer Coefficient must be greater than 0.");
                return;
            }

            startupData.RadiativeHeatTransfer.Outside = hRadOutside;

            // --- License check before writing the startup file ---
            if (!GrasshopperLicenseExtensions.CheckAndReportLicense(
                    this,
                    LicenseConfig.ExpiryDate,         // Expiration date
                    warningDays: 30                      // Pre-expiry warning
                ))
            {
                // A failed license check ends the solve before the writer runs, so no startup file
                // is written and THERB is not started.
                return;
            }

            // Reached only after every required check passed; the file is written before any run
            // so the executable reads the values from this solve.
            var result = new StartFileWriter().WriteToFile(startupData, startupFile);
            // The writer's return value becomes the Info output at index 0.
            DA.SetData(0, result);

            // --- Run THERB if requested  ---
            if (run && !string.IsNullOrEmpty(exefile))
            {
                // A second run request while one is in progress only adds a remark; the startup
                // file has already been rewritten above.
                if (_isProcessRunning)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "THERB process is already running.");
                    return;
                }

                try
                {
                    // Set before the splash callback so a solve that starts while the task is
                    // still running sees the flag.
                    _isProcessRunning = true;

                    // Show the splash window and execute the process asynchronously
                    SplashWindow.ShowSplash(() =>
                    {
                        // Run the process asynchronously
                        Task.Run(() =>
                        {
                            try
                            {
                                // The startup file is quoted so a path with spaces reaches the
                                // program as one argument, and the program runs in its own folder.
                                var startInfo = new ProcessStartInfo()
                                {
                                    FileName = exefile,
                                    Arguments = $"\"{startupFile}\"",
                                    WorkingDirectory = Path.GetDirectoryName(exefile), // Set the working directory
                                    UseShellExecute = true,
                                    CreateNoWindow = false,
                                    WindowStyle = ProcessWindowStyle.Normal
                                };

                                // With shell execution Process.Start can return null, in which
                                // case nothing is awaited and no error is raised.
                                var process = Process.Start(startInfo);

                                // Wait for process completion
                                if (process != null)
                                {
                                    // Blocks only the background task, so Rhino's UI stays
                                    // responsive while THERB runs.
                                    process.WaitForExit();

                                    // Check if the process was successful
                                    if (process.ExitCode != 0)
                                    {
                                        // A nonzero exit code is turned into an exception so it
                                        // reaches the same logging path as a failed start.
                                        throw new Exception($"THERB process exited with error code: {process.ExitCode}");
                                    }
                                }
                            }
                            catch (Exception processEx)
                            {
                                // Log the error on the main thread
                                Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                                {
                                    // Marshalled to the UI thread because LogProcessError adds
                                    // runtime messages to the component and starts Notepad.
                                    LogProcessError(processEx, exefile, startupFile);
                                }));
                            }
                            finally
                            {
                                // Runs whether the process succeeded, failed or never started, so
                                // the next Run request is accepted.
                                _isProcessRunning = false;
                            }
                        });
                    });
                }
                catch (Exception ex)
                {
                    // Handles exceptions thrown by ShowSplash itself; the flag is reset here
                    // because the task that would clear it may never have started.
                    _isProcessRunning = false;
                    LogProcessError(ex, exefile, startupFile);
                }
            }
        }

        // Helper method to get just the filename from a path
        private string GetFileNameFromPath(string path)
        {
            return Path.GetFileName(path);
        }

        // Helper method to log process errors
        private void LogProcessError(Exception ex, string exefile, string startupFile)
        {
            // Any failure while building the folder, writing the file or opening Notepad falls
            // through to the catch below, which still reports the original error.
            try
            {
                // Create a log directory in the startup file's directory
                string logDir = Path.Combine(Path.GetDirectoryName(startupFile), "Logs");
                // The Logs folder sits next to the startup file; CreateDirectory does nothing when
                // it already exists.
                Directory.CreateDirectory(logDir);

                // Create a log file with timestamp
                string logFile = Path.Combine(logDir, $"THERB_Error_{DateTime.Now:yyyyMMdd_HHmmss}.log");

                // Write detailed error information
                System.Text.StringBuilder logContent = new System.Text.StringBuilder();
                // The report lists the paths used for the launch, the exception type, message and
                // stack trace, then any inner exception, followed by a fixed list of possible
                // causes.
                logContent.AppendLine("=== THERB Process Execution Error Log ===");
                logContent.AppendLine($"Timestamp: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                logContent.AppendLine($"Executable: {exefile}");
                logContent.AppendLine($"Startup File: {startupFile}");
                logContent.AppendLine($"Working Directory: {Path.GetDirectoryName(exefile)}");
                logContent.AppendLine();
                logContent.AppendLine("--- Error Details ---");
                logContent.AppendLine($"Error Type: {ex.GetType().Name}");
                logContent.AppendLine($"Error Message: {ex.Message}");
                logContent.AppendLine();
                logContent.AppendLine("--- Stack Trace ---");
                logContent.AppendLine(ex.StackTrace);

                // Only one level of inner exception is written; deeper ones are not walked.
                if (ex.InnerException != null)
                {
                    logContent.AppendLine();
                    logContent.AppendLine("--- Inner Exception ---");
                    logContent.AppendLine($"Type: {ex.InnerException.GetType().Name}");
                    logContent.AppendLine($"Message: {ex.InnerException.Message}");
                    logContent.AppendLine($"Stack Trace: {ex.InnerException.StackTrace}");
                }

                // The list of causes is static text, the same for every error, and not derived
                // from the exception.
                logContent.AppendLine();
                logContent.AppendLine("--- Possible Causes ---");
                logContent.AppendLine("This error may be caused by one or more of the following:");
                logContent.AppendLine();
                logContent.AppendLine("1. Windows SmartScreen Protection");
                logContent.AppendLine("   - The executable file may be blocked because it was downloaded from the internet.");
                logContent.AppendLine("   - Solution: Right-click the .exe file > Properties > Check 'Unblock' checkbox > Apply > OK");
                logContent.AppendLine();
                logContent.AppendLine("2. Insufficient Permissions");
                logContent.AppendLine("   - The application may not have sufficient permissions to execute the process.");
                logContent.AppendLine("   - Solution: Try running Rhino as Administrator");
                logContent.AppendLine();
                logContent.AppendLine("3. Antivirus/Security Software Blocking");
                logContent.AppendLine("   - Security software may be blocking the execution of the process.");
                logContent.AppendLine("   - Solution: Add the executable to the security software's whitelist/exclusion list");
                logContent.AppendLine();
                logContent.AppendLine("4. Command Prompt Window Closed Prematurely");
                logContent.AppendLine("   - The command prompt window may have been closed before the process completed.");
                logContent.AppendLine("   - Solution: Do not close the command prompt window until the process completes");
                logContent.AppendLine();
                logContent.AppendLine("5. Application Crashed During Execution");
                logContent.AppendLine("   - The THERB application may have encountered an internal error.");
                logContent.AppendLine("   - Solution: Check the THERB application logs and verify input data files");
                logContent.AppendLine();
                logContent.AppendLine("6. Missing Dependencies");
                logContent.AppendLine("   - Required DLL files or runtime components may be missing.");
                logContent.AppendLine("   - Solution: Ensure all required runtime libraries are installed");
                logContent.AppendLine();
                logContent.AppendLine("7. File Path Issues");
                logContent.AppendLine("   - The executable or startup file path may contain invalid characters or be too long.");
                logContent.AppendLine("   - Solution: Move files to a shorter path without special characters");
                logContent.AppendLine();
                logContent.AppendLine("8. Process Already Running");
                logContent.AppendLine("   - Another instance of the THERB process may already be running.");
                logContent.AppendLine("   - Solution: Close any existing THERB processes and try again");
                logContent.AppendLine();
                logContent.AppendLine("=== End of Log ===");

                // Write the log file
                File.WriteAllText(logFile, logContent.ToString(), System.Text.Encoding.UTF8);

                // Open the log file
                Process.Start("notepad.exe", logFile);

                // Show a runtime message about the error
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Failed to start THERB process: {ex.Message}\nLog file: {logFile}");
            }
            catch (Exception logEx)
            {
                // If logging fails, at least show the original error
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    $"Failed to write or open log file: {logEx.Message}");
                // Falls back to runtime messages only, keeping the original process error visible
                // when the log cannot be written or opened.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"Failed to start THERB process: {ex.Message}");
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => THERB_UI.Properties.Resources.t_dat_24x24;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed identifier to match the component in saved definitions,
            // so changing it breaks files that already contain the component.
            get { return new Guid("4c4a5543-b7ed-4d6c-9bd8-405c5f66e624"); }
        }

        /// <summary>
        /// Places the component in the sixth exposure section of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;
    }
}
