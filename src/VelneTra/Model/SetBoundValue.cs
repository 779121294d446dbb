namespace VelneTra.Model {
    /// <summary>
    /// Sets a bound value.
    /// </summary>
    /// <param name="value">The value to set.</param>
    /// <returns>true if the value was set; otherwise false.</returns>
    public delegate bool SetBoundValue(object value);
}
