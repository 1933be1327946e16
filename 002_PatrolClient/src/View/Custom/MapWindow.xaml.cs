/*
 * Shows one route's map in a dialog window. The constructor wraps the route in a new view model
 * and binds it. The map is loaded into the embedded browser only after the window content has
 * rendered, and Escape closes the window.
 */
using PatrolClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PatrolClient.ViewModels;
using Microsoft.Practices.Prism.Commands;
using PatrolModel.Extention;
using PatrolModel.Extension;
using PatrolModel.App;
using PatrolModel.Setting;
using Winform = System.Windows.Forms;

namespace PatrolClient.View.Custom
{
    public partial class MapWindow : Window
    {
        private MapWindowViewModel VM;
        public MapWindow(Route route)
        {
            InitializeComponent();
            VM = new MapWindowViewModel() { Route = route };
            this.DataContext = VM;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            VM.InitMap(webBrowser);
        }

        private void Esc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) this.Close();
            // Every key press reaching this handler is marked handled, not only Escape.
            e.Handled = true;
        }
    }
}
