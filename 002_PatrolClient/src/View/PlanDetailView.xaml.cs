/*
 * Binds the caller's view model first and then asks it to load its server data, so bindings see
 * the loaded values.
 */
using PatrolClient.ViewModel;

namespace PatrolClient.View
{
    /// <summary>
    /// 巡检计划详情: 基本信息, 每日时间, 按周或按月排班
    /// </summary>
    public partial class PlanDetailView : ShowContentView
    {
        public PlanDetailView(PlanDetailViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.LoadServerDatas();
        }
    }
}
