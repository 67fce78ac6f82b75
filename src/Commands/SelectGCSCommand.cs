/*
 * Hands GCS selection to the main window's view model, enabled while canSelectGCSCommand is true
 * and carried out by SelectGCSCommandMethod.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class SelectGCSCommand : CommandBase
    {
        public SelectGCSCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canSelectGCSCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.SelectGCSCommandMethod();
        }
    }
}
