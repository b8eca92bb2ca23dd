using THERB.Room;

namespace THERB.DataSet
{
    /// <summary>
    /// Used in GHcomponents material management
    /// </summary>
    public enum MaterialMode
    {
        /// <summary>
        /// Starts at 0, so default(MaterialMode) is Construction.
        /// </summary>
        Construction = 0,
        Window = 1,
    }
}
