/*
 * Asks the device how many patrol records it holds and decodes the reply, whose count may come
 * back as 2 or 4 big-endian bytes. The width it finds is stored for GetPatrolRecord to use when it
 * encodes record indexes, so Count must be read before any record is requested.
 */
namespace DravaRo
{
    public class GetPatrolCount : WriteFlow
    {
        public GetPatrolCount():base(2000,2)
        {
            this.Output = new DeviceOutput(WCommand.GET_PATROL_COUNT, new byte[] { 0x08, 0x08 });
        }
        public int Count{ 
            get {
                if (Check(2))
                {
                    SerialPortManager.DeviceRecordCountByteLength = 2;
                    // With two bytes, 01 2C gives 1*256 + 44 = 300.
                    return this.Input.Data[0]*256 + this.Input.Data[1];
                }
                else
                {
                    // A failed length check sets Result to WRONG, so it is set back before the
                    // 4-byte form is tried. For example, 00 00 01 2C also gives 300, and any other
                    // length gives -1.
                    this.Result = TResult.SUCCESS;
                    if (Check(4))
                    {
                        SerialPortManager.DeviceRecordCountByteLength = 4;
                        return this.Input.Data[0] * 256*256*256 + this.Input.Data[1] * 256 * 256 + this.Input.Data[2] * 256 + this.Input.Data[3];
                    }
                    else
                    {
                        return -1;
                    }
                }
            } 
        }
    }
}
