/*
 * Bulletin list view; each construction makes a new BulletinsViewModel as its data context.
 */
using PatrolClient.ViewModel.Notification;

namespace PatrolClient.View.Notification
{
    /// <summary>
    /// 公告列表
    /// </summary>
    public partial class BulletinsView : ShowContentView
    {
        public BulletinsView()
        {
            InitializeComponent();
            DataContext = new BulletinsViewModel();
        }
    }
}
