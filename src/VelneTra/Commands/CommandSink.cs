/*
 * Keeps one pair of can-run and run handlers per command and binds those pairs to a target
 * element. HookUp binds all of them at once, and commands registered afterwards are bound one by
 * one. The bindings look up their handlers when the event fires, so the pair registered at that
 * moment is the one that runs. A command with no registered pair is left unhandled so routing can
 * continue.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace VelneTra.Commands
{
    /// <summary>
    /// Keeps the registered command handlers and binds them on a window.
    /// </summary>
    public abstract class CommandSink : ICommandSink
    {
        public delegate bool CanExecuteHandler(CommandData d);
        public delegate void ExecuteHandler(CommandData d);

        readonly Dictionary<ICommand, KeyValuePair<CanExecuteHandler, ExecuteHandler>> handlers = new Dictionary<ICommand, KeyValuePair<CanExecuteHandler, ExecuteHandler>>();
        UIElement target;

        /// <summary>
        /// Source holds the event's original source and Sender the object that raised the binding
        /// event, which is not how the routed-event arguments name them.
        /// </summary>
        public sealed class CommandData
        {
            public ICommand Command { get; set; }
            public object Source { get; set; }
            public object Sender { get; set; }
            public object Param { get; set; }
        }

        protected abstract UIElement CommandTarget { get; }

        protected void RegisterCommand(ICommand command, CanExecuteHandler canExecute, ExecuteHandler execute)
        {
            // Registering a command again replaces its pair. If HookUp has already run, another
            // binding is added, but both bindings resolve through the dictionary to the newest
            // pair.
            handlers[command] = new KeyValuePair<CanExecuteHandler, ExecuteHandler>(canExecute, execute);
            if (target != null)
                Bind(command);
        }

        protected void HookUp()
        {
            // The target is read once, so a later change to CommandTarget has no effect on
            // existing bindings.
            target = CommandTarget;
            foreach (ICommand command in handlers.Keys)
                Bind(command);
        }

        void Bind(ICommand command)
        {
            target.CommandBindings.Add(new CommandBinding(command,
                (s, e) => { ExecuteCommand(e.Command, s, e.OriginalSource, e.Parameter, out bool handled); e.Handled = handled; },
                (s, e) => { e.CanExecute = CanExecuteCommand(e.Command, s, e.OriginalSource, e.Parameter, out bool handled); e.Handled = handled; }));
        }

        public bool CanExecuteCommand(ICommand command, object source, object originalSource, object parameter, out bool handled)
        {
            handled = handlers.TryGetValue(command, out KeyValuePair<CanExecuteHandler, ExecuteHandler> h);
            // An unknown command reports handled as false and cannot run, which lets the routed
            // event reach other bindings.
            return handled && h.Key(new CommandData { Command = command, Source = originalSource, Sender = source, Param = parameter });
        }

        public void ExecuteCommand(ICommand command, object source, object originalSource, object parameter, out bool handled)
        {
            handled = handlers.TryGetValue(command, out KeyValuePair<CanExecuteHandler, ExecuteHandler> h);
            if (handled)
                h.Value(new CommandData { Command = command, Source = originalSource, Sender = source, Param = parameter });
        }
    }
}
