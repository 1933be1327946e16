/*
 * Contracts for records identified by a named long key and carrying soft-delete flags;
 * IStationData adds the owning station, which Station satisfies by returning itself.
 */
using System;
using Newtonsoft.Json;
using PatrolModel.Account;

namespace PatrolModel.App
{
    public interface IData
    {
        [JsonIgnore] string KeyName { get; }
        [JsonIgnore] long KeyValue { get; }
        [JsonIgnore] bool IsDeleted { get; set; }
        [JsonIgnore] DateTime? DeletedTime { get; set; }

    }

    public interface IStationData : IData
    {
        long StationId { get; }
        Station Station { get; }
    }


}
