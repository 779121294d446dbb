namespace VelneTra.Model {
    /// <summary>
    /// Indicates the user account level.
    /// </summary>
    public enum UserAccountLevel : int {
        Free = 0,
        Standard = 1,
        Premium = 2,
    }
}
