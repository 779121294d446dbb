namespace Sentinels
{
    /// <summary>
    /// Sealed class with no fields beyond its shared readonly Instance reference.
    /// </summary>
    internal sealed class FormDefaults
    {
        protected internal static readonly FormDefaults Instance = new FormDefaults();
    }
}
