namespace Sentinels
{
    /// <summary>
    /// Enum whose three named values run one to three; zero, the default, has no name.
    /// </summary>
    public enum Level
    {
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
    }
}
