namespace VelneTra.Model {
    /// <summary>
    /// Returns a bound value.
    /// </summary>
    public delegate object GetBoundValue();
}
