namespace Sentinels
{
    /// <summary>
    /// Sealed class with no members except one readonly, statically created Instance field.
    /// </summary>
    internal sealed class ResultDefaults
    {
        protected internal static readonly ResultDefaults Instance = new ResultDefaults();
    }
}
