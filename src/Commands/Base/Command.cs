/*
 * Abstract ICommand base that forwards CanExecuteChanged subscriptions to WPF's
 * CommandManager.RequerySuggested, so WPF requeries command state on its own; subclasses supply
 * CanExecute and Execute.
 */
using System;
using System.Windows.Input;

namespace LabelsMaker.Commands.Base
{
    abstract class Command : ICommand
    {
        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

    }
}
