/*
 * Adds print and Excel export commands to content views. Both commands are enabled only while the
 * subclass's CanExport is true, and subclasses must call UpdateExportStatus when that changes.
 * Exporting a Telerik grid asks for a file name, shows a progress dialog and exports
 * asynchronously. Any other control goes through ExcelExporter with a generated name.
 */
using PatrolClient.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public abstract class ExportableContentViewModel : ShowContentViewModel
    {

        protected virtual string ExportFileName { get { return "巡检客户端信息导出"; } }

        public DelegateCommand<Control> CPrint { get; set; }
        public DelegateCommand<Control> CExportExcel { get; set; }

        public string LatestExportExcelFileName { get; private set; }

        public ExportableContentViewModel()
        {
            // The control passed as the command parameter is handed straight to Print.
            CPrint = new DelegateCommand<Control>((gridview) => { Print(gridview); },
                                                  (c) => { return CanExport; });

            CExportExcel = new DelegateCommand<Control>
             (
                 (c) => { ExportExcel(c); },
                 (c) => { return CanExport; }
             );

            // CanExport is evaluated here during base construction, before derived constructor
            // bodies run; derived field initializers have already run by then.
            UpdateExportStatus();
        }

        public abstract bool CanExport { get; }

        public abstract void Print(Control control);

        /// <summary>
        /// The method is async void, so exceptions here are not observed by the command caller.
        /// </summary>
        public virtual async void ExportExcel(Control control)
        {
            var dialog = new SaveFileDialog();
            Telerik.Windows.Controls.GridView.GridViewDataControl gridView = control as Telerik.Windows.Controls.GridView.GridViewDataControl;
            if (gridView != null)
            {
                string defaultExt = "xls";
                // The proposed name takes the form ExportFileName_yyyyMMdd_HHmmss, while the
                // fallback path below uses a hyphen between date and time.
                dialog.FileName = $"{ExportFileName}_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}";// Default file name
                dialog.DefaultExt = defaultExt;
                dialog.Filter = string.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", defaultExt, "Excel"); // Filter files by extension
                dialog.FilterIndex = 1;
                if (dialog.ShowDialog() == true)
                {
                    // The progress dialog is opened before the export starts and is closed only by
                    // the completion callback.
                    var progressController = await MainWindowViewModel.DialogCoordinator.ShowProgressAsync(MainWindowViewModel.Instance, "正在导出...", "请耐心等待");
                    progressController.SetIndeterminate();
                    gridView.ExportAsync(dialog.OpenFile(),
                        async () =>
                        {
                            progressController.SetProgress(0);
                            progressController.SetTitle("导出成功");
                            progressController.SetMessage("");
                            await Task.Delay(1000);
                            await progressController.CloseAsync();

                            // Set only after the progress dialog has closed, one second after
                            // completion, so it still holds the previous path while an export is
                            // running.
                            LatestExportExcelFileName = dialog.FileName;
                        },
                    new GridViewExportOptions()
                    {
                        Format = ExportFormat.ExcelML,
                        ShowColumnHeaders = true,
                        ShowColumnFooters = true,
                        ShowGroupFooters = true,
                        Encoding = Encoding.UTF8
                    }, true);
                }
            }
            else
            {
                // Non-grid controls skip the save dialog and progress display entirely.
                ExcelExporter.Export(control, $"{ExportFileName}_{DateTime.Now.ToString("yyyyMMdd-HHmmss")}", isPortrait: true);
            }
        }

        /// <summary>
        /// Makes bound buttons query CanExport again; without this call they keep their old enabled
        /// state.
        /// </summary>
        public void UpdateExportStatus()
        {
            CPrint.RaiseCanExecuteChanged();
            CExportExcel.RaiseCanExecuteChanged();
        }
    }
}
