namespace VelneTra.Model {
    /// <summary>
    /// Indicates the sound output driver to use during playback.
    /// </summary>
    public enum SoundOutputDriver : int {
        DirectSound = 0,
        WaveOut = 1,
    }
}
