/*
 * Batch add by reading cards: the cards touched on the reader are read from its patrol records
 * (one row per card), named by the user, and the checked rows are handed to the owner's add
 * method, which writes the server's error for each refused card back into its row.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PatrolClient.ViewModel
{
    public class BatchAddViewModel : BindableBase, ISerialPortStateChangedListener
    {
        private readonly Func<List<AddItem>, bool> OnBatchAdd;

        public string Title { get; set; }

        public ObservableCollection<AddItem> Items { get; } = new ObservableCollection<AddItem>();

        public DelegateCommand CReadCards { get; set; }
        public DelegateCommand CBatchAdd { get; set; }

        public BatchAddViewModel(string title, Func<List<AddItem>, bool> onBatchAdd)
        {
            Title = title;
            OnBatchAdd = onBatchAdd;
            CReadCards = new DelegateCommand(ReadCards, () => !SerialPortManager.Instance.IsWritting);
            CBatchAdd = new DelegateCommand(BatchAdd, () => Items.Any(i => i.Select) && AppStationsViewModel.Instance.SelectedStation != null);
            SerialPortManager.Instance.AddListener(this);
        }

        private async void ReadCards()
        {
            var flow = await AppSerialPortUtil.GetAllCardRecords();
            if (!flow.Check())
            {
                AppStatusViewModel.Instance.ShowError("读取卡号失败:" + flow.Result.ToLanString(), 6, false);
                return;
            }
            var records = (flow.Value as List<DeviceCardRecord>).Distinct(new PatrolRecordComparer());
            foreach (var record in records.Where(r => !Items.Any(i => i.Card == r.Card)))
            {
                var item = new AddItem { Select = true, Card = record.Card };
                item.PropertyChanged += (s, e) => CBatchAdd.RaiseCanExecuteChanged();
                Items.Add(item);
            }
            CBatchAdd.RaiseCanExecuteChanged();
        }

        private void BatchAdd()
        {
            var selectedItems = Items.Where(i => i.Select).ToList();
            selectedItems.ForEach(i => i.Error = null);
            if (OnBatchAdd(selectedItems))
            {
                selectedItems.ForEach(i => Items.Remove(i));
                CBatchAdd.RaiseCanExecuteChanged();
            }
        }

        public void onPortWrittingStateChanged(bool isWrite)
        {
            CReadCards.RaiseCanExecuteChanged();
        }
    }
}
