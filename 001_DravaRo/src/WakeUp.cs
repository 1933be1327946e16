/*
 * Defines the wake-up exchange: a lone wake byte sent with no head, length or checksum, with a
 * 2000 ms reply window and 3 tries. The serial manager uses it before talking to an idle device.
 */
using System;

namespace DravaRo
{
    class WakeUp : WriteFlow
    {
        public WakeUp() : base(2000, 2)
        {
            this.Output = new WakeUpOutput();
            WaitTime = 2000;
            TryCount = 3;
        }


        public class WakeUpOutput : DeviceOutput
        {
            /// <summary>
            /// This replaces the whole frame, so the inherited command, length and parity are never
            /// sent.
            /// </summary>
            public override Byte[] Source {
                get {
                    return new Byte[] { DeviceInput.WAKE };
                }
                
            }
        }
        public class WakeUpInput : DeviceInput
        {
            public WakeUpInput()
            {
                this.Source = new Byte[] { WAKE };
            }
        }
    }
}
