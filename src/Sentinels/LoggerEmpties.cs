namespace Sentinels
{
    /// <summary>
    /// Sealed class with no state, offering one static Empty instance as a marker.
    /// </summary>
    internal sealed class LoggerEmpties
    {
        internal static readonly LoggerEmpties Empty = new LoggerEmpties();
    }
}
