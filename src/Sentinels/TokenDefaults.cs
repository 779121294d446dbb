namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class exposing one static readonly Instance, identified purely by its
    /// reference.
    /// </summary>
    internal sealed class TokenDefaults
    {
        protected internal static readonly TokenDefaults Instance = new TokenDefaults();
    }
}
