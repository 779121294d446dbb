namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class whose shared Instance is created once during type initialization.
    /// </summary>
    internal sealed class CacheDefaults
    {
        protected internal static readonly CacheDefaults Instance = new CacheDefaults();
    }
}
