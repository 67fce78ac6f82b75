/*
 * Lets the main window pick a folder through its view model, enabled while canFolderSelectCommand
 * is true, with FolderSelectCommandMethod doing the work on execution.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class FolderSelectCommand : CommandBase
    {
        public FolderSelectCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canFolderSelectCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.FolderSelectCommandMethod();
        }
    }
}
