namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class; its static Instance is shared by every caller reading it.
    /// </summary>
    internal sealed class HeaderDefaults
    {
        protected internal static readonly HeaderDefaults Instance = new HeaderDefaults();
    }
}
