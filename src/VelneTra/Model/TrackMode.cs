/*
 * Names three track modes; Sequential is zero, so it is the default.
 */
namespace VelneTra.Model {
    public enum TrackMode : int {
        Sequential = 0,
        RepeatOne = 1,
        Shuffle = 2,
    }
}
