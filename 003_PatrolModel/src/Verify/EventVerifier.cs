/*
 * Validates an Event. The name must be non-empty and at most 16 characters. The card is checked by
 * VerifyCard under its default RFID rule. StationId must be positive. The first failure is
 * returned, and for the card it is VerifyCard's own message.
 */
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class EventVerifier : BaseParameterVerifier<Event>
    {
        public override bool VerifyPara(Event @event, out string error)
        {
            if (@event == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(@event.Name))
            {
                error = "事件名称不能为空";
                return false;
            }
            if (@event.Name.Length > 16)
            {
                error = "事件名称不能超过16个字";
                return false;
            }
            if (!VerifyCard(@event.Card, out error))
            {
                return false;
            }
            if (@event.StationId <= 0)
            {
                error = "无效的站点ID";
                return false;
            }

            error = null;
            return true;
        }
    }
}
