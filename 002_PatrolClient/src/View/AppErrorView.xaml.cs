namespace PatrolClient.View
{
    /// <summary>
    /// 系统错误弹出窗口(AppErrorViewModel): 确定关闭窗口, 退出程序结束应用.
    /// </summary>
    public partial class AppErrorView : BasePopupView
    {
        public AppErrorView()
        {
            InitializeComponent();
        }
    }
}
