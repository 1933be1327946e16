/*
 * Validates a Place. The name must be non-empty and at most 16 characters. The card is checked by
 * VerifyCard without a PlaceType argument, so the RFID rule applies. StationId must be positive.
 * The first failure is returned.
 */
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class PlaceVerifier : BaseParameterVerifier<Place>
    {
        public override bool VerifyPara(Place place, out string error)
        {
            if (place == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(place.Name))
            {
                error = "地点名称不能为空";
                return false;
            }
            if (place.Name.Length > 16)
            {
                error = "地点名称不能超过16个字";
                return false;
            }
            if (!VerifyCard(place.Card, out error))
            {
                return false;
            }
            if (place.StationId <= 0)
            {
                error = "无效的站点ID";
                return false;
            }

            error = null;
            return true;
        }
    }
}
