/*
 * Manages the event records of the selected station, on top of the shared settings view model,
 * which is built with an EventInvoker. Single adds and batch adds both set the current
 * SelectedStationId on each new Event. A batch goes to the server in one BatchPost call: on
 * success the list is reloaded, and on failure the server's per-card errors are written back onto
 * the batch items. Print hands the grid's current rows to a list report.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Print;
using PatrolModel.Account;
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PatrolClient.Utils;
using Telerik.Windows.Controls.GridView;
using Newtonsoft.Json;
using PatrolModel.Extension;
using Microsoft.Practices.Prism.Commands;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Print;

namespace PatrolClient.ViewModel
{
    public class EventViewModel : BasicSettingViewModel<Event>
    {
        public override IQueryStationInfo<Event> Querier
        {
            // Each access builds a new invoker rather than reusing the one given to the base
            // constructor, and OnBatchAdd casts it back to EventInvoker to reach BatchPost.
            get { return new EventInvoker(); }
        }
       

        public EventViewModel() : base(new EventInvoker(), "事件钮")
        {
            // BatchAddVM is created here, and OnSelectedStationChanged dereferences it, so it
            // stays null until this line runs.
            InitBatchAdd();
            LoadDatas();
        }

        protected override void Add(Event initData)
        {
            // The incoming argument is replaced, so any prefilled data is dropped and only the
            // current station is carried into the new event.
            initData = new Event()
            {
                StationId = SelectedStationId,
            };
            base.Add(initData);
        }

        protected override void AfterLoadDatas(int responseStatus)
        {
            base.AfterLoadDatas(responseStatus);
        }

        protected override (string, string) GetDeleteWarningText(Event data)
        {
            return ($"是否要删除事件:{data.Name}", $"被删除的数据无法恢复.");
        }

        #region BatchAdd
        public BatchAddViewModel BatchAddVM { get; set; }
        void InitBatchAdd()
        {
            BatchAddVM = new BatchAddViewModel(LanLoader.Load(LanKey.BatchAddReadEvent), OnBatchAdd);
        }

        /// <summary>
        /// Returns true only when the server accepts the whole batch, and false otherwise, with
        /// Error set on the items the server named.
        /// </summary>
        public bool OnBatchAdd(List<AddItem> selectedItems)
        {
            List<Event> events = new List<Event>();
            foreach (var item in selectedItems)
            {
                var newEvent = new Event()
                {
                    Card = item.Card,
                    Name = item.Name,
                    StationId = SelectedStationId,
                };
                events.Add(newEvent);
            }
            var response= (Querier as EventInvoker).BatchPost(events);
            if (response.IsSuccessful)
            {
                LoadDatas();
                return true;
            }
            else
            {
                try
                {
                    // On failure the message is parsed as a JSON list of card and error pairs; if
                    // parsing throws, the raw message is shown instead.
                    var errors = JsonConvert.DeserializeObject<List<BatchPostResponse>>(response.Message);
                    foreach (var resp in errors)
                    {
                        // Errors are matched by Card, so if two items share a card only the first
                        // gets the error, and errors for cards not in the selection are dropped.
                        var errorIndex = selectedItems.FindIndex(i => i.Card == resp.Card);
                        if (errorIndex >= 0)
                        {
                            selectedItems[errorIndex].Error = resp.Error;
                        }
                    }
                }
                catch (Exception) {
                    AppStatusViewModel.Instance.ShowError("批量添加失败:"+response.Message, 6, false);
                }
                return false;
            }
        }
        #endregion


        public override void OnSelectedStationChanged(Station selectedStation)
        {
            base.OnSelectedStationChanged(selectedStation);
            BatchAddVM.CBatchAdd.RaiseCanExecuteChanged();
        }

        protected override string ExportFileName { get { return LanLoader.Load(LanKey.Export_Event); } }

        public override void Print(Control control)
        {
            // Assumes the control is a grid whose rows are Event objects; the report count comes
            // from these rows.
            var events = (control as GridViewDataControl).Items.Cast<Event>().ToList();
            StiReportUtil.ShowSimpleListReport<Event>(
                "Events.mrt", events,
                LanLoader.Load("EventPrintTitle"),
                LanLoader.Load("EventPrintMessage", events.Count)

                );
        }
    }
}
