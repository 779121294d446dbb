namespace Sentinels
{
    /// <summary>
    /// Sealed class with no state; its single static Instance serves as a marker.
    /// </summary>
    internal sealed class ClientDefaults
    {
        protected internal static readonly ClientDefaults Instance = new ClientDefaults();
    }
}
