namespace Sentinels
{
    /// <summary>
    /// Sealed marker class; carries no data, so only the Instance reference identifies it.
    /// </summary>
    internal sealed class EncoderDefaults
    {
        protected internal static readonly EncoderDefaults Instance = new EncoderDefaults();
    }
}
