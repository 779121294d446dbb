namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class; Instance is set once and, being readonly, never reassigned.
    /// </summary>
    internal sealed class ParserDefaults
    {
        protected internal static readonly ParserDefaults Instance = new ParserDefaults();
    }
}
