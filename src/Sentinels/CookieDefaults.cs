namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class holding one readonly Instance, compared by reference since nothing
    /// else distinguishes it.
    /// </summary>
    internal sealed class CookieDefaults
    {
        protected internal static readonly CookieDefaults Instance = new CookieDefaults();
    }
}
