/*
 * Routes the OrgNoGCS action to the main window's view model, enabled by canOrgNoGCSCommand and
 * carried out by OrgNoGCSCommandMethod.
 */
using RalraLin.ViewModels;

namespace RalraLin.Commands
{
    public class OrgNoGCSCommand : CommandBase
    {
        public OrgNoGCSCommand(MainWindowViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return _ViewModel.canOrgNoGCSCommand;
        }

        public override void Execute(object parameter)
        {
            _ViewModel.OrgNoGCSCommandMethod();
        }
    }
}
