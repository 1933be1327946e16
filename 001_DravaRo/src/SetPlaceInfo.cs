/*
 * Builds the command that stores one patrol place: the route index and place order as single
 * bytes, followed by the card bytes and place-name bytes from ByteConverter.
 */
using System;
using System.Linq;

namespace DravaRo
{
    public class SetPlaceInfo : WriteFlow
    {
        public SetPlaceInfo(int routeIndex,int placeOrder,String card,String placeName):base(2000,2) {

            // The casts keep the low 8 bits, so route 3 and order 1 start the payload with 03 01.
            byte[] a = new byte[] { (byte)routeIndex };
            byte[] b = new byte[] { (byte)placeOrder };

            byte[] c = ByteConverter.GetCardBytes(card);
            byte[] d = ByteConverter.GetPlaceBytes(placeName);
                                     
            Byte[] datas = (((a.Concat(b)).Concat(c)).Concat(d)).ToArray();
            this.Output = new DeviceOutput(WCommand.SET_PLACE_INFO, datas);
        }

    }
}
