/*
 * Loads the patrol records that carry attachments for the user's station over a date range, then
 * flattens their attachments into a list of display items. LoadDatas goes through the QueryDatas
 * override, which first empties the attachment list. When a station is chosen,
 * OnSelectedStationChanged rebuilds the list from DisplayDatas and starts loading each item's
 * content. AfterLoadDatas turns the response status into a status-bar message, and printing works
 * on patrol records rather than attachments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolClient.ViewModel.Custom;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Records;
using PatrolWebApi;
using Telerik.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public class QueryAttachmentsViewModel : BaseQueryDataViewModel<PatrolRecord>
    {
        public override IQueryStationInfo<PatrolRecord> Querier => new PatrolRecordInvoker();

        /// <summary>
        /// Static, so every instance shares one invoker.
        /// </summary>
        private static readonly AttachmentInvoker Invoker = new AttachmentInvoker();

        private ObservableCollection<AttachmentRecordItemVM> _AttachmentRecords =
            new ObservableCollection<AttachmentRecordItemVM>();

        public ObservableCollection<AttachmentRecordItemVM> AttachmentRecords
        {
            get => _AttachmentRecords;
            set => SetProperty(ref _AttachmentRecords, value);
        }

        public QueryAttachmentsViewModel()
        {
            // CQuery must exist before Reset runs, because Reset and its date callback both call
            // CQuery.RaiseCanExecuteChanged.
            CQuery = new DelegateCommand(LoadDatas, CanQuery);
            CReset = new DelegateCommand(Reset);
            Reset();
        }
        public DelegateCommand CQuery { get; set; }

        public DelegateCommand CReset { get; set; }

        protected override ApiResponse<IList<PatrolRecord>> QueryDatas()
        {
            // The clear goes through the application's dispatcher, so the bound collection changes
            // on the UI thread before the new query starts.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(AttachmentRecords.Clear));
            // The null-conditional access leaves begin and end null when no date range is set.
            var begin = DateQueryInfo?.Begin;
            var end = DateQueryInfo?.End;
            return (Querier as PatrolRecordInvoker).QueryDatasWithAttachmentsByStationId(
                MainWindowViewModel.UserStation.StationId, begin, end);
        }

        protected override void AfterLoadDatas(int responseStatus)
        {
            // Clears any earlier range error before the base handling runs; statuses other than
            // the two below show no message here.
            Error = null;
            base.AfterLoadDatas(responseStatus);
            switch (responseStatus)
            {
                case ApiResponseStatus.NONE_DATA:
                    AppStatusViewModel.Instance.ShowInfo("没有符合查询条件的数据", 5, false);
                    break;
                case ApiResponseStatus.SUCCESSFUL:
                    AppStatusViewModel.Instance.ShowInfo(LanLoader.Load(LanKey.QueryComplete), 2, false);
                    break;
            }
        }

        public override void OnSelectedStationChanged(Station selectedStation)
        {
            base.OnSelectedStationChanged(selectedStation);
            // Each attachment takes its station, route and place from its parent record, so a
            // record with two attachments gives two items.
            var allAttachments = DisplayDatas.SelectMany(pr =>
                pr.Attachments.Select(att => new AttachmentRecordItemVM(att)
                {
                    Station = pr.Station.Name,
                    Route = pr.RouteName,
                    Place = pr.PlaceName,
                    EmployeeName = att.EmployeeName,
                    Time = att.Time.ToString(" yyyy/MM/dd HH:mm:ss "),
                }));
            // Replacing the whole collection raises one property change for the list.
            AttachmentRecords = new ObservableCollection<AttachmentRecordItemVM>(allAttachments);
            foreach (var item in AttachmentRecords)
            {
                item.LoadContent();
            }
        }

        private void Reset()
        {
            DateQueryInfo = new DateQueryInfo(DateTime.Now.SetBeginOfMonth().SetBeginOfDay(),
                DateTime.Now.SetEndOfDay(), () => CQuery.RaiseCanExecuteChanged());
            // LoadDatas runs first, and the raise afterwards refreshes CQuery's state and Error
            // for the new range.
            LoadDatas();
            CQuery.RaiseCanExecuteChanged();
        }

        private bool CanQuery()
        {
            if (DateQueryInfo.CanQuery(out var error))
            {
                Error = null;
                return true;
            }

            Error = error;
            return false;
        }

        protected override string ExportFileName => LanLoader.Load("MenuQueryRawData");

        public override void Print(Control control)
        {
            var records = new List<PatrolRecordReportModel>();
            // This reads DisplayDatas rather than the grid, so the control argument plays no part
            // here.
            foreach (ItemViewModel<PatrolRecord> item in DisplayDatas.Select(pr => new ItemViewModel<PatrolRecord>(pr)))
            {
                if (item.IsShow)
                {
                    records.Add(new PatrolRecordReportModel(item.Data));
                }
            }

            StiReportUtil.ShowSimpleListReport("PatrolRecords.mrt", records, LanLoader.Load("PatrolPrintTitle"),
                LanLoader.Load("PatrolPrintMessage", records.Count));
        }

        public class AttachmentRecordItemVM : AttachmentsWindowViewModel.AttachmentItemVM
        {
            public string Station { get; set; }

            public string Route { get; set; }

            public string Place { get; set; }

            public string EmployeeName { get; set; }

            public string Time { get; set; }

            /// <summary>
            /// Only the attachment is set here; the display fields are filled by the object
            /// initializer in OnSelectedStationChanged.
            /// </summary>
            public AttachmentRecordItemVM(Attachment attachment)
            {
                Attachment = attachment;
            }
        }
    }
}
