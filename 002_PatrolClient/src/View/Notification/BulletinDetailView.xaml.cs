/*
 * Takes its view model from the caller, so the same view can show an existing bulletin or publish
 * a new one.
 */
using PatrolClient.ViewModel.Notification;

namespace PatrolClient.View.Notification
{
    /// <summary>
    /// 公告详情: 查看一条公告, 或从模板发布新公告
    /// </summary>
    public partial class BulletinDetailView : ShowContentView
    {
        public BulletinDetailView(BulletinDetailViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
