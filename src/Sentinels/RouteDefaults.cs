namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class exposing a single static Instance, compared only by reference
    /// identity.
    /// </summary>
    internal sealed class RouteDefaults
    {
        protected internal static readonly RouteDefaults Instance = new RouteDefaults();
    }
}
