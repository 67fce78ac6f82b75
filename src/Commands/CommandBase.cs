using System;
using System.Windows.Input;
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    /// <summary>
    /// Base of the window's commands: each one asks the view model whether it can run and what to
    /// run. WPF's CommandManager asks again whenever the input changes.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        #region Constructors
        protected CommandBase(MainWindowViewModel viewModel)
        {
            _ViewModel = viewModel;
        }
        #endregion Constructors

        #region Properties
        protected MainWindowViewModel _ViewModel { get; }
        #endregion Properties

        #region ICommand
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
        #endregion ICommand
    }
}
