namespace THERB.Utils.Licensing
{
    /// <summary>
    /// State of a license
    /// </summary>
    public enum LicenseState : int
    {
        /// <summary>
        /// Zero, so an uninitialized or default LicenseState reads as Valid.
        /// </summary>
        Valid = 0,
        ExpiringSoon = 1,
        Expired = 2,
    }
}
