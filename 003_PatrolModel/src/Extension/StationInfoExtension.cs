/*
 * Translates a StationInfo's device flags to and from display texts and PlaceType values, and
 * collects stations related to a given station through its parent and child links. The text and
 * PlaceType lookups share one precedence: RFID, then BLE, NFC, BarCode and GPS.
 */
using PatrolModel.Account;
using PatrolModel.Group;
using PatrolModel.Setting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatrolModel.Extension
{
    public static class StationInfoExtension
    {
        public const string Text_RFID = "RFID";
        public const string Text_BLE = "蓝牙卡";
        public const string Text_NFC = "NFC";
        public const string Text_Barcode = "二维码";
        public const string Text_GPS = "GPS";

        public static List<string> AllClientTypes
        {
            get
            {
                // A new list is built on each access, so changes made by a caller do not affect
                // later reads.
                return new List<string>() { Text_RFID, Text_BLE, Text_NFC, Text_Barcode, Text_GPS };
            }
        }

        public static void SetClientType(this StationInfo stationInfo, string clientTypeText)
        {
            // Clears the RFID, BLE, NFC and BarCode flags before setting the one matching the
            // text; an unrecognized text throws after this clearing.
            stationInfo.RFID = stationInfo.BLE = stationInfo.NFC = stationInfo.BarCode = false;
            switch (clientTypeText)
            {
                case Text_RFID:
                    stationInfo.RFID = true;
                    break;
                case Text_BLE:
                    stationInfo.BLE = true;
                    break;
                case Text_NFC:
                    stationInfo.NFC = true;
                    break;
                case Text_Barcode:
                    stationInfo.BarCode = true;
                    break;
                case Text_GPS:
                    stationInfo.GPS = true;
                    break;
                default:
                    throw new Exception("无法识别的客户端类型");
            }
        }

        public static string GetClientTypeText(this StationInfo stationInfo)
        {
            if (stationInfo.RFID)
                return Text_RFID;
            if (stationInfo.BLE)
                return Text_BLE;
            if (stationInfo.NFC)
                return Text_NFC;
            if (stationInfo.BarCode)
                return Text_Barcode;
            if (stationInfo.GPS)
                return Text_GPS;
            // Reached when none of the five flags is set.
            throw new Exception("无法从StationInfo获取客户端类型");
        }

        public static PlaceType GetClientPlaceType(this StationInfo stationInfo)
        {
            if (stationInfo.RFID)
                return PlaceType.RFID;
            if (stationInfo.BLE)
                return PlaceType.BLE;
            if (stationInfo.NFC)
                return PlaceType.NFC;
            // BarCode maps to GPS_BarCode, not to a barcode-only value.
            if (stationInfo.BarCode)
                return PlaceType.GPS_BarCode;
            if (stationInfo.GPS)
                return PlaceType.GPS;
            throw new Exception("无法从StationInfo获取客户端类型");
        }

        public static bool IsBaseonGPS(this StationInfo info)
        {
            // True only when GPS is the sole flag set among these five.
            return !info.RFID && !info.BLE && !info.NFC && !info.BarCode && info.GPS;
        }

        public static List<Station> GetRelatedStations(this Station station, bool relatedHigher, bool relatedLower, bool includeSelf = true)
        {
            if (station == null)
            {
                throw new Exception("获取子站点失败,父站点为空");
            }
            var stations = new List<Station>();
            if (includeSelf)
                stations.Add(station);
            if (relatedHigher)
            {
                // Appends ancestors nearest first, up to the root.
                for (var pStation = station; pStation.ParentStation != null; pStation = pStation.ParentStation)
                {
                    stations.Add(pStation.ParentStation);
                }
            }
            if (relatedLower)
            {
                int curLevel = station.Level;
                // Expands one level per pass, from the station's Level up to MaxLevel; the first
                // pass uses the station itself, so its children are found even when includeSelf is
                // false.
                while (curLevel < station.MaxLevel)
                {
                    // Later passes take list entries whose Level equals curLevel, so a child is
                    // expanded only when its Level matches that pass. Example: Level 1 with
                    // MaxLevel 3 runs passes 1 and 2, adding children and then grandchildren.
                    var subStations = (curLevel == station.Level ? new[] { station } : stations.Where(s => s.Level == curLevel)).SelectMany(s => s.ChildStations).ToList();
                    stations.AddRange(subStations);
                    curLevel++;
                }
            }
            return stations;
        }
    }
}
