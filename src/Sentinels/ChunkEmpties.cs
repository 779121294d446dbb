namespace Sentinels
{
    /// <summary>
    /// Empty sealed class with a static shared Empty instance for reference comparison.
    /// </summary>
    internal sealed class ChunkEmpties
    {
        internal static readonly ChunkEmpties Empty = new ChunkEmpties();
    }
}
