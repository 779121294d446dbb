namespace VelneTra.Model {
    /// <summary>
    /// Performs background work.
    /// </summary>
    public interface IBackgroundTaskWorker {

        /// <summary>
        /// Processes the given item.
        /// </summary>
        /// <param name="item">The item to process.</param>
        void ProcessItem(string item);

    }
}
