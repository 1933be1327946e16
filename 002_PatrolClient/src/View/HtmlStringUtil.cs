/*
 * Supplies a self-contained HTML page that shows an AMap JavaScript map of patrol route points.
 * The hosting browser drives it by calling the page's script functions. addPoint draws a labelled
 * marker and an optional circle, setSelectedPoint arms a right-click menu for one point, and
 * setCenter and setFitView move the view. The page calls window.external.OnMapComplete once the
 * map tiles finish loading, so the host must expose an object with that method and can treat the
 * call as the signal that the map is ready. Markers and circles are found again only through the
 * label stored in their extData.
 */
using System;

namespace PatrolClient.View
{
    public class HtmlStringUtil
    {
        /// <summary>
        /// Builds the same fixed markup on every read. Nothing is parameterised, so points are
        /// added later through script calls rather than baked into the string.
        /// </summary>
        public static String GetShowRouteHtmlString
        {
            get
            {
                // The pieces are joined with no line breaks, so each JavaScript // comment inside
                // the text ends with an explicit \n; without it the comment would swallow all the
                // script that follows. addPoint adds a circle only when radius is above zero, and
                // it does not check for an existing label, so a repeated label gives two markers
                // of which the menu action moves only the first. That menu action moves the marker
                // and circle whose label matches, or adds a new point at the clicked position when
                // none exists. setCenter uses zoom 14, one step out from the initial 15.
                return  
                "<!doctype html>" +
"<html>" +
"<head>" +
"    <meta charset=\"utf-8\">" +
"    <meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">" +
"    <title>基本地图展示</title>" +
"    <link rel=\"stylesheet\" href=\"https://cache.amap.com/lbs/static/main1119.css\" />" +
"    <script src=\"https://cache.amap.com/lbs/static/es5.min.js\"></script>" +
"    <script src=\"https://webapi.amap.com/maps?v=1.4.8&key=YOUR_AMAP_KEY\"></script>" +
"    <script type=\"text/javascript\" src=\"https://cache.amap.com/lbs/static/addToolbar.js\"></script>" +
"</head>" +
"<body>" +
"    <div id=\"container\"></div>" +
"    <script>" +
"        var map = new AMap.Map('container', {" +
"            resizeEnable: true," +
"            zoom: 15," +
"        });" +
"        var markers = [];" +
"        var circles = [];" +
"        //在经纬度x,y处新增一个带有label(卡名称)的marker\n" +
"        //并画一个指定半径的Circle\n" +
"        function addPoint(label, x, y, radius) {" +
"            //add marker\n" +
"            var marker = new AMap.Marker({" +
"                extData: label," +
"                position: [x, y]," +
"            });" +
"            marker.setLabel({//label默认蓝框白底左上角显示，样式className为：amap-marker-label\n" +
"                offset: new AMap.Pixel(20, 10),//修改label相对于maker的位置\n" +
"                content: label" +
"            });" +
"            map.add(marker);" +
"            markers.push(marker);" +
"            //add circle\n" +
"            if (radius > 0) {" +
"                var circle = new AMap.Circle({" +
"                    extData: label," +
"                    center: [x, y]," +
"                    radius: radius," +         //半径  
"                    strokeColor: 'white'," +  //线颜色  
"                    strokeWeight: 2," +  //线粗细度  
"                    strokeOpacity: 0.5," +       //线透明度  
"                    fillColor: 'rgba(22,164,133,1)'," +      //填充颜色  
"                    fillOpacity: 0.4," + //填充透明度  
"                    zIndex: 10," +              //圆形覆盖物的叠加顺序  
"                });" +
"                map.add(circle);" +
"                circles.push(circle);" +
"            }" +
"        }" +

"        var curLabel;" +
"        var curRadius;" +

"        /**" +
"         * 设置当前选中的巡检点,以便右键菜单操作" +
"         * @param label 巡检点名称" +
"         * @param radius 巡检点半径" +
"         */" +
"        function setSelectedPoint(label, radius) {" +
"            curLabel = label;" +
"            curRadius = radius;" +
"            //设置选中点时,初始化右键菜单\n" +
"            contextMenu = new AMap.ContextMenu();" +
"            contextMenu.addItem(\"设置\" + curLabel + \"到该位置\", function (e) {" +
"                //is exists?\n" +
"                var pointExists = false;" +
"                for (var mk in markers) {" +
"                    if (markers[mk].getExtData() == curLabel) {" +
"                        pointExists = true;" +
"                        break;" +
"                    }" +
"                }" +
"                if (!pointExists) {" +
"                    addPoint(label, contextMenuPositon.Longitude, contextMenuPositon.Latitude, radius);" +
"                } else {" +
"                    //move marker and circle\n" +
"                    for (var i = 0; i < markers.length; i++) {" +
"                        if (markers[i].getExtData() == curLabel) {" +
"                            markers[i].setPosition(contextMenuPositon);" +
"                            break;" +
"                        }" +
"                    }" +
"                    for (var i = 0; i < circles.length; i++) {" +
"                        if (circles[i].getExtData() == curLabel) {" +
"                            circles[i].setCenter(contextMenuPositon);" +
"                            break;" +
"                        }" +
"                    }" +
"                }"+
"            }, 0);" +
"        }" +

"        function setCenter(x, y)" +
" {" +
"            map.setZoomAndCenter(14, [x, y]);" +
"        }" +
"        // 自动适配到合适视野范围\n" +
"        function setFitView() {" +
"            map.setFitView();" +
"        }" +

"        map.on('complete', function () {" +
"            // 地图图块加载完成后触发\n" +
"            window.external.OnMapComplete();" +
"        });" +
"    </script>" +
"</body>" +
"</html>";

            }
        }
    }
}
