using PatrolModel.App;
using System;

namespace PatrolModel.Records
{
    /// <summary>
    /// Query criteria for operation logs rather than a stored row: KeyName is null and KeyValue is
    /// -1, and the soft-delete members are implemented explicitly, reading false and null and
    /// throwing when set.
    /// </summary>
    public class OperateLogFilter : IData
    {

        public string OperatorType { get; set; }
        public long OperatorId { get; set; }
        public string OperatorName { get; set; }
        public long OperateStationId { get; set; }
        public string OperateType { get; set; }
        public string OperateResource { get; set; }
        public DateTime? Begin { get; set; }
        public DateTime? End { get; set; }

        public string KeyName { get { return null; } }
        public long KeyValue { get { return -1; } }

        /// <summary>
        /// Explicit implementation hides these members from the class surface; they are reachable
        /// only through an IData reference.
        /// </summary>
        bool IData.IsDeleted
        {
            get
            {
                return false;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        DateTime? IData.DeletedTime
        {
            get
            {
                return null;
            }

            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
