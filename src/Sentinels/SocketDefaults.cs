namespace Sentinels
{
    /// <summary>
    /// Stateless sealed class whose readonly Instance field is initialized when the type loads.
    /// </summary>
    internal sealed class SocketDefaults
    {
        protected internal static readonly SocketDefaults Instance = new SocketDefaults();
    }
}
