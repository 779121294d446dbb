/*
 * Names the modes a search can use; Any is zero, so it is the default.
 */
namespace VelneTra.Model {
    public enum SearchMode : int {
        Any = 0,
        Title = 1,
        Artist = 2,
        Album = 3,
        Genre = 4,
    }
}
