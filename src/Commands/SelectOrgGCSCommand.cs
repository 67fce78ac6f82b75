/*
 * Passes the SelectOrgGCS action to the main window's view model, whose canSelectOrgGCSCommand
 * flag enables it and whose SelectOrgGCSCommandMethod runs it.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class SelectOrgGCSCommand : CommandBase
    {
        public SelectOrgGCSCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canSelectOrgGCSCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.SelectOrgGCSCommandMethod();
        }
    }
}
