using System.Windows.Input;
namespace VelneTra.Commands {
    /// <summary>
    /// An interface for command handlers.
    /// </summary>
    public interface ICommandSink {
        /// <summary>
        /// Determines if the given command can be executed.
        /// </summary>
        /// <param name="command">The command to probe.</param>
        /// <param name="source">The current command source.</param>
        /// <param name="originalSource">The original user command source.</param>
        /// <param name="parameter">The command parameter.</param>
        /// <param name="handled">A flag to set if and only if the command is handled.</param>
        /// <returns>true if the command can execute; otherwise false.</returns>
        bool CanExecuteCommand(ICommand command, object source, object originalSource, object parameter, out bool handled);

        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="source">The current command source.</param>
        /// <param name="originalSource">The original user command source.</param>
        /// <param name="parameter">The command parameter.</param>
        /// <param name="handled">A flag to set if and only if the command is handled.</param>
        void ExecuteCommand(ICommand command, object source, object originalSource, object parameter, out bool handled);
    }
}
