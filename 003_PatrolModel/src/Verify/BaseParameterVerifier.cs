/*
 * The base class for the verifiers. Each subclass implements VerifyPara to check one model type
 * and report the first problem through an out string that is null on success. It also provides two
 * shared helpers. VerifyCard checks a card string according to a PlaceType, which defaults to
 * RFID, and VerifyString checks for emptiness and optional length bounds. The subclasses call
 * these helpers and prefix the returned message with the field's label.
 */
using System;
using System.Text.RegularExpressions;
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    /// <summary>
    /// The class constraint lets subclasses test the checked object against null.
    /// </summary>
    public abstract class BaseParameterVerifier<T> where T : class
    {
        /// <summary>
        /// 检测参数信息.
        /// </summary>
        /// <param name="data">检测参数</param>
        /// <param name="error">返回错误结果</param>
        public abstract bool VerifyPara(T data, out string error);

        /// <summary>
        /// 检测卡号是否合法。
        /// </summary>
        /// <param name="card">卡号字符串</param>
        /// <param name="error">错误信息，如果检测合法会返回 null</param>
        /// <returns>如果检测不合法会返回 false</returns>
        public bool VerifyCard(string card, out string error, PlaceType placeType = PlaceType.RFID)
        {

            // An empty card is rejected before the switch for every place type, including those
            // handled by the default branch.
            if (string.IsNullOrEmpty(card))
            {
                error = "卡号不能为空";
                return false;
            }
            switch (placeType)
            {
                case PlaceType.RFID:
                case PlaceType.BLE:

                    // The message is set before the checks, so both the length failure and the
                    // character failure return it. Success reaches the final null assignment
                    // instead.
                    error = "卡号必须为10位16进制字符";
                    if (card.Length != 10) return false;
                    // Each character is matched on its own against a single-hex-digit pattern. For
                    // example, "0A1b2C3d4E" passes and "0A1b2C3d4G" fails at the last character.
                    String pattern = @"(^[0-9a-fA-F]$)";
                    foreach (char c in card)
                    {
                        if (!Regex.IsMatch(c.ToString(), pattern))
                        {
                            return false;
                        }
                    }
                    break;
                case PlaceType.NFC:
                    // NFC makes this method throw rather than return false, so callers passing NFC
                    // must handle an exception.
                    throw new Exception("");
                case PlaceType.GPS:

                    // The expected form is two comma-separated numbers, such as "30.5,120.1". A
                    // value like "30.5" or "1,2,3" fails the part count. Each part is parsed by
                    // double.TryParse with the current culture.
                    string[] gpsParts = card.Split(',');

                    if (gpsParts.Length != 2)
                    {
                        error = "GPS坐标格式错误";
                        return false;
                    }

                    if (!double.TryParse(gpsParts[0], out _) || !double.TryParse(gpsParts[1], out _))
                    {
                        error = "GPS坐标格式错误";
                        return false;
                    }
                    break;
                // The expected form is two numbers followed by a non-blank third part, such as
                // "30.5,120.1,ABC". An empty or whitespace-only third part is rejected.
                case PlaceType.GPS_BarCode:
                    string[] gpsBarCodeParts = card.Split(',');

                    if (gpsBarCodeParts.Length != 3)
                    {
                        error = "GPS坐标与二维码格式错误";
                        return false;
                    }

                    if (!double.TryParse(gpsBarCodeParts[0], out _) ||
                        !double.TryParse(gpsBarCodeParts[1], out _) ||
                        string.IsNullOrWhiteSpace(gpsBarCodeParts[2]))
                    {
                        error = "GPS坐标与二维码格式错误";
                        return false;
                    }
                    break;
                // Other place types accept any non-empty card.
                default:
                    break;
            }

            error = null;
            return true;
        }

        /// <summary>
        /// 验证字符串是否合法。
        /// </summary>
        /// <param name="text">传入字符串</param>
        /// <param name="errorInfo">错误信息</param>
        /// <param name="canbeNull">是否可以为 null</param>
        /// <param name="minLength">最小长度</param>
        /// <param name="maxLength">最大长度</param>
        public bool VerifyString(string text, out string errorInfo, bool canbeNull = false, int? minLength = null, int? maxLength = null)
        {
            // Null and "" are treated alike: both succeed when canbeNull is true and otherwise
            // fail with "不能为空". No length check runs on them.
            if (string.IsNullOrEmpty(text))
            {
                if (canbeNull)
                {
                    errorInfo = null;
                    return true;
                }
                errorInfo = "不能为空";
                return false;
            }
            // The bounds are nullable, and a null bound is skipped. With minLength 2, the text "a"
            // yields "不能少于2个字符". Lengths are counted in UTF-16 characters.
            if (minLength != null && text.Length < minLength)
            {
                errorInfo = "不能少于" + minLength + "个字符";
                return false;
            }
            if (maxLength != null && text.Length > maxLength)
            {
                errorInfo = "不能多于" + maxLength + "个字符";
                return false;
            }

            errorInfo = null;
            return true;
        }
    }
}
