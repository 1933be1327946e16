/*
 * Validates a Station and its StationInfo separately. VerifyPara trims the station name and writes
 * it back, requires it to be non-empty, and checks that MaxLevel is from 1 to 4 and Level from 1
 * to MaxLevel. VerifyStationInfo requires the contact fields to be non-empty. It also requires
 * creation and expiry years from 2018 to 2030, with creation strictly before expiry.
 */
using PatrolModel.Account;
using PatrolModel.Group;
using System;

namespace PatrolModel.Verify
{
    public class StationVerifier : BaseParameterVerifier<Station>
    {
        public override bool VerifyPara(Station station, out string error)
        {
            if (station == null)
            {
                error = "参数不能为空";
                return false;
            }
            // A null name stays null after the null-conditional Trim and then fails as empty. A
            // name of only spaces becomes "" and also fails.
            var name = station.Name = station.Name?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                error = "站点名称不能为空";
                return false;
            }
            if (station.MaxLevel <= 0)
            {
                error = "分级限制必须大于0";
                return false;
            }
            if (station.MaxLevel > 4)
            {
                error = "分级限制必须小于等于4";
                return false;
            }
            if (station.Level <= 0)
            {
                error = "站点等级必须大于0";
                return false;
            }
            // For example, MaxLevel 3 accepts Level 1 to 3 and rejects Level 4.
            if (station.Level > station.MaxLevel)
            {
                error = "站点等级不能大于分级限制";
                return false;
            }
            error = null;
            return true;
        }

        public bool VerifyStationInfo(StationInfo stationInfo, out string error)
        {
            if (stationInfo == null)
            {
                error = "站点信息不能为空";
                return false;
            }
            // VerifyString writes straight into error, and the label is then prefixed, for example
            // "省份不能为空".
            if (!VerifyString(stationInfo.Province, out error))
            {
                error = "省份" + error;
                return false;
            }
            if (!VerifyString(stationInfo.City, out error))
            {
                error = "城市" + error;
                return false;
            }
            if (!VerifyString(stationInfo.Linkman, out error))
            {
                error = "联系人" + error;
                return false;
            }
            if (!VerifyString(stationInfo.Telephone, out error))
            {
                error = "联系电话" + error;
                return false;
            }
            if (!VerifyString(stationInfo.Address, out error))
            {
                error = "地址" + error;
                return false;
            }
            // A 2017 date is rejected here because the test is <= 2017, while the card-record and
            // schedule checks accept 2017.
            if (stationInfo.CreateDate.Year <= 2017 || stationInfo.CreateDate.Year > 2030)
            {
                error = "开通时间异常";
                return false;
            }
            if (stationInfo.ExpiredDate.Year <= 2017 || stationInfo.ExpiredDate.Year > 2030)
            {
                error = "到期时间异常";
                return false;
            }
            // Equal dates fail. Creation has to be strictly earlier than expiry.
            if (stationInfo.CreateDate >= stationInfo.ExpiredDate)
            {
                error = "开通时间必须早于到期时间";
                return false;
            }
            if (!VerifyString(stationInfo.Address, out error))
            {
                error = "地址" + error;
                return false;
            }

            // error is still null at this point because the last successful VerifyString set it.
            return true;
        }
    }
}
