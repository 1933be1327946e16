/*
 * The main window of a session: menu, shortcut row, content area and status bar, bound to
 * MainWindowViewModel (set by the login view model). Instance is the window of the current session;
 * popups are owned by it and dim it with the overlay. Closing it by the user ends the application,
 * while log out hides it first and closes it without ending the application.
 */
using MahApps.Metro.Controls;
using PatrolClient.ViewModel;
using System;
using System.ComponentModel;

namespace PatrolClient.View
{
    public partial class MainWindow : MetroWindow
    {
        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// Log out hides the window before closing it, so a close of a visible window is the user's.
        /// </summary>
        private bool closedByUser;

        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            MenuBar.DataContext = AppMenuViewModel.Instance;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            closedByUser = IsVisible;
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (Instance == this)
            {
                Instance = null;
            }
            if (closedByUser)
            {
                (DataContext as MainWindowViewModel)?.CloseMainWindow(sender, e);
            }
        }
    }
}
