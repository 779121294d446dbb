namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class; the shared Instance cannot be reassigned because it is readonly.
    /// </summary>
    internal sealed class TimerDefaults
    {
        protected internal static readonly TimerDefaults Instance = new TimerDefaults();
    }
}
