/*
 * Lists the kinds of checkpoint a place can be: RFID card, BLE MAC address, NFC read data, GPS
 * position, or a barcode scan under the GPS_BarCode member.
 */
using PatrolModel.App;
using PatrolModel.Records;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PatrolModel.Setting
{
    public enum PlaceType
    {
        /// <summary>
        /// RFID
        /// </summary>
        RFID,
        /// <summary>
        /// BLE mac地址
        /// </summary>
        BLE,
        /// <summary>
        /// NFC 读取到的数据
        /// </summary>
        NFC,
        /// <summary>
        /// GPS巡检
        /// </summary>
        GPS,
        /// <summary>
        /// 条码扫描
        /// </summary>
        GPS_BarCode
    }
}
