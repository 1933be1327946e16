/*
 * Builds the command that stores one worker: a one-byte index followed by the card bytes and the
 * name bytes from ByteConverter, in that order.
 */
using System;
using System.Linq;

namespace DravaRo
{
    public class SetWorkerInfo : WriteFlow
    {
        public SetWorkerInfo(int index,String card,String name):base(2000,2) {
            byte[] a = new Byte[] { (byte)index };
            byte[] b = ByteConverter.GetCardBytes(card);
            byte[] c = ByteConverter.GetNameBytes(name);

            Byte[] datas = (((a.Concat(b)).Concat(c)).ToArray());
            this.Output = new DeviceOutput(WCommand.SET_WORKER_INFO, datas);
        }

    }
}
