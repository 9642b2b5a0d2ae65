using System;
using System.Windows.Input;

namespace Lanterex
{
    /// <summary>
    /// Command whose action takes the command parameter as a T. A null parameter gives default(T);
    /// a parameter of another type is converted, so "3" works for an int command.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        /// <summary>
        /// The action is held strongly, so its target stays alive whatever keepTargetAlive says.
        /// </summary>
        public RelayCommand(Action<T> execute, bool keepTargetAlive = false)
            : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(ToT(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(ToT(parameter));
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static T ToT(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            return parameter is T t ? t : (T)Convert.ChangeType(parameter, typeof(T));
        }
    }
}
