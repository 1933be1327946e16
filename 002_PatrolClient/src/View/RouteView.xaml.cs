/*
 * Builds the route screen, choosing its view model from the signed-in station's capabilities, and
 * shapes the Telerik grid's ExcelML export so each route row is followed by a caption row and one
 * row per place. The styles registered in InitializingExcelMLStyles are the ones referenced by id
 * in ElementExporting and in the markup written by ElementExported. The other views only build
 * their XAML and attach a new view model.
 */
using PatrolClient.ViewModel;
using System.Security;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace PatrolClient.View
{
    /// <summary>
    /// RouteView.xaml 的交互逻辑
    /// </summary>
    public partial class RouteView : ShowContentView
    {
        /// <summary>
        /// Holds the same object as DataContext; it is assigned only in InitViewModel.
        /// </summary>
        private BaseRoutesViewModel ViewModel;

        public RouteView()
        {
            InitializeComponent();
            InitViewModel();
        }

        /// <summary>
        /// 初始化 VeiwModel
        /// </summary>
        public void InitViewModel()
        {
            // BLE is checked before RFID, so a station with both gets the map view model; a null
            // station or station info falls through to the base view model.
            if (MainWindowViewModel.UserStation?.StationInfo?.BLE == true)
            {
                this.DataContext = this.ViewModel = new MapRouteViewModel(); 
                return;
            }
            else if(MainWindowViewModel.UserStation?.StationInfo?.RFID == true)
            {
                this.DataContext = this.ViewModel = new RfidRouteViewModel();
                return;
            }                     
            this.DataContext = this.ViewModel = new BaseRoutesViewModel();
        }

        private void ExportView_ElementExported(object sender, GridViewElementExportedEventArgs e)
        {
            if (e.Element == ExportElement.Row)
            {
                // For a row whose context is not a route, the cast gives null and nothing extra is
                // written.
                RouteItemVM routeItem = e.Context as RouteItemVM;
                if (routeItem != null)
                {
                    // Runs after the route row itself, so a route with two places adds three rows:
                    // this caption row, then one row per place.
                    e.Writer.Write("<Row><Cell  ss:Index='1'><Data ss:Type='String' ss:Style='contentStyle'>地点名称</Data></Cell><Cell  ss:Index='2'><Data ss:Type='String' ss:Style='contentStyle'>地点卡号</Data></Cell></Row>");
                    foreach (PlaceItemVM item in routeItem.Places)
                    {
                        // Escape turns characters such as & and < into entities so a place name or
                        // card cannot break the ExcelML markup.
                        e.Writer.Write("<Row><Cell  ss:Index='1'><Data ss:Type='String'>" + SecurityElement.Escape(item.Place.Name) + "</Data></Cell><Cell  ss:Index='2'><Data ss:Type='String'>" + SecurityElement.Escape(item.Place.Card) + "</Data></Cell></Row>");
                    }
                }
            }
        }

        private void ExportView_ElementExporting(object sender, GridViewElementExportingEventArgs e)
        {
            if (e.Element == ExportElement.Row)
            {
                (e.VisualParameters as GridViewExcelMLVisualExportParameters).StyleId = "headerStyle";
            }
        }

        private void ExportView_InitializingExcelMLStyles(object sender, ExcelMLStylesEventArgs e)
        {
            // These ids must match the style names used in ElementExporting and in the written row
            // markup.
            ExcelMLStyle headerStyle = new ExcelMLStyle("headerStyle");
            headerStyle.Alignment.Horizontal = Telerik.Windows.Controls.GridView.ExcelMLHorizontalAlignment.Center;
            headerStyle.Font.Size = 14;
            headerStyle.Font.Bold = true;
            e.Styles.Add(headerStyle);

            ExcelMLStyle customItemStyle = new ExcelMLStyle("contentStyle");
            customItemStyle.Alignment.Horizontal = Telerik.Windows.Controls.GridView.ExcelMLHorizontalAlignment.Left;
            customItemStyle.Font.Size = 12;
            e.Styles.Add(customItemStyle);
        }
    }

    public partial class QueryLocationView : ShowContentView
    {
        public QueryLocationView()
        {
            InitializeComponent();
            // The view model receives this view's Browser element.
            this.DataContext = new QueryLocationViewModel(this.Browser);
        }
    }

    public partial class QueryAttachmentsView : ShowContentView
    {
        public QueryAttachmentsView()
        {
            InitializeComponent();
            this.DataContext = new QueryAttachmentsViewModel();
        }
    }

    public partial class ReadPatrolView : ShowContentView
    {
        public ReadPatrolView()
        {
            InitializeComponent();
            this.DataContext = new ReadPatrolViewModel();
        }
    }



    public partial class ReadHitView : ShowContentView
    {
        public ReadHitView()
        {
            InitializeComponent();
            this.DataContext = new ReadHitViewModel();
        }
    }
}
