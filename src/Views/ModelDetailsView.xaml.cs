/*
 * Shows model details in a window by handing the given collection of model data to its view model.
 */
using RalraLin.ViewModels;
using System.Windows;
using System.Collections.ObjectModel;
using RalraLin.Models;

namespace RalraLin.Views
{
    /// <summary>
    /// Interaction logic for ModelDetailsView.xaml
    /// </summary>
    public partial class ModelDetailsView : Window
    {
        public ModelDetailsView(ObservableCollection<dgnModelData> ModelConfigGCSList)
        {
            // Runs first so DataContext exists before the cast below.
            InitializeComponent();
            ((ModelDetailsViewModel)DataContext).ModelConfigGCSList = ModelConfigGCSList;
        }
    }
}
