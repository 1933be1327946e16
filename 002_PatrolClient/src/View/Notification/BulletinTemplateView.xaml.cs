/*
 * Bulletin template view that creates a new view model each time it is constructed.
 */
using PatrolClient.ViewModel.Notification;

namespace PatrolClient.View.Notification
{
    /// <summary>
    /// 公告模板
    /// </summary>
    public partial class BulletinTemplateView : ShowContentView
    {
        public BulletinTemplateView()
        {
            InitializeComponent();
            DataContext = new BulletinTemplateViewModel();
        }
    }
}
