namespace Sentinels
{
    /// <summary>
    /// Sealed class without members; Instance is built once, when the type is first initialized.
    /// </summary>
    internal sealed class DecoderDefaults
    {
        protected internal static readonly DecoderDefaults Instance = new DecoderDefaults();
    }
}
