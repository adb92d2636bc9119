/*
 * Supplies the settings menu entries as three localized labels, looked up from application
 * resources when the view model is constructed.
 */
using MemoSpace.Model;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using System.Collections.Generic;
using System.Windows;

namespace MemoSpace.ViewModels.Setting
{
    public class UCSetMainViewModel : ViewModelBase
    {
        private IEventAggregator eventAggregator;

        private List<string> functions;
        public List<string> Functions
        {
            get => functions;
            set { functions = value; RaisePropertyChanged(nameof(Functions)); }
        }

        public UCSetMainViewModel(IEventAggregator _eventAggregator)
        {   
            eventAggregator = _eventAggregator;
            // The order here is the order of the list; each key must exist in the resources, since
            // ToString is called on every lookup result.
            Functions = new List<string>
            {
                Application.Current.Resources["GeneralSettings"].ToString(),
                Application.Current.Resources["SynchronizedDisk"].ToString(),
                Application.Current.Resources["UseGuide"].ToString()
            };
        }
    }
}
