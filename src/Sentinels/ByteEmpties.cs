namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class exposing one shared instance, usable as a reference-compared marker.
    /// </summary>
    internal sealed class ByteEmpties
    {
        internal static readonly ByteEmpties Empty = new ByteEmpties();
    }
}
