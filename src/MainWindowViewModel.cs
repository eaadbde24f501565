/*
 * The model of the main window: the tabs and which of them is selected. MainWindow binds its tab
 * control to TabCollection and BrowserTabControlSelectedIndex, and the tabs reach the model through
 * MainWindow.DataContextX to switch to the next tab or to add a tab for a page's new window. A model
 * built with true opens tabs_count tabs; the one built with false, before settings are loaded, has
 * none.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GetManySubmits
{
    internal class MainWindowViewModel : INotifyPropertyChanged
    {
        private int _BrowserTabControlSelectedIndex;

        public ObservableCollection<BrowserTabItemViewModel> TabCollection { get; } = new();

        /// <summary>
        /// Bound two-way to the tab control's SelectedIndex, so setting it here switches the tab.
        /// </summary>
        public int BrowserTabControlSelectedIndex
        {
            get { return _BrowserTabControlSelectedIndex; }
            set
            {
                if (value != _BrowserTabControlSelectedIndex)
                {
                    _BrowserTabControlSelectedIndex = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BrowserTabControlSelectedIndex"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With tabs false no tab is made: GlobalSettings is still empty then.
        /// </summary>
        public MainWindowViewModel(bool tabs)
        {
            if (!tabs)
            {
                return;
            }
            int count = Convert.ToInt32(Sqlite.GlobalSettings["tabs_count"]);
            for (int i = 0; i < count; i++)
            {
                TabCollection.Add(new BrowserTabItemViewModel());
            }
        }
    }
}
