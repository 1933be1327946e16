/*
 * Plain user control for batch adding by card reading; its code-behind only loads its markup.
 */
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// 读卡批量添加 (BatchAddViewModel)
    /// </summary>
    public partial class BatchAddControl : UserControl
    {
        public BatchAddControl()
        {
            InitializeComponent();
        }
    }
}
