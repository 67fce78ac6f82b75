/*
 * Ties the apply action to the main window's view model, enabled while its canApplyCommand flag is
 * true and running ApplyCommandMethod when invoked.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class ApplyCommand : CommandBase
    {
        public ApplyCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canApplyCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.ApplyCommandMethod();
        }
    }
}
