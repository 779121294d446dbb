namespace VelneTra.Cache {
    #region CacheSizeStrategy enum

    /// <summary>
    /// Indicates the strategy with which to configure the various cache
    /// properties.
    /// </summary>
    public enum CacheSizeStrategy : int {
        Fixed = 0,
        Dynamic = 1,
    }
    #endregion
}
