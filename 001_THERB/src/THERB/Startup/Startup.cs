/*
 * Configuration objects for a calculation run. StartupData groups data file names, building
 * location, ground surface, the calculation period, initial conditions and two heat transfer
 * coefficient pairs. Every range-checked property validates in its setter and throws
 * ArgumentOutOfRangeException, so a bad value is rejected when assigned rather than later. The
 * constructor assigns its defaults through those same setters, so the defaults must also satisfy
 * every check.
 */
namespace THERB.Startup
{
    /// <summary>
    /// 熱伝達率
    /// </summary>
    class HeatTransferCoefficient
    {
        /// <summary>
        /// 室内側熱伝達率(W/m2K)
        /// </summary>
        private double _inside;
        /// <summary>
        /// Inside and Outside both default to 0 until assigned, and 0 passes the check, so an unset
        /// coefficient reads as 0 rather than failing.
        /// </summary>
        public double Inside
        {
            get => _inside;
            set
            {
                // The NaN test must stay explicit, because every comparison with NaN is false and
                // `value < 0` alone would accept NaN. Infinity is rejected separately, since
                // positive infinity is not below 0.
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0)
                    throw new ArgumentOutOfRangeException(nameof(Inside), "Inside must be greater than or equal to 0.");
                _inside = value;
            }
        }

