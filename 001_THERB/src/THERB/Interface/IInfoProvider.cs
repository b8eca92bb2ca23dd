namespace THERB.Interface
{
    /// <summary>
    /// Interface for class that have many properties (Replace terminal logs)
    /// </summary>
    public interface IInfoProvider
    {
        /// <summary>
        /// Replace with a method implementing this interface.
        /// </summary>
        /// <returns></returns>
        string Info();
    }
}
