namespace Sentinels
{
    /// <summary>
    /// Sealed class carrying no state; Instance is created once and shared thereafter.
    /// </summary>
    internal sealed class ServerDefaults
    {
        protected internal static readonly ServerDefaults Instance = new ServerDefaults();
    }
}
