/*
 * Backs a dialog where the places of one route are put into a new order and saved to the server.
 * Places starts as a copy of the route's place list that the view can reorder. Save turns the
 * final positions into Index values and sends the whole list.
 */
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;

namespace PatrolClient.ViewModel.PatrolSetting.Routes
{
    public class PlaceSortViewModel : ShowMetroDialogViewModel
    {
        public string Title { get; set; }
        public Route Route { get; set; }

        public ObservableCollection<Place> Places { get; set; }

        public DelegateCommand<Window> CSave { get; set; }
        public DelegateCommand CAutoSort { get; set; }

        public PlaceSortViewModel(Route route)
        {
            this.Route = route;
            this.Title = "巡检点排序 - " + this.Route.Name;
            this.Places = new ObservableCollection<Place>(route.Places);
            this.CSave = new DelegateCommand<Window>(this.Save);
            this.CAutoSort = new DelegateCommand(this.AutoSort);
        }

        private async void Save(Window window)
        {
            for (int i = 0; i < this.Places.Count; i++)
            {
                // Indexes are zero-based positions: places shown as C, A, B get C=0, A=1, B=2.
                this.Places[i].Index = i;//设置index
            }
            var result = await Task.Run(() => { return new RouteInvoker().ResetRoutePlacesOrder(this.Route.Id, this.Places.ToList()); });
            if (result.IsSuccessful)
            {
                ShowMessageDialog("保存成功", "今后将使用新的顺序生成巡检班次和考核结果...");
            }
            else
            {
                ShowMessageDialog("保存失败,请重试", result.Message);
            }
            // The dialog closes whether or not the save succeeded.
            window.Close();
        }

        private void AutoSort()
        {
        }
    }
}
