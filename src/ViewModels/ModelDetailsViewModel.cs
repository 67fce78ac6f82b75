/*
 * Holds the model details window's rows as an observable list of dgnModelData, so bound views
 * follow items being added or removed. PropertyChanged is raised when the whole list is replaced.
 */
using System.Collections.ObjectModel;
using RalraLin.Models;

namespace RalraLin.ViewModels
{
    /// <summary>
    /// View model for the model details window: one row per model.
    /// </summary>
    public class ModelDetailsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties
        private ObservableCollection<dgnModelData> _ModelConfigGCSList = new ObservableCollection<dgnModelData>();

        public ObservableCollection<dgnModelData> ModelConfigGCSList
        {
            get
            {
                return _ModelConfigGCSList;
            }
            set
            {
                // Bindings keep the old collection until the notification below tells them of the
                // new one. There is no equality check, so assigning the same list still notifies.
                _ModelConfigGCSList = value;
                OnPropertyChanged("ModelConfigGCSList");
            }
        }
        #endregion Properties

        #region EventHandlers And OnPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // When no binding has subscribed yet, the notification is simply dropped.
            if (PropertyChanged != null)
            {
                // Notify interested parties. 
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion EventHandlers And OnPropertyChanged
    }
}
