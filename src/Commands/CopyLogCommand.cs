/*
 * Forwards the copy-log action to the main window's view model: canCopyLogCommand decides whether
 * it is enabled, and CopyLogCommandMethod does the work.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class CopyLogCommand : CommandBase
    {
        public CopyLogCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canCopyLogCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.CopyLogCommandMethod();
        }
    }
}
