namespace Sentinels
{
    /// <summary>
    /// Sealed class without data exposing one readonly Instance created during type initialization.
    /// </summary>
    internal sealed class RequestDefaults
    {
        protected internal static readonly RequestDefaults Instance = new RequestDefaults();
    }
}
