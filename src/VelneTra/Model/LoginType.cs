namespace VelneTra.Model {
    /// <summary>
    /// The type of this instance login.
    /// </summary>
    public enum LoginType : int {
        VelneTra = 0,
        Facebook = 1,
    }
}
