/*
 * The shortcut row under the menu: buttons for the common query modules of the user's station,
 * built like menu items (text from the content catalog, icon, click opens the screen). The items
 * follow the station's reader type, and the item of the screen being shown is marked current.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Group;
using System.Collections.ObjectModel;
using System.Linq;

namespace PatrolClient.ViewModel
{
    class AppShortcutViewModel : BindableBase
    {
        private static AppShortcutViewModel instance;
        /// <summary>
        /// Created on first read; log out sets it to null so the next session gets a new one.
        /// </summary>
        public static AppShortcutViewModel Instance
        {
            get => instance = instance ?? new AppShortcutViewModel();
            set => instance = value;
        }

        public ObservableCollection<ShortcutItem> Shortcuts { get; } = new ObservableCollection<ShortcutItem>();

        private AppShortcutViewModel() { }

        /// <summary>
        /// Rebuilds the row for the station: the reader module for RFID stations, the attachments
        /// for the others, the track playback for GPS stations, and the record, result, chart and
        /// bulletin screens for all.
        /// </summary>
        public void UpdateShortcut(StationInfo stationInfo)
        {
            Shortcuts.Clear();
            if (stationInfo?.RFID == true) Add(ContentEnum.ReadPatrol, "ReadPatrol");
            Add(ContentEnum.QueryRecords, "QueryRawData");
            Add(ContentEnum.QueryResults, "QueryResult");
            Add(ContentEnum.QueryChart, "QueryChart");
            if (stationInfo?.RFID == false) Add(ContentEnum.QueryAttachments, "QueryAttachments");
            if (stationInfo?.GPS == true) Add(ContentEnum.QueryLocation, "QueryLocation");
            Add(ContentEnum.BulletinList, "BulletinList");
            ContentChange(MainWindowViewModel.Instance.ContentName);
        }

        /// <summary>
        /// Marks the shortcut whose screen name is the one now shown; null marks none.
        /// </summary>
        public void ContentChange(string contentName)
        {
            foreach (ShortcutItem item in Shortcuts.ToList())
            {
                item.IsCurrent = contentName != null && item.Menu.Text == contentName;
            }
        }

        private void Add(ContentEnum content, string iconFileName)
        {
            Shortcuts.Add(new ShortcutItem(new AppMenuViewModel.MenuItem(content, iconFileName)));
        }
    }

    class ShortcutItem : BindableBase
    {
        public AppMenuViewModel.MenuItem Menu { get; }

        private bool _IsCurrent;
        public bool IsCurrent
        {
            get => _IsCurrent;
            set => SetProperty(ref _IsCurrent, value);
        }

        public ShortcutItem(AppMenuViewModel.MenuItem menu)
        {
            Menu = menu;
        }
    }
}
