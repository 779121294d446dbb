using System.Windows;

namespace VelneTra.UI {
    /// <summary>
    /// Window location, state and size settings.
    /// </summary>
    public interface IConfigurableWindowSettings {

        #region Properties

        /// <summary>
        /// Get/set if this is the first run.
        /// </summary>
        bool IsFirstRun { get; set; }

        /// <summary>
        /// Get/set the location.
        /// </summary>
        Point WindowLocation { get; set; }

        /// <summary>
        /// Get/set the dimensions.
        /// </summary>
        Size WindowSize { get; set; }

        /// <summary>
        /// Get/set the current state.
        /// </summary>
        WindowState WindowState { get; set; }

        #endregion
    }
}
