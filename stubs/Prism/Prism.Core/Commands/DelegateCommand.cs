// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// A command without a parameter that calls delegates.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>
        /// Creates a command that can always execute.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        /// <summary>
        /// Creates a command with an execute and a can-execute delegate.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Runs the execute delegate.
        /// </summary>
        public void Execute()
        {
            execute();
        }

        /// <summary>
        /// Returns the result of the can-execute delegate.
        /// </summary>
        public bool CanExecute()
        {
            return canExecute();
        }

        /// <summary>
        /// Raises CanExecuteChanged on the synchronization context captured at construction, if any.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandEvents.Raise(CanExecuteChanged, this, context);
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }
    }

    /// <summary>
    /// A command with a parameter of type T that calls delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>
        /// Creates a command that can always execute.
        /// </summary>
        public DelegateCommand(Action<T> execute)
            : this(execute, _ => true)
        {
        }

        /// <summary>
        /// Creates a command with an execute and a can-execute delegate.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Runs the execute delegate with the parameter.
        /// </summary>
        public void Execute(T parameter)
        {
            execute(parameter);
        }

        /// <summary>
        /// Returns the result of the can-execute delegate for the parameter.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return canExecute(parameter);
        }

        /// <summary>
        /// Raises CanExecuteChanged on the synchronization context captured at construction, if any.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandEvents.Raise(CanExecuteChanged, this, context);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(Cast(parameter));
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default : (T)parameter;
        }
    }

    internal static class CommandEvents
    {
        internal static void Raise(EventHandler handler, object sender, SynchronizationContext context)
        {
            if (handler == null)
            {
                return;
            }

            if (context != null && context != SynchronizationContext.Current)
            {
                context.Post(_ => handler(sender, EventArgs.Empty), null);
            }
            else
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}
