/*
 * Card, type and name triple that implements IData without supporting any of its members: every
 * key and soft-delete accessor throws NotSupportedException.
 */
using System;

namespace PatrolModel.Records
{
    public class Rfid : PatrolModel.App.IData
    {
        public string Card { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        public string KeyName { get { throw new NotSupportedException(); } }
        public long KeyValue { get { throw new NotSupportedException(); } }

        public bool IsDeleted { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public DateTime? DeletedTime { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }

}
