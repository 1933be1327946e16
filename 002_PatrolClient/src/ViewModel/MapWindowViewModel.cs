/*
 * Drives a map page hosted in a WPF WebBrowser for one route's places. InitMap must run first: it
 * stores the browser, wires the ScriptingHelper callbacks that the page calls back into, loads the
 * embedded map HTML and exposes the helper to script. When the page reports it is ready, the map
 * flags are set and every place with coordinates is drawn. Dragging a marker saves the new
 * coordinates to the server, and clicking a marker selects its place, which in turn highlights it
 * through script. IsMapLoadCompleted is the shared gate: script calls are made only while it is
 * true.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Resource;
using PatrolClient.Utils;
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// 地图 UI交互
    /// </summary>
    public class MapWindowViewModel : BindableBase
    {
        /// <summary>
        /// Radius passed to the page with every selected or added place marker.
        /// </summary>
        public const int PLACE_RADIUS = 50;
        #region Properties 公开属性

        /// <summary>
        /// 浏览器
        /// </summary>
        public WebBrowser WebBrowser { get; set; }

        /// <summary>
        /// 标记地图是否加载完成
        /// </summary>
        public bool IsMapLoadCompleted { get; set; }

        private bool _IsLoading = true;
        /// <summary>
        /// 页面是否正在加载标记
        /// </summary>
        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value); }
        }

        /// <summary>
        /// 当前线路
        /// </summary>
        private Route _Route;
        /// <summary>
        /// 当前线路
        /// </summary>
        public Route Route
        {
            get { return _Route; }
            set
            {
                SetProperty(ref _Route, value);
                // Copies the route's places into a new list, so the list is separate from the
                // route's collection while the Place objects stay shared.
                Places = value.Places.ToList();
            }
        }

        private List<Place> _Places;
        /// <summary>
        /// 列表数据
        /// </summary>
        public List<Place> Places
        {
            get { return _Places; }
            set { SetProperty(ref _Places, value); }
        }

        private Place _SelectedPlace;
        /// <summary>
        /// 地图当前选中的巡检点
        /// </summary>
        public Place SelectedPlace
        {
            get { return _SelectedPlace; }
            set
            {
                SetProperty(ref _SelectedPlace, value);
                try
                {
                    if (IsMapLoadCompleted)
                    {
                        // A null selection passes null id and name to the page script.
                        WebBrowser.InvokeScript("selectPlace", SelectedPlace?.Id, SelectedPlace?.Name, PLACE_RADIUS);
                    }
                }
                catch (Exception)
                {
                    // Any script failure clears the ready flag, which stops later selectPlace and
                    // reload calls until the page reports completion again.
                    IsMapLoadCompleted = false;
                }
            }
        }

        /// <summary>
        /// 脚本助手
        /// </summary>
        public readonly ScriptingHelper ScriptingHelper = new ScriptingHelper();

        private bool _ShowLoadMapProgressbar = true;
        /// <summary>
        /// 加载地图进度条
        /// </summary>
        public bool ShowLoadMapProgressbar
        {
            get { return _ShowLoadMapProgressbar; }
            set { SetProperty(ref _ShowLoadMapProgressbar, value); }
        }

        #endregion

        #region Methods 地图操作

        /// <summary>
        /// 初始化地图
        /// </summary>
        /// <param name="webBrowser"></param>
        public void InitMap(WebBrowser webBrowser)
        {
            WebBrowser = webBrowser;

            // Called by the page once the map is ready: it hides the loading indicators, opens the
            // script gate and draws the markers.
            ScriptingHelper.MapCompleteAction = () =>
            {
                ShowLoadMapProgressbar = false;
                IsMapLoadCompleted = true;
                IsLoading = false;
                ReloadMapPlaces();
            };

            // The Place is changed in place and then saved; if the server rejects it, the old
            // coordinates are restored and false is returned, so the list keeps matching the
            // server.
            ScriptingHelper.UpdateLocationAction = (placeId, lng, lat) =>
            {
                var place = Places.Where(p => p.Id == placeId).FirstOrDefault();
                var oldLng = place.Longitude;
                var oldLat = place.Latitude;

                place.Longitude = lng;
                place.Latitude = lat;
                if (UpdatePlace(place))
                {
                    return true;
                }

                place.Longitude = oldLng;
                place.Latitude = oldLat;
                return false;
            };

            // A marker click goes through the SelectedPlace setter, so the page is asked to
            // highlight that same place in return.
            ScriptingHelper.SelectMarkerAction = (id) =>
            {
                SelectedPlace = Places.FirstOrDefault(i => i.Id == id);
            };

            WebBrowser.NavigateToString(HtmlRes.PlacesMap);
            WebBrowser.ObjectForScripting = ScriptingHelper;
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="newPlace"></param>
        private bool UpdatePlace(Place newPlace)
        {
            // Sends the whole place to the server and shows a message box if the save fails; the
            // result tells the caller whether to keep the change.
            var res = new PlaceInvoker().PutData(newPlace);
            if (!res.IsSuccessful)
            {
                MessageBox.Show("巡检点坐标设置失败", "请稍后重试");
            }
            return res.IsSuccessful;
        }

        /// <summary>
        /// 重加载地图标记
        /// </summary>
        private void ReloadMapPlaces()
        {
            if (IsMapLoadCompleted)
            {
                // WebBrowser is a WPF control bound to its own thread, so the script calls are
                // made through its dispatcher.
                WebBrowser.Dispatcher.Invoke(new Action(() =>
                {
                    // Clears the map first, so reloading never duplicates markers.
                    WebBrowser.InvokeScript("clearAllPlaces");

                    // Only places with both longitude and latitude set are drawn; a place missing
                    // either value stays in the list but gets no marker.
                    foreach (var item in Places?.Where(p => p.Longitude.HasValue && p.Latitude.HasValue))
                    {
                        WebBrowser.InvokeScript("addPlace", item.Id, item.Name, item.Longitude, item.Latitude, PLACE_RADIUS);
                    }
                }));
            }
        }

        #endregion
    }
}
