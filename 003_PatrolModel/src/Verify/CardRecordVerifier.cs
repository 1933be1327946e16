/*
 * Holds two verifiers for scan-related data. CardRecordVerifier checks an uploaded card read: it
 * needs a device, a valid card, a time year from 2017 to 2030 and a positive StationId.
 * PatrolDeviceVerifier checks a Device: its DeviceId has to pass the same card format, its
 * optional description may be at most 16 characters, and it needs a positive StationId.
 */
using PatrolModel.Records;
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class CardRecordVerifier : BaseParameterVerifier<CardRecord>
    {
        public override bool VerifyPara(CardRecord cardRecord, out string error)
        {
            if (cardRecord == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(cardRecord.Device))
            {
                error = "设备号不能为空";
                return false;
            }
            // No PlaceType is passed, so the RFID rule applies: ten hex characters. VerifyCard's
            // own message is returned unchanged.
            if (!VerifyCard(cardRecord.Card, out error))
            {
                return false;
            }
            // Both limits are inclusive, so 2017 and 2030 are accepted and 2031 is rejected.
            if (cardRecord.Time.Year < 2017 || cardRecord.Time.Year > 2030)
            {

                error = "参数错误: 上传的读卡记录中有非法的读卡时间";
                return false;
            }
            if (cardRecord.StationId <= 0)
            {
                error = "无效的站点ID";
                return false;
            }

            error = null;
            return true;
        }
    }

    /// <summary>
    /// This verifier checks Device objects even though the file is named after card records.
    /// </summary>
    public class PatrolDeviceVerifier : BaseParameterVerifier<Device>
    {
        public override bool VerifyPara(Device device, out string error)
        {
            if (device == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(device.DeviceId))
            {
                error = "设备号不能为空";
                return false;
            }
            // The device number is held to the RFID card format of ten hex characters. The empty
            // check above runs first, so its message takes precedence over VerifyCard's.
            if (!VerifyCard(device.DeviceId, out error))
            {
                return false;
            }
            // Desc may be null or empty. If present, it fails once it exceeds 16 characters.
            if (!VerifyString(device.Desc, out string errorInfo,true,null,16))
            {
                error = "设备描述" + errorInfo;
                return false;
            }
            if (device.StationId <= 0)
            {
                error = "无效的站点ID";
                return false;
            }

            error = null;
            return true;
        }
    }
}
