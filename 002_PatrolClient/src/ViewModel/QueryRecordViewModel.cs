/*
 * Lets the user query patrol records by date range, show them, export them to Excel (optionally
 * with their attachments) and print them. Reset builds the date range, and its change callback
 * re-checks CanQuery, which gates the query command. After a load, AfterLoadDatas keeps unmodified
 * clones and fills each record's Station from the user's related stations. The rich export first
 * has the Telerik grid write the rows, then downloads photos, reopens that file with Aspose and
 * writes each row's attachments from RowAttachments into the cells to the right of the record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using PatrolClient.Print;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View;
using PatrolClient.View.Custom;
using PatrolModel.Extension;
using PatrolModel.Records;
using PatrolWebApi;
using Telerik.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using Aspose.Cells;
using Telerik.Windows.Controls.GridView;
using System.Drawing.Imaging;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Query view model for patrol records; loading, paging and plain export come from
    /// BaseQueryDataViewModel.
    /// </summary>
    public class QueryRecordViewModel : BaseQueryDataViewModel<PatrolRecord>
    {
        public DelegateCommand CQuery { get; set; }
        public DelegateCommand CReset { get; set; }

        /// <summary>
        /// Clones of the loaded records, taken before Station is overwritten, so they keep the
        /// values the query returned.
        /// </summary>
        public List<PatrolRecord> OriginRecords { get; set; }
        public DelegateCommand<PatrolRecord> CPatrolDetail { get; set; }
        // 巡检详情不像巡检记录有主键区分，也不像异常、考核记录有数量限制，所以只能保存到model中
        public Dictionary<int, ICollection<Attachment>> RowAttachments = new Dictionary<int, ICollection<Attachment>>();

        /// <summary>
        /// Reset must run last because its date callback and RaiseCanExecuteChanged both use
        /// CQuery, which has to exist by then.
        /// </summary>
        public QueryRecordViewModel()
        {
            CQuery = new DelegateCommand(LoadDatas, CanQuery);
            CReset = new DelegateCommand(Reset);
            // Opens the attachment window for the clicked record as a modal dialog.
            CPatrolDetail = new DelegateCommand<PatrolRecord>(pr => {
                new AttachmentsWindow(pr).ShowDialog();
            });

            Reset();
        }

        /// <summary>
        /// Each access creates a new invoker, so no query state carries over between loads.
        /// </summary>
        public override IQueryStationInfo<PatrolRecord> Querier { get { return new PatrolRecordInvoker(); } }

        /// <summary>
        /// Error is cleared first so a validation message from CanQuery does not stay visible after
        /// a finished query.
        /// </summary>
        protected override void AfterLoadDatas(int responseStatus)
        {
            Error = null;
            base.AfterLoadDatas(responseStatus);
            switch (responseStatus)
            {
                case ApiResponseStatus.SUCCESSFUL:
                    AppStatusViewModel.Instance.ShowInfo(LanLoader.Load(LanKey.QueryComplete), 2);
                    OriginRecords = new List<PatrolRecord>();
                    // Iterates a ToList snapshot of Datas while each record is cloned and then
                    // changed.
                    Datas.ToList().ForEach(p =>
                    {
                        // The clone is taken before Station is assigned, so OriginRecords never
                        // holds the resolved station.
                        OriginRecords.Add(p.Clone() as PatrolRecord);
                        // 由于工区巡检记录只返回了stationId,然后由电脑端反查iStationName, 但是不查询车站信息接口时并不能获取到车站名称，所以暂时需要做处理。
                        p.Station = MainWindowViewModel.UserStation.GetRelatedStations(false, true, true)
                        .FirstOrDefault(s => s.StationId == p.StationId);
                    });
                    break;
                // An empty result also empties OriginRecords; any other status leaves the previous
                // OriginRecords in place.
                case ApiResponseStatus.NONE_DATA:
                    AppStatusViewModel.Instance.ShowInfo("没有符合查询条件的数据", 5);
                    OriginRecords = new List<PatrolRecord>();
                    break;
                default:
                    break;
            }
        }

        private void Reset()
        {
            // With RecordQueryPeriod set to 7, the range runs from the start of the day seven days
            // ago to the end of today. The callback re-evaluates CanQuery whenever the dates
            // change.
            DateQueryInfo = new DateQueryInfo(
                DateTime.Now.SetBeginOfDay().AddDays(-SettingManager.Instance.RecordQueryPeriod),
                DateTime.Now.SetEndOfDay(),
                () => CQuery.RaiseCanExecuteChanged());
            // With AutoQuery on, a reset also reloads right away, including the first time from
            // the constructor.
            if (SettingManager.Instance.AutoQuery)
                LoadDatas();
            CQuery.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Besides answering the command, this sets or clears Error as a side effect, so every
        /// CanExecute check refreshes the message shown.
        /// </summary>
        private bool CanQuery()
        {
            if (DateQueryInfo.CanQuery(out var error))
            {
                Error = null;
                return true;
            }
            else
            {
                Error = error;
                return false;
            }
        }

        // The export process consists of two steps: first, we use telerik's export file method to generate an excel file without any pictures in the cells,
        // then we use the Aspose's library to load the excel file we just created and the attached files(photos) to insert the photos into the set cells.
        // And then we overwrite the xls file with new content.
        public async override void ExportExcel(System.Windows.Controls.Control control)
        {
            // Three choices: plain export, export with attachment text and pictures, or cancel,
            // which is the focused default.
            var result = await ShowMetroDialogViewModel.DialogCoordinator.ShowMessageAsync(MainWindowViewModel.Instance,
    "请选择导出内容:",
    "[导出记录]: " + "只将巡检记录导出，不包含巡检详情。\n"
    + "[同时导出图片及文字]: " + "导出巡检记录,并将巡检详情中的图片、文本插入到表格中。该操作将下载所需图片，比较耗时，请耐心等待。\n"
    ,
    MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, new MahApps.Metro.Controls.Dialogs.MetroDialogSettings()
    {
        AffirmativeButtonText = "导出记录",
        NegativeButtonText = "同时导出图片及文字",
        FirstAuxiliaryButtonText = "取消",
        DefaultButtonFocus = MahApps.Metro.Controls.Dialogs.MessageDialogResult.FirstAuxiliary
    });

            if (result == MahApps.Metro.Controls.Dialogs.MessageDialogResult.FirstAuxiliary)
            {
                // do nothing, just return.
            }
            else if (result == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
            {
                base.ExportExcel(control);
            }
            else if (result == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Negative)
            {
                // Only grid data controls can be exported this way; any other control ends the
                // export silently.
                GridViewDataControl gridViewDataControl = control as GridViewDataControl;
                if (gridViewDataControl == null) return;
                string defaultExt = "xls";
                // The suggested name is the localized export name plus a yyyyMMdd_HHmmss
                // timestamp.
                SaveFileDialog dialog = new SaveFileDialog
                {
                    FileName = ExportFileName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"),
                    DefaultExt = defaultExt,
                    Filter = string.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", defaultExt, "Excel"),
                    FilterIndex = 1
                };
                // Cancelling the save dialog stops here, before any progress dialog opens.
                if (dialog.ShowDialog() != true) return;
                Stream stream = dialog.OpenFile();

                ProgressDialogController progressController = await ShowMetroDialogViewModel.DialogCoordinator.ShowProgressAsync(MainWindowViewModel.Instance, "巡检记录导出中...",
    "正在导出表格数据...");
                // The progress stays indeterminate while the grid writes the table, since no count
                // is known yet.
                progressController.SetIndeterminate();

                // The callback runs after the grid export finishes, so the Aspose step below reads
                // a complete ExcelML file from dialog.FileName.
                gridViewDataControl.ExportAsync(stream, async () =>
                {
                    // now get started to process the image attachments.
                    AttachmentInvoker invoker = new AttachmentInvoker();
                    // Photos from every row are gathered into one list so that all downloads
                    // happen before any cell is written.
                    var photos = RowAttachments.SelectMany(a => a.Value).Where(att => att.Type == Attachment.AttachmentType_Photo).ToList();
                    progressController.Maximum = photos.Count();
                    for (int i = 0; i < photos.Count; i++)
                    {
                        progressController.SetMessage(string.Format("正在下载所需图片: {0}/{1}", i + 1, photos.Count));
                        progressController.SetProgress(i + 1);
                        // A photo already at its local path is not downloaded again, but it still
                        // advances the progress count.
                        if (File.Exists(photos[i].GetLocalFilePath())) continue;
                        await invoker.DownloadAttachment(photos[i].Content, photos[i].GetLocalFilePath());
                    }

                    // The workbook work is run on Task.Run further down so that image decoding and
                    // saving do not block the UI thread.
                    Action action = () =>
                    {
                        Workbook wb = new Workbook(dialog.FileName);
                        Worksheet ws = wb.Worksheets[0];
                        // rowIndex only counts progress from 1; the worksheet row comes from each
                        // dictionary key.
                        int rowIndex = 1, maxColumnWidth = 500;
                        progressController.Maximum = RowAttachments.Count;
                        // One MemoryStream is reused for every picture and is emptied with
                        // SetLength(0) before each encode.
                        using (MemoryStream stm = new MemoryStream())
                        {
                            foreach (var item in RowAttachments)
                            {
                                progressController.SetProgress(rowIndex);
                                progressController.SetMessage(string.Format("正在导出巡检详情: {0}/{1}", rowIndex++, RowAttachments.Count));
                                // The attachments of a row fill columns from index 7 rightward,
                                // one attachment per column.
                                int attachmentColIndex = 7;
                                foreach (var att in item.Value)
                                {
                                    // The dictionary key is used directly as the worksheet row
                                    // index, so keys must match rows in the exported sheet.
                                    Cell cell = ws.Cells[item.Key, attachmentColIndex++];
                                    var msg = string.Format("{0}    [员工]{1}", att.Time, att.EmployeeName);
                                    if (att.Type == Attachment.AttachmentType_Text)
                                        msg += " [文字内容]:" + att.Content;

                                    // Each attachment column is widened to at least 500 pixels, so
                                    // the text line is readable even without a picture.
                                    if (ws.Cells.GetColumnWidthPixel(cell.Column) < maxColumnWidth)
                                        ws.Cells.SetColumnWidthPixel(cell.Column, maxColumnWidth);
                                    cell.PutValue(msg);
                                    if (att.Type == Attachment.AttachmentType_Photo)
                                    {
                                        // A photo whose download failed keeps its text and gets an
                                        // error note instead of a picture.
                                        if (!File.Exists(att.GetLocalFilePath()))
                                        {
                                            cell.PutValue(msg + " [系统信息]图片下载失败!!!");
                                            continue;
                                        }

                                        stm.SetLength(0);
                                        var bmp = WebpImageUtil.DecodeFromPath(att.GetLocalFilePath());
                                        bmp.Save(stm, ImageFormat.Png);
                                        var picWidth = bmp.Width;
                                        var picHeight = bmp.Height;
                                        int topFromCell = 20;
                                        int maxHeight = 545 - topFromCell, maxWidth = 1000;
                                        // Scales the image down to fit 1000 by 525 pixels. A
                                        // 2000x1000 photo gives 2.0 against about 1.9, so width
                                        // wins: 1000 by 500. An 800x1200 photo gives 0.8 against
                                        // about 2.29, so height wins: 525 by 350 (integer
                                        // division). Smaller images keep their size.
                                        bool restrictedByWidth = (double)bmp.Width / maxWidth > (double)bmp.Height / maxHeight;
                                        if (bmp.Width > maxWidth || bmp.Height > maxHeight)
                                        {
                                            if (restrictedByWidth)
                                            {
                                                picWidth = maxWidth;
                                                picHeight = picWidth * bmp.Height / bmp.Width;
                                            }
                                            else
                                            {
                                                picHeight = maxHeight;
                                                picWidth = picHeight * bmp.Width / bmp.Height;
                                            }
                                        }
                                        bmp.Dispose();
                                        // The column and row only grow to fit the picture and
                                        // never shrink, so the largest picture in a column or row
                                        // decides its size.
                                        if (picWidth > ws.Cells.GetColumnWidthPixel(cell.Column))
                                            ws.Cells.SetColumnWidthPixel(cell.Column, picWidth);
                                        if (picHeight > ws.Cells.GetRowHeightPixel(cell.Row))
                                            ws.Cells.SetRowHeightPixel(cell.Row, picHeight);

                                        var picIndex = ws.Pictures.Add(cell.Row, cell.Column, stm);
                                        var pic = ws.Pictures[picIndex];
                                        pic.Top = topFromCell;
                                        pic.Width = picWidth;
                                        // The picture sits 20 pixels below the top of the cell,
                                        // leaving room for the text line, and fills the rest of
                                        // the row's height.
                                        pic.Height = ws.Cells.GetRowHeightPixel(cell.Row) - topFromCell;
                                    }
                                }
                            }
                        }

                        // The file is saved as Xlsx under the chosen name, which may end in .xls,
                        // hence the note about the format and extension mismatch.
                        progressController.SetMessage("正在保存文件...\n打开导出文件时提示格式与扩展名不匹配,是正常情况,请点击确认并继续打开.");
                        progressController.SetIndeterminate();
                        wb.Save(dialog.FileName, SaveFormat.Xlsx);
                        wb.Dispose();
                    };
                    // Awaiting here keeps the success message and closing of the dialog until
                    // after the file is fully saved.
                    await Task.Run(action);

                    progressController.SetTitle("导出成功!");
                    progressController.SetMessage("正在打开所在文件夹...");
                    await Task.Delay(1000);

                    await progressController.CloseAsync();
                    // Explorer's /select switch opens the containing folder with the exported file
                    // highlighted.
                    Process.Start("Explorer", "/select," + dialog.FileName);
                }, new GridViewExportOptions()
                {
                    Encoding = Encoding.UTF8,
                    Format = ExportFormat.ExcelML,
                    ShowColumnFooters = true,
                    ShowColumnHeaders = true,
                    ShowGroupFooters = true,
                }, true);
            }
        }

        /// <summary>
        /// The localized menu title is the base of the suggested export file name.
        /// </summary>
        protected override string ExportFileName
        {
            get
            {
                return LanLoader.Load("MenuQueryRawData");
            }
        }

        public override void Print(System.Windows.Controls.Control control)
        {
            // Reads the grid's Items rather than Datas, so the report is built from the records
            // the grid currently holds.
            var reportModels = (control as RadGridView).Items.Cast<PatrolRecord>()
                .Select(pr => new PatrolRecordReportModel(pr)).ToList();
            StiReportUtil.ShowSimpleListReport("PatrolRecords.mrt",
                reportModels, LanLoader.Load("PatrolPrintTitle"),
                LanLoader.Load("PatrolPrintMessage", reportModels.Count), false);
        }
    }
}
