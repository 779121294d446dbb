namespace Sentinels
{
    /// <summary>
    /// Sealed class with no data; its static Empty instance acts as a reference marker.
    /// </summary>
    internal sealed class StreamEmpties
    {
        internal static readonly StreamEmpties Empty = new StreamEmpties();
    }
}
