/*
 * Grasshopper component that reads 29 inputs, checks them in registration order and copies each
 * accepted value into a StartupData object, stopping at the first rejected value with an error
 * message. Once every check and the license check pass, StartFileWriter writes the startup file
 * and its returned text goes to the single output. When Run is true and an executable path was
 * given, it launches that executable with the startup file as argument on a background task
 * started from a splash callback. It waits for the process to exit and, on a launch failure or
 * non-zero exit code, writes a timestamped log next to the startup file. The volatile
 * _isProcessRunning field carries state between solves and the background task, so a new launch is
 * refused while one is still in progress.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using THERB_UI.Utils;
using static THERB_UI.Utils.FileUtil;
using THERB.Startup;
using THERB.FileWriter;
using System.IO;
using THERB.Utils.Licensing;
using System.Diagnostics;

namespace THERB_UI
{
  public class THERBComponent_v2 : GH_Component
  {
    /// <summary>
    /// Shared between the UI thread running SolveInstance and the background task that waits on the
    /// process; volatile so a reset done in the task's finally block is seen by the next solve. It
    /// is set true just before the splash is shown and cleared either when the task ends or in the
    /// outer catch.
    /// </summary>
    private volatile bool _isProcessRunning;

    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public THERBComponent_v2()
      : base("THERB Startup Data File Writer", "TSDFW",
          "Exports a THERB Startup data(start.dat) file.",
          "THERB", "File")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Registration order fixes indices 0 to 28, and SolveInstance reads them in the same order
      // through itemindex++, so adding, removing or reordering a parameter here means shifting
      // every later GetData call to match.
      pManager.AddBooleanParameter("Run", "R", "Run THERB", GH_ParamAccess.item);
      pManager.AddTextParameter("THERB path", "P", "Path to THERB program", GH_ParamAccess.item);
      pManager.AddTextParameter("THERB startup file", "T", "THERB startup file.", GH_ParamAccess.item);
      pManager.AddTextParameter("Output file", "O", "Output file", GH_ParamAccess.item);
      pManager.AddTextParameter("Weather Data file", "WD", "Weather Data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Wall Data file", "W", "Wall Data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Building Data file", "B", "Building Data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Room Data file", "R", "Room Data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Schedule Data file", "S", "Schedule data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Ventilation Data file", "A", "Ventilation data file", GH_ParamAccess.item);
      pManager.AddTextParameter("Output Settings file", "OS", "Output Settings file", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Year", "Y", "Year", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Start Month", "SM", "Start Month", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Start Day", "SD", "Start Day", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Calc Days", "D", "Calc Days", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Pre Calc Days", "PD", "Pre Calc Days", GH_ParamAccess.item);
      pManager.AddIntegerParameter("HAM Calculation", "M", "The calculation mode for the HAM", GH_ParamAccess.item);
      pManager.AddNumberParameter("Latitude", "Lat", "Latitude [deg]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Longitude", "Lng", "Longitude [deg]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Meridian Longitude", "MdLng", "Meridian Longitude [deg]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Building Direction", "BD", "Building Direction [deg]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Ground Solar Absorptance", "GSA", "Ground Solar Absorptance [-]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Ground Longwave Emissivity", "GLE", "Ground Longwave Emissivity [-]", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Time interval", "TI", "Time step [sec]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Initial Temperature", "IT", "Initial Temperature [C]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Inside Heat Transfer Coefficient", "IHTC", "Inside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Outside Heat Transfer Coefficient", "OHTC", "Outside Heat Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Inside Radiation Transfer Coefficient", "IRTC", "Inside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item);
      pManager.AddNumberParameter("Outside Radiation Transfer Coefficient", "ORTC", "Outside Radiation Transfer Coefficient [W/m2K]", GH_ParamAccess.item);

      // Only Run, the executable path and the HAM mode (index 16) may be left unconnected; every
      // other input is required, and SolveInstance still reports its own error when a required
      // value cannot be read.
      pManager[0].Optional = true;
      pManager[1].Optional = true;
      pManager[2].Optional = false;
      pManager[3].Optional = false;
      pManager[4].Optional = false;
      pManager[5].Optional = false;
      pManager[6].Optional = false;
      pManager[7].Optional = false;
      pManager[8].Optional = false;
      pManager[9].Optional = false;
      pManager[10].Optional = false;
      pManager[11].Optional = false;
      pManager[12].Optional = false;
      pManager[13].Optional = false;
      pManager[14].Optional = false;
      pManager[15].Optional = false;
      pManager[16].Optional = true;
      pManager[17].Optional = false;
      pManager[18].Optional = false;
      pManager[19].Optional = false;
      pManager[20].Optional = false;
      pManager[21].Optional = false;
      pManager[22].Optional = false;
      pManager[23].Optional = false;
      pManager[24].Optional = false;
      pManager[25].Optional = false;
      pManager[26].Optional = false;
      pManager[27].Optional = false;
      pManager[28].Optional = false;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      // Index 0 receives the string returned by StartFileWriter.WriteToFile, and is left unset
      // whenever a check returns early.
      pManager.AddTextParameter("Info", "I", "Output t.dat file as text.", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // A fresh StartupData is built on every solve, so no value from an earlier solve carries
      // over into the file being written.
      StartupData startupData = new StartupData(ProductType.TStart);

      // Each GetData call advances this counter, so the sequence of reads below must stay
      // identical to the registration order.
      int itemindex = 0;
      bool run = false;
      // The return value is ignored; when Run is unconnected, run keeps its false default and no
      // process is started.
      DA.GetData(itemindex++, ref run);

      string path = "";
      string exefile = "";
      // When no path is connected, exefile stays empty; the file is still written, but the launch
      // block at the end is skipped. The existence test uses the path as adjusted by
      // AdjustFilePath for ".exe", while the error text shows the name from the raw input.
      if (DA.GetData(itemindex++, ref path))
      {
        exefile = AdjustFilePath(this, path, ".exe");
        if (!File.Exists(exefile))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified executable file '{Path.GetFileName(path)}' does not exist.");
          return;
        }
      }

      string startupFile = "";
      // The startup file is the destination that WriteToFile writes to, so only its presence and
      // extension adjustment are checked, not whether it already exists.
      if (!DA.GetData(itemindex++, ref startupFile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No THERB Startup file has been specified.");
        return;
      }
      startupFile = AdjustFilePath(this, startupFile, ".dat");

      string outputfile = "";
      if (!DA.GetData(itemindex++, ref outputfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Output file has been specified.");
        return;
      }

      // The CSV output name is only adjusted and stored; nothing checks for a file at that path.
      outputfile = AdjustFilePath(this, outputfile, ".csv");
      startupData.OutputFileName = outputfile;

      string weatherdatafile = "";
      // This block and the five data-file blocks after it follow one pattern: read, adjust to
      // ".dat", confirm the file exists, then store the adjusted path. The first failure returns,
      // so later inputs are never examined and the output stays empty.
      if (!DA.GetData(itemindex++, ref weatherdatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Weather data has been specified.");
        return;
      }
      weatherdatafile = AdjustFilePath(this, weatherdatafile, ".dat");
      if (!File.Exists(weatherdatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified weather data file '{Path.GetFileName(weatherdatafile)}' does not exist.");
        return;
      }
      startupData.WeatherDataFile = weatherdatafile;

      string walldatafile = "";
      if (!DA.GetData(itemindex++, ref walldatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Wall data file has been specified.");
        return;
      }
      walldatafile = AdjustFilePath(this, walldatafile, ".dat");
      if (!File.Exists(walldatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The specified wall data file '{Path.GetFileName(walldatafile)}' does not exist.");
        return;
      }
      startupData.DataFiles.WallFile = walldatafile;

      string buildingdatafile = "";
      if (!DA.GetData(itemindex++, ref buildingdatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Building data file has been specified.");
        return;
      }
      buildingdatafile = AdjustFilePath(this, buildingdatafile, ".dat");
      if (!File.Exists(buildingdatafile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Building Data file '{Path.GetFileName(buildingdatafile)}' does not exist.");
        return;
      }
      startupData.DataFiles.BuildingFile = buildingdatafile;

      string rmfile = "";
      if (!DA.GetData(itemindex++, ref rmfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Room data file has been specified.");
        return;
      }
      rmfile = AdjustFilePath(this, rmfile, ".dat");
      if (!File.Exists(rmfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Room Data file '{Path.GetFileName(rmfile)}' does not exist.");
        return;
      }
      startupData.DataFiles.RoomFile = rmfile;

      string schfile = "";
      if (!DA.GetData(itemindex++, ref schfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Schedule data file has been specified.");
        return;
      }
      schfile = AdjustFilePath(this, schfile, ".dat");
      if (!File.Exists(schfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Schedule data file '{Path.GetFileName(schfile)}' does not exist.");
        return;
      }
      startupData.DataFiles.ScheduleFile = schfile;

      string vntfile = "";
      if (!DA.GetData(itemindex++, ref vntfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Ventilation data file has been specified.");
        return;
      }
      vntfile = AdjustFilePath(this, vntfile, ".dat");
      if (!File.Exists(vntfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Ventilation data file '{Path.GetFileName(vntfile)}' does not exist.");
        return;
      }
      startupData.DataFiles.VentilationFile = vntfile;

      string outdatfile = "";
      if (!DA.GetData(itemindex++, ref outdatfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Output settings data file has been specified.");
        return;
      }
      outdatfile = AdjustFilePath(this, outdatfile, ".dat");
      if (!File.Exists(outdatfile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Output Settings file '{Path.GetFileName(outdatfile)}' does not exist.");
        return;
      }
      startupData.DataFiles.OutputSettingsFile = outdatfile;

      int startyear = 0;
      // The year has no range check of its own; the values accepted are those that
      // DateTime.DaysInMonth and the DateTime constructor accept below.
      if (!DA.GetData(itemindex++, ref startyear))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No calculation start year has been specified.");
        return;
      }

      int startmonth = 1;
      if (!DA.GetData(itemindex++, ref startmonth))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No calculation start month has been specified.");
        return;
      }
      // The month must be validated before the day, because DateTime.DaysInMonth needs a month
      // from 1 to 12.
      if (startmonth < 1 || startmonth > 12)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start Month must be between 1 and 12.");
        return;
      }

      int startday = 1;
      if (!DA.GetData(itemindex++, ref startday))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No calculation start day has been specified.");
        return;
      }
      // The upper bound depends on year and month: for 2024 and month 2, DaysInMonth gives 29, so
      // day 29 passes and day 30 is rejected; for 2023 and month 2 the limit is 28.
      if (startday < 1 || startday > DateTime.DaysInMonth(startyear, startmonth))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start Day must be between 1 and the number of days in the specified month.");
        return;
      }

      // Year, month and day have all been checked by this point, so the combination is one that
      // DaysInMonth accepted.
      startupData.StartDate = new DateTime(startyear, startmonth, startday);

      int calcdays = 3;
      if (!DA.GetData(itemindex++, ref calcdays))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No calculation days has been specified.");
        return;
      }
      // At least one calculation day is required, while pre-calculation days below may be 0.
      if (calcdays <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Days must be greater than 0.");
        return;
      }
      startupData.CalculationDays = calcdays;


      int precalcdays = 5;
      if (!DA.GetData(itemindex++, ref precalcdays))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Pre Calculation days has been specified.");
        return;
      }
      if (precalcdays < 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Pre Calculation Days must be greater than or equal to 0.");
        return;
      }
      startupData.PreCalculationDays = precalcdays;

      int hamcalcmode = 0;
      // This input is read the other way round from the rest: a supplied value adds a warning
      // instead of an error. The value read, or 0 when nothing is connected, is still cast to
      // HumidityCalculationMode and stored.
      if (DA.GetData(itemindex++, ref hamcalcmode))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"The HAM Calculation mode cannot be specified in this product.");
      }
      startupData.HumidityMode = (HumidityCalculationMode)hamcalcmode;

      double latitude = 0;
      if (!DA.GetData(itemindex++, ref latitude))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Site Latitude has been specified.");
      }
      else if (latitude < -90 || latitude > 90)
      {
        // The range is inclusive, so -90 and 90 both pass; an out-of-range value returns before
        // anything is written.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Latitude must be between -90 and 90.");
        return;
      }
      startupData.BuildingLocation.SiteLatitude = latitude;

      double longitude = 0;
      if (!DA.GetData(itemindex++, ref longitude))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Site Longitude has been specified.");
      }
      else if (longitude < -180 || longitude > 180)
      {
        // Both longitude inputs accept -180 to 180 inclusive, with the same early return on a
        // value outside that range.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Longitude must be between -180 and 180.");
        return;
      }
      startupData.BuildingLocation.SiteLongitude = longitude;

      double meridianlongitude = 0;
      if (!DA.GetData(itemindex++, ref meridianlongitude))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Meridian Longitude has been specified.");
      }
      else if (meridianlongitude < -180 || meridianlongitude > 180)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Meridian Longitude must be between -180 and 180.");
        return;
      }
      startupData.BuildingLocation.MeridianLongitude = meridianlongitude;

      double orientation = 0;
      if (!DA.GetData(itemindex++, ref orientation))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Building Orientation has been specified.");
        return;
      }
      // The direction is stored as given, with no wrapping, so -90 and 270 both pass unchanged;
      // only values beyond ±360 are rejected.
      if (orientation < -360 || orientation > 360)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Building Direction must be between -360 and 360.");
        return;
      }
      startupData.BuildingLocation.Orientation = orientation;

      double groundsolarabsorptance = 0;
      if (!DA.GetData(itemindex++, ref groundsolarabsorptance))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Ground Solar Absorptance has been specified.");
        return;
      }
      // Absorptance and emissivity are fractions, checked inclusively, so 0 and 1 are both
      // accepted.
      if (groundsolarabsorptance < 0.0 || groundsolarabsorptance > 1.0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ground Solar Absorptance must be between 0 and 1.");
        return;
      }
      startupData.GroundSurface.SolarAbsorptance = groundsolarabsorptance;

      double groundlongwaveemissivity = 0;
      if (!DA.GetData(itemindex++, ref groundlongwaveemissivity))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Ground Longwave Emissivity has been specified.");
        return;
      }
      if (groundlongwaveemissivity < 0.0 || groundlongwaveemissivity > 1.0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Ground Longwave Emissivity must be between 0 and 1.");
        return;
      }
      startupData.GroundSurface.LongwaveEmissivity = groundlongwaveemissivity;

      int timeinterval = 0;
      if (!DA.GetData(itemindex++, ref timeinterval))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Time interval has been specified.");
        return;
      }
      // Zero is rejected here before the modulo below, which would otherwise divide by zero.
      if (timeinterval <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time step must be greater than 0.");
        return;
      }
      // The step must divide SecondsPerHour exactly: 600 gives 3600 % 600 = 0 and is accepted,
      // while 700 gives 3600 % 700 = 100 and is rejected.
      if (THERB.Utils.Constants.Time.SecondsPerHour % timeinterval != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time step must be a multiple of 60 and divide 3600.");
        return;
      }
      startupData.TimeInterval = timeinterval;

      double inittemperature = 0;
      if (!DA.GetData(itemindex++, ref inittemperature))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Initial Temperature has been specified.");
        return;
      }
      // The comparison is strict, so a temperature exactly equal to AbsoluteZeroCelsius is
      // rejected along with anything colder.
      if (inittemperature <= THERB.PhysicalConstants.AbsoluteZeroCelsius)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Initial Temperature must be greater than {THERB.PhysicalConstants.AbsoluteZeroCelsius} C");
        return;
      }
      startupData.InitialTemperature = inittemperature;

      double heatcoeffinside = 0;
      if (!DA.GetData(itemindex++, ref heatcoeffinside))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Inside Heat Transfer Coefficient has been specified.");
      }
      else if (heatcoeffinside < 0)
      {
        // A convective coefficient of 0 is allowed for both sides, unlike the radiative
        // coefficients below, which must be strictly positive.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inside Heat Transfer Coefficient must be greater then or equal to 0.");
        return;
      }
      startupData.ConvectiveHeatTransfer.Inside = heatcoeffinside;

      double heatcoeffoutside = 0;
      if (!DA.GetData(itemindex++, ref heatcoeffoutside))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Outside Heat Transfer Coefficient has been specified.");
        return;
      }
      if (heatcoeffoutside < 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Outside Heat Transfer Coefficient must be greater than or equal to 0.");
        return;
      }
      startupData.ConvectiveHeatTransfer.Outside = heatcoeffoutside;

      double radcoeffinside = 0;
      if (!DA.GetData(itemindex++, ref radcoeffinside))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Inside Radiation Transfer Coefficient has been specified.");
        return;
      }
      // Zero fails here because the test is less-than-or-equal.
      if (radcoeffinside <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inside Radiation Transfer Coefficient must be greater than 0.");
        return;
      }
      startupData.RadiativeHeatTransfer.Inside = radcoeffinside;

      double radcoeffoutside = 0;
      if (!DA.GetData(itemindex++, ref radcoeffoutside))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Outside Radiation Transfer Coefficient has been specified.");
        return;
      }
      if (radcoeffoutside <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Outside Radiation Transfer Coefficient must be greater than 0.");
        return;
      }
      startupData.RadiativeHeatTransfer.Outside = radcoeffoutside;


      // The license check runs only after every input has passed and before anything is written.
      // On failure the solve ends with no file written and the output unset. What the two
      // arguments control lies inside CheckAndReportLicense.
      if (!this.CheckAndReportLicense(LicenseConfig.ExpiryDate, 30))
      {
        return;
      }

      // The file is written on every successful solve, whether Run is true or not, so changing any
      // input rewrites the startup file even when no process is launched.
      string result = new StartFileWriter().WriteToFile(startupData, startupFile);
      DA.SetData(0, result);

      // Start process if Run is true and we have an executable path
      if (run && !string.IsNullOrEmpty(exefile))
      {
        // The file has already been rewritten at this point; only the launch is refused, with a
        // Blank-level message, while an earlier process is still being waited on.
        if (_isProcessRunning)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "THERB process is already running.");
          return;
        }

        try
        {
          // The flag is set before ShowSplash so that any solve triggered while the splash is up
          // also sees a run in progress.
          _isProcessRunning = true;

          // Task.Run inside the callback moves the blocking WaitForExit off whichever thread
          // ShowSplash uses to invoke the callback, so Rhino stays responsive during the
          // simulation.
          SplashWindow.ShowSplash(() =>
          {
            // Run the process on a background thread after splash is displayed
            System.Threading.Tasks.Task.Run(() =>
            {
              // Exceptions from Process.Start and the non-zero exit code thrown below both end up
              // in the catch, so either one produces a log.
              try
              {
                // Run the process and wait for it to exit
                Process process = Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                  FileName = exefile,
                  Arguments = $"\"{startupFile}\"",
                  WorkingDirectory = Path.GetDirectoryName(exefile),
                  UseShellExecute = true,
                  CreateNoWindow = false,
                  WindowStyle = ProcessWindowStyle.Normal
                });

                // With UseShellExecute set, Process.Start can return null when no new process is
                // started; nothing is then waited on, and the finally block still clears the flag.
                if (process != null)
                {
                  // This blocks the background thread for the whole run, and _isProcessRunning
                  // stays true until it returns.
                  process.WaitForExit();

                  // If process exited with an error, throw to trigger error logging
                  if (process.ExitCode != 0)
                  {
                    // A non-zero exit code, for example 1, is turned into an exception so it goes
                    // through the same logging path as a failure to start.
                    throw new Exception($"THERB process exited with error code: {process.ExitCode}");
                  }
                }
              }
              catch (Exception processEx)
              {
                // Invoke LogProcessError on UI thread since it shows dialogs
                Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                {
                  // The work is marshalled to the UI thread because LogProcessError adds runtime
                  // messages to this component and starts another process, and neither should run
                  // from the background task.
                  LogProcessError(processEx, exefile, startupFile);
                }));
              }
              finally
              {
                // The flag is cleared on success, on error and when no process was returned, so
                // the next Run can launch again.
                _isProcessRunning = false;
              }
            });
          });
        }
        catch (Exception ex)
        {
          // Only exceptions raised synchronously while calling ShowSplash reach this catch;
          // clearing the flag keeps later solves from being told that a process is already
          // running.
          _isProcessRunning = false;
          LogProcessError(ex, exefile, startupFile);
        }
      }
    }

    /// <summary>
    /// This is a thin wrapper that returns the last segment of the path through Path.GetFileName.
    /// </summary>
    private string GetFileNameFromPath(
        string path)
    {
      return Path.GetFileName(path);
    }

    /// <summary>
    /// Called both from the UI-thread callback and from the outer catch in SolveInstance. It builds
    /// a plain-text report, saves it in a Logs folder beside the startup file, opens it in Notepad
    /// and adds an Error message containing the log path. If any of these steps throws, the catch
    /// instead reports the logging failure as a Warning and the original failure as an Error.
    /// </summary>
    private void LogProcessError(Exception ex, string exefile, string startupFile)
    {
      try
      {
        // Create log directory in the same directory as the startup file
        string baseDir = Path.GetDirectoryName(startupFile);
        // CreateDirectory does nothing when the folder already exists, so repeated failures share
        // the same Logs folder.
        string logsDir = Path.Combine(baseDir, "Logs");
        Directory.CreateDirectory(logsDir);

        // Create timestamped log file
        string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        // The name uses local time to the second in yyyyMMdd_HHmmss form, prefixed with
        // THERB_Error_ and ending in .log.
        string logPath = Path.Combine(logsDir, $"THERB_Error_{timestamp}.log");

        // Write error details to log file
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("=== THERB Process Execution Error Log ===");
        sb.AppendLine($"Timestamp: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        sb.AppendLine($"Executable: {exefile}");
        sb.AppendLine($"Startup File: {startupFile}");
        sb.AppendLine($"Working Directory: {Path.GetDirectoryName(exefile)}");
        sb.AppendLine();
        sb.AppendLine("--- Error Details ---");
        sb.AppendLine($"Error Type: {ex.GetType().Name}");
        sb.AppendLine($"Error Message: {ex.Message}");
        sb.AppendLine();
        sb.AppendLine("--- Stack Trace ---");
        sb.AppendLine(ex.StackTrace);

        // Only the first level of InnerException is written; deeper nested exceptions are not
        // included.
        if (ex.InnerException != null)
        {
          sb.AppendLine();
          sb.AppendLine("--- Inner Exception ---");
          sb.AppendLine($"Type: {ex.InnerException.GetType().Name}");
          sb.AppendLine($"Message: {ex.InnerException.Message}");
          sb.AppendLine($"Stack Trace: {ex.InnerException.StackTrace}");
        }

        // This fixed troubleshooting list is appended whatever the exception type, including the
        // non-zero exit code case.
        sb.AppendLine();
        sb.AppendLine("--- Possible Causes ---");
        sb.AppendLine("This error may be caused by one or more of the following:");
        sb.AppendLine();
        sb.AppendLine("1. Windows SmartScreen Protection");
        sb.AppendLine("   - The executable file may be blocked because it was downloaded from the internet.");
        sb.AppendLine("   - Solution: Right-click the .exe file > Properties > Check 'Unblock' checkbox > Apply > OK");
        sb.AppendLine();
        sb.AppendLine("2. Insufficient Permissions");
        sb.AppendLine("   - The application may not have sufficient permissions to execute the process.");
        sb.AppendLine("   - Solution: Try running Rhino as Administrator");
        sb.AppendLine();
        sb.AppendLine("3. Antivirus/Security Software Blocking");
        sb.AppendLine("   - Security software may be blocking the execution of the process.");
        sb.AppendLine("   - Solution: Add the executable to the security software's whitelist/exclusion list");
        sb.AppendLine();
        sb.AppendLine("4. Command Prompt Window Closed Prematurely");
        sb.AppendLine("   - The command prompt window may have been closed before the process completed.");
        sb.AppendLine("   - Solution: Do not close the command prompt window until the process completes");
        sb.AppendLine();
        sb.AppendLine("5. Application Crashed During Execution");
        sb.AppendLine("   - The THERB application may have encountered an internal error.");
        sb.AppendLine("   - Solution: Check the THERB application logs and verify input data files");
        sb.AppendLine();
        sb.AppendLine("6. Missing Dependencies");
        sb.AppendLine("   - Required DLL files or runtime components may be missing.");
        sb.AppendLine("   - Solution: Ensure all required runtime libraries are installed");
        sb.AppendLine();
        sb.AppendLine("7. File Path Issues");
        sb.AppendLine("   - The executable or startup file path may contain invalid characters or be too long.");
        sb.AppendLine("   - Solution: Move files to a shorter path without special characters");
        sb.AppendLine();
        sb.AppendLine("8. Process Already Running");
        sb.AppendLine("   - Another instance of the THERB process may already be running.");
        sb.AppendLine("   - Solution: Close any existing THERB processes and try again");
        sb.AppendLine();
        sb.AppendLine("=== End of Log ===");

        // The text is written as UTF-8, so paths with non-ASCII characters are kept in the log.
        File.WriteAllText(logPath, sb.ToString(), System.Text.Encoding.UTF8);

        // Open the log file automatically
        Process.Start("notepad.exe", logPath);

        // The message is added after the log has been written and Notepad started, so it names a
        // file that already exists.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to start THERB process: {ex.Message}\nLog file: {logPath}");
      }
      catch (Exception logEx)
      {
        // If logging fails, fall back to original behavior
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to write or open log file: {logEx.Message}");
        // The original failure is still reported, so the user sees why the launch failed even when
        // no log could be produced.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to start THERB process: {ex.Message}");
      }
    }


    /// <summary>
    /// Hidden exposure keeps the component out of the tab's panels, while saved definitions that
    /// contain it still load through ComponentGuid.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// You can add image files to your project resources and access them like this:
    /// return Resources.IconForThisComponent;
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        // The bitmap comes from the embedded project resources.
        return Properties.Resources.t_dat_24x24;
      }
    }
    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Grasshopper matches saved instances to this class by this value, so a new GUID would leave
      // existing definitions unable to find the component.
      get { return new Guid("b11177a7-ea28-4862-9579-bf6ec588a214"); }
    }
  }
}
