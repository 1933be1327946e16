/*
 * Holds a station's data size along with child entries of the same type, which together form a
 * tree per station.
 */
using PatrolModel.Extension;
namespace PatrolWebApi
{
    public class StationDataSize
    {
        public long StationId { get; set; }

        public long DataSize { get; set; }

        public System.Collections.Generic.List<StationDataSize> Childs { get; set; }
    }
}
