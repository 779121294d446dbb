namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class exposing a static readonly Instance created at type initialization.
    /// </summary>
    internal sealed class ErrorDefaults
    {
        protected internal static readonly ErrorDefaults Instance = new ErrorDefaults();
    }
}
