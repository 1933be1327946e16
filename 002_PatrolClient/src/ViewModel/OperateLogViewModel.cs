/*
 * Queries operate-log records over a date range and prints the rows that a grid currently shows.
 * The range starts on the first day of the current month and ends at the end of today. Any change
 * to the range re-evaluates whether CQuery can run, and a reset reloads the data at once.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolModel.Extension;
using PatrolModel.Records;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public class OperateLogViewModel : BaseQueryDataViewModel<OperateLog>
    {
        public override IQueryStationInfo<OperateLog> Querier => new OperateLogInvoker();

        public DelegateCommand CQuery { get; set; }
        public DelegateCommand CReset { get; set; }

        public OperateLogViewModel()
        {
            CQuery = new DelegateCommand(LoadDatas, CanQuery);
            CReset = new DelegateCommand(Reset);

            Reset();
        }

        /// <summary>
        /// Besides gating CQuery, this sets or clears Error, so the view can show why the range is
        /// rejected.
        /// </summary>
        bool CanQuery()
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

        protected override string ExportFileName => LanLoader.Load("MenuSystemLog");

        private void Reset()
        {
            // The callback lets DateQueryInfo refresh CQuery's enabled state whenever its dates
            // change, so CQuery must be created before the first Reset.
            DateQueryInfo = new DateQueryInfo(DateTime.Now.SetBeginOfMonth().SetBeginOfDay(), DateTime.Now.SetEndOfDay(), () => CQuery.RaiseCanExecuteChanged());
            LoadDatas();
        }

        public override void Print(Control control)
        {
            // Expects a Telerik grid whose items are OperateLog. Each item is wrapped, and only
            // those whose wrapper has IsShow set go into the report.
            var grid = control as Telerik.Windows.Controls.GridView.GridViewDataControl;
            var records = new List<OperateLog>();
            foreach (ItemViewModel<OperateLog> item in grid.Items.Cast<OperateLog>().Select(log => new ItemViewModel<OperateLog>(log)))
            {
                if (item.IsShow)
                {
                    records.Add(item.Data);
                }
            }
            StiReportUtil.ShowSimpleListReport("OperateLogs.mrt", records, "操作日志", $"记录数:{records.Count}");
        }
    }
}