        /// <summary>
        /// 室外側熱伝達率（W/(m2K))
        /// </summary>
        private double _outside;
        public double Outside
        {
            get => _outside;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0)
                    throw new ArgumentOutOfRangeException(nameof(Outside), "Outside must be greater than or equal to 0.");
                _outside = value;
            }
        }
    }

    /// <summary>
    /// Holds plain file names only; nothing here checks that a file exists. Each name starts as an
    /// empty string, not null, until the StartupData constructor fills it in.
    /// </summary>
    class DataFiles
    {
        public string WallFile { get; set; } = string.Empty;
        public string BuildingFile { get; set; } = string.Empty;
        public string RoomFile { get; set; } = string.Empty;
        public string ScheduleFile { get; set; } = string.Empty;
        public string VentilationFile { get; set; } = string.Empty;
        public string OutputSettingsFile { get; set; } = string.Empty;
    }

    /// <summary>
    /// Both bounds of each range are inclusive, so a latitude of exactly 90.0 or -90.0 is accepted
    /// and 90.01 throws. Longitude and meridian longitude use the same -180 to 180 range.
    /// </summary>
    class LocationData
    {
        /// <summary>
        /// Site Latitude
        /// </summary>
        private double _siteLatitude;
        public double SiteLatitude
        {
            get => _siteLatitude;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < -90.0 || value > 90.0)
                    throw new ArgumentOutOfRangeException(nameof(SiteLatitude), "Site Latitude must be within -90 to 90 degrees.");

                _siteLatitude = value;
            }
        }

        /// <summary>
        /// Site Longitude
        /// </summary>
        private double _siteLongitude;
        public double SiteLongitude
        {
            get => _siteLongitude;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < -180.0 || value > 180.0)
                    throw new ArgumentOutOfRangeException(nameof(SiteLongitude), "Site Longitude must be within -180 to 180 degrees.");

                _siteLongitude = value;
            }
        }

        /// <summary>
        /// Meridian Longitude
        /// </summary>
        private double _meridianLongitude;
        public double MeridianLongitude
        {
            get => _meridianLongitude;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < -180.0 || value > 180.0)
                    throw new ArgumentOutOfRangeException(nameof(MeridianLongitude), "Meridian Longitude must be within -180 to 180 degrees.");

                _meridianLongitude = value;
            }
        }

        /// <summary>
        /// Orientation
        /// </summary>
        private double _orientation;
        public double Orientation
        {
            get => _orientation;
            set
            {
                // Accepts a full turn either way: 360 and -360 pass, while 360.5 throws. Values
                // are not normalized, so 0 and 360 are both kept as given.
                if (double.IsNaN(value) || double.IsInfinity(value) || value < -360.0 || value > 360.0)
                    throw new ArgumentOutOfRangeException(nameof(Orientation), "Orientation must be within -360 to 360 degrees.");

                _orientation = value;
            }
        }
    }

    /// <summary>
    /// Absorptance and emissivity are fractions checked against the inclusive range 0 to 1; 1.0 is
    /// accepted and 1.01 throws.
    /// </summary>
    class GroundSurface
    {
        /// <summary>
        /// Solar absorptivity
        /// </summary>
        private double _solarAbsorptance;
        public double SolarAbsorptance
        {
            get => _solarAbsorptance;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException(nameof(SolarAbsorptance), "Solar Absorptance must be within 0 to 1.");

                _solarAbsorptance = value;
            }
        }

        /// <summary>
        /// Longwave emissivity
        /// </summary>
        private double _longwaveEmissivity;
        public double LongwaveEmissivity
        {
            get => _longwaveEmissivity;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0.0 || value > 1.0)
                    throw new ArgumentOutOfRangeException(nameof(LongwaveEmissivity), "Longwave Emissivity must be within 0 to 1.");

                _longwaveEmissivity = value;
            }
        }
    }

    /// <summary>
    /// Nested setting groups are created by property initializers. These run before the constructor
    /// body, which lets the constructor write into DataFiles and GroundSurface directly.
    /// </summary>
    class StartupData
    {
        public const double DefaultLatitude = 33.6;
        public const double DefaultLongitude = 130.22;
        public const double DefaultMeridianLongitude = 135.0;
        public const double DefaultOrientation = 0.0;

        public ProductType Product { get; set; }

        /// <summary>
        /// The setters allow replacing a group with another instance. That instance's own setters
        /// have already run, so its values have passed the same checks.
        /// </summary>
        public DataFiles DataFiles { get; set; } = new();
        public LocationData BuildingLocation { get; set; } = new();

        public GroundSurface GroundSurface { get; set; } = new();

        /// <summary>
        /// CSV output file name
        /// </summary>
        public string OutputFileName { get; set; }

        /// <summary>
        /// Weather data file name
        /// </summary>
        public string WeatherDataFile { get; set; }

        /// <summary>
        /// Start date of calculation (year, month, day of month)
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Calculation days
        /// </summary>
        private int _calculationDays;
        public int CalculationDays
        {
            get => _calculationDays;
            set
            {
                // Zero is accepted, so a run with 0 calculation days is allowed by this setter.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(CalculationDays), "Calculation Days must be greater than or equal to 0.");
                _calculationDays = value;
            }
        }

        /// <summary>
        /// Precalculation days
        /// </summary>
        private int _preCalculationDays;
        public int PreCalculationDays
        {
            get => _preCalculationDays;
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(PreCalculationDays), "Pre Calculation Days must be greater than or equal to 0.");
                _preCalculationDays = value;
            }
        }

        /// <summary>
        /// Humidity calculation mode
        /// </summary>
        public HumidityCalculationMode HumidityMode { get; set; }

        /// <summary>
        /// Time step
        /// </summary>
        private int _timeStep;
        public int TimeInterval
        {
            get => _timeStep;
            set
            {
                // Unlike the day counts, 0 is rejected here: only strictly positive intervals
                // pass.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(TimeInterval), "Time Step must be greater than 0.");
                _timeStep = value;
            }
        }

        /// <summary>
        /// Initial temperature
        /// </summary>
        private double _initTemp;
        public double InitialTemperature
        {
            get => _initTemp;
            set
            {
                // The comparison is strict, so exactly -273.15 is accepted and -273.16 throws.
                if (value < PhysicalConstants.AbsoluteZeroCelsius)
                {
                    throw new ArgumentOutOfRangeException(nameof(InitialTemperature), $"The initial temperature must be greater than absolute zero, {PhysicalConstants.AbsoluteZeroCelsius} C.");
                }
                _initTemp = value;
            }
        }


        /// <summary>
        /// The default of 50 comes from this initializer; the constructor does not set
        /// InitialRelativeHumidity. Values from 0 to 100 pass, and NaN or Infinity throw.
        /// </summary>
        private double _initRelativeHumidity = 50;
        /// <summary>
        /// Initial relative humidity (%), must be within 0 to 100.
        /// </summary>
        public double InitialRelativeHumidity
        {
            get => _initRelativeHumidity;
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value) || value < 0.0 || value > 100)
                    throw new ArgumentOutOfRangeException(nameof(InitialRelativeHumidity), "Initial Relative Humidity must be within 0 to 100%.");

                _initRelativeHumidity = value;
            }
        }

        public HeatTransferCoefficient ConvectiveHeatTransfer { get; set; } = new();
        public HeatTransferCoefficient RadiativeHeatTransfer { get; set; } = new();

        /// <summary>
        /// Assigns through the public setters instead of the backing fields, so each default value
        /// goes through the same validation as caller input. The location properties are not set
        /// here and stay at 0.
        /// </summary>
        public StartupData(ProductType product = ProductType.Standard)
        {
            Product = product;
            StartDate = new DateTime(2025, 1, 1);
            CalculationDays = 3;
            PreCalculationDays = 5;
            OutputFileName = "therb_output.csv";

            WeatherDataFile = "weather_data.dat";

            // データファイル
            DataFiles.WallFile = "w.dat";
            // Replaces the empty-string defaults of the nested DataFiles instance created by its
            // initializer.
            DataFiles.BuildingFile = "b.dat";
            DataFiles.RoomFile = "r.dat";
            DataFiles.ScheduleFile = "s.dat";
            DataFiles.VentilationFile = "v.dat";
            DataFiles.OutputSettingsFile = "output_settings.dat";

            HumidityMode = HumidityCalculationMode.None;

            GroundSurface.SolarAbsorptance = 0.9;
            GroundSurface.LongwaveEmissivity = 0.9;

            // Must be greater than 0, or the setter throws during construction.
            TimeInterval = 1800;
            InitialTemperature = 0.0;

            // Values are in the 0-or-greater range that HeatTransferCoefficient enforces.
            ConvectiveHeatTransfer.Inside = 4.0;
            ConvectiveHeatTransfer.Outside = 18.0;
            RadiativeHeatTransfer.Inside = 5.0;
            RadiativeHeatTransfer.Outside = 5.0;
        }
    }
}
