/*
 * Fills the model configuration through the main window's view model:
 * canPopulateModelConfigCommand gates the action and PopulateModelConfigCommandMethod performs it
 * when invoked.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class PopulateModelConfigCommand : CommandBase
    {
        public PopulateModelConfigCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canPopulateModelConfigCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.PopulateModelConfigCommandMethod();
        }
    }
}
