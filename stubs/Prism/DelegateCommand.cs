// Stand-in for Prism (not served here): commands made of an execute delegate and an optional can-execute one.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>The <see cref="ICommand"/> part shared by the delegate commands.</summary>
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Invokes the handlers at once on the calling thread, where Prism posts them to the
        /// SynchronizationContext captured when the command was made.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => CanExecuteWith(parameter);

        void ICommand.Execute(object parameter) => ExecuteWith(parameter);

        protected abstract bool CanExecuteWith(object parameter);

        protected abstract void ExecuteWith(object parameter);
    }

    /// <summary>A command without a parameter.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute?.Invoke() ?? true;

        protected override bool CanExecuteWith(object parameter) => CanExecute();

        protected override void ExecuteWith(object parameter) => Execute();
    }

    /// <summary>A command with a parameter of type <typeparamref name="T"/> (null gives default).</summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        /// Accepts any T, while Prism throws InvalidCastException here when T is a value type that
        /// is not Nullable.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute(T parameter) => _execute(parameter);

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        protected override bool CanExecuteWith(object parameter) => CanExecute(parameter == null ? default : (T)parameter);

        protected override void ExecuteWith(object parameter) => Execute(parameter == null ? default : (T)parameter);
    }
}
