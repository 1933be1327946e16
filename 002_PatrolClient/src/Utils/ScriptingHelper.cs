using System;
using System.Runtime.InteropServices;

namespace PatrolClient.Utils
{
    /// <summary>
    /// The WebBrowser's ObjectForScripting for the map pages (HtmlRes): the page calls
    /// window.external.MapComplete(), SelectMarker(id) and UpdateLocation(id, lng, lat), and the
    /// view model's actions answer.
    /// </summary>
    [ComVisible(true)]
    public class ScriptingHelper
    {
        public Action MapCompleteAction { get; set; }

        public Action<long> SelectMarkerAction { get; set; }

        public Func<long, decimal, decimal, bool> UpdateLocationAction { get; set; }

        public void MapComplete()
        {
            MapCompleteAction?.Invoke();
        }

        public void SelectMarker(object id)
        {
            SelectMarkerAction?.Invoke(Convert.ToInt64(id));
        }

        public bool UpdateLocation(object placeId, object lng, object lat)
        {
            return UpdateLocationAction?.Invoke(Convert.ToInt64(placeId), Convert.ToDecimal(lng), Convert.ToDecimal(lat)) == true;
        }
    }
}
