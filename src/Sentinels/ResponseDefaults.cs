namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class; its static Instance is the shared object callers read.
    /// </summary>
    internal sealed class ResponseDefaults
    {
        protected internal static readonly ResponseDefaults Instance = new ResponseDefaults();
    }
}
