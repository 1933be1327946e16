/*
 * Each instance binds to the shared AppShortcutViewModel.Instance, so every copy of this control
 * shows and changes the same state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using PatrolWebApi;

namespace PatrolClient.View
{
    /// <summary>
    /// 常用模块快捷方式
    /// </summary>
    public partial class AppShortcutView : UserControl
    {
        public AppShortcutView()
        {
            InitializeComponent();
            this.DataContext = ViewModel.AppShortcutViewModel.Instance;
        }
    }
}
