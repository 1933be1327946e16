/*
 * Holds the account, station, bulletin, card-record and client-version types, plus static helpers
 * that act on them. Permission checks accept any IAuthorizeUser. Admin and Agent always pass. A
 * User passes only when Role.IsManager accepts its RoleType, the target's station is its own or
 * lies below it, and it outranks the target by role number or by station Level, where a smaller
 * number means more authority. The bulletin and
 * card-record factories fill in fields, then throw when a required value is null.
 * ClientVersion.Compare parses the server's latest and forced-update strings and ranks the
 * caller's version against them, returning a result value for every parse failure instead of
 * throwing. Each User points at its Station, and Stations nest through ParentStationId and
 * ChildStations, giving the hierarchy the permission checks read.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using PatrolModel.App;
using PatrolModel.Notificaton;
using PatrolModel.Records;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.Setting;
using PatrolModel.Group;
using PatrolModel.Extension;


namespace PatrolModel.Extension
{
    /// <summary>
    /// User扩展
    /// </summary>
    public static class UserTypeExtension
    {
        /// <summary>
        /// 返回该UserType对应的角色名
        /// </summary>
        /// <param name="userType"></param>
        /// <returns></returns>
        public static string ToCnName(this UserType userType)
        {
            // Admin, Agent, SystemManager and Manager get their own names; Patroller and any other
            // value fall to the default patroller name.
            switch (userType)
            {
                case UserType.Admin:
                    return "超级管理员";
                case UserType.Agent:
                    return "代理商";
                case UserType.SystemManager:
                    return "系统管理员";
                case UserType.Manager:
                    return "管理员";
                default:
                    return "巡检员";
            }
        }

    }
}

namespace PatrolModel.Extention
{
    /// <summary>
    /// Both numbers compared here run the same way: a smaller RoleType (SystemManager 9 &lt;
    /// Manager 10 &lt; Patroller 11) and a smaller Station.Level (a top station is 1) both mean
    /// more authority.
    /// </summary>
    public static class AuthorizeUserExtension
    {
        /// <summary>
        /// Walked up through ParentStation, the user's station reaches the manager's own.
        /// </summary>
        static bool IsAtOrBelow(User user, User manager) =>
            user.Station.GetRelatedStations(true, false).Exists(s => s.StationId == manager.StationId);

        /// <summary>
        /// Adding is judged mainly by station, and only at the manager's own station or below it:
        /// a manager may add at any deeper station there, but at its own station only someone with
        /// a larger RoleType. Example: a SystemManager (9) at Level 2 may add a Manager (10) at its
        /// own station, a Manager at Level 2 may not add another Manager there, nobody at Level 3
        /// may add at Level 2, and nobody may add at a station in another branch of the tree.
        /// </summary>
        public static bool CanAdd(this IAuthorizeUser authorized, User userToAdd)
        {
            if (authorized is Admin || authorized is Agent)
                return true;

            // Any implementation other than User becomes null here and ends at false.
            var manager = authorized as User;
            if (manager != null && Role.IsManager(manager.RoleType) && IsAtOrBelow(userToAdd, manager))
            {
                // Both Station objects must be loaded, since their Level values are read directly.
                if (manager.Station.Level == userToAdd.Station.Level)
                    return manager.RoleType < userToAdd.RoleType;   //同级管理员之间可以越权修改
                if (manager.Station.Level < userToAdd.Station.Level)
                    return true;   //上级管理员可以修改下级管理员账户
            }
            return false;
        }


        /// <summary>
        /// Editing is allowed only at the manager's own station or below it, where role is checked
        /// before station, so a manager may edit anyone with a larger RoleType at its own station.
        /// Example: a Manager (10) at Level 3 may edit a Patroller (11) at its own station, but not
        /// one at Level 1 or in another branch of the tree.
        /// </summary>
        public static bool CanEdit(this IAuthorizeUser authorized, User userToEdit)
        {
            if (authorized is Admin || authorized is Agent)
                return true;

            var manager = authorized as User;
            if (manager != null && Role.IsManager(manager.RoleType) && IsAtOrBelow(userToEdit, manager))
            {
                // Matching on Id lets a manager edit its own account, even though equal role and
                // equal level would fail both later checks.
                if (manager.Id == userToEdit.Id)
                    return true;   //自己可以修改自己的账户

                if (manager.RoleType < userToEdit.RoleType)
                    return true; 

                if (manager.Station.Level < userToEdit.Station.Level)
                    return true;   //上级管理员可以修改下级管理员账户
            }
            return false;
        }

        /// <summary>
        /// Deletion uses the same role-then-level rules as editing, except that a manager's own
        /// account is rejected before the role and level rules are checked.
        /// </summary>
        public static bool CanDelete(this IAuthorizeUser authorized, User userToDel)
        {
            if (authorized is Admin || authorized is Agent)
                return true;

            var manager = authorized as User;
            if (manager != null && Role.IsManager(manager.RoleType) && IsAtOrBelow(userToDel, manager))
            {
                // Returning here keeps the role and level rules below from ever seeing the
                // manager's own account.
                if (manager.Id == userToDel.Id)
                    return false;   //自己不能删除自己的账户
                if(manager.RoleType < userToDel.RoleType)
                    return true;   //上级管理员可以删除下级管理员账户
                if (manager.Station.Level < userToDel.Station.Level)
                    return true;   //上级管理员可以删除下级管理员账户
            }
            return false;
        }
    }
}

namespace PatrolModel.Extention
{
    /// <summary>
    /// 公告创建类
    /// </summary>
    public class BulletinFactory
    {
        /// <summary>
        /// 创建模板
        /// </summary>
        /// <param name="templateName">模板名</param>
        /// <param name="formInfos">表单模板，允许为空</param>
        /// <returns></returns>
        public static Bulletin CreateBulletinTemplate(long? stationId, string templateName, List<FormInfo> formInfos)
        {
            // Only null is rejected; an empty title passes. A template has no publisher and
            // IsTemplate set. A null form list becomes an empty list, so callers can enumerate
            // FormInfos without a null check. Time comes from the local clock at creation.
            if (templateName == null)
                throw new Exception("标题不能为空");
            return new Bulletin
            {
                Name = templateName,
                Time = DateTime.Now,
                Publisher = null,
                IsTemplate = true,
                StationId = stationId,
                FormInfos = formInfos ?? new List<FormInfo>()
            };
        }

        public static Bulletin CreateBulletin(long? stationId, string titleName, string publisher, List<FormInfo> formInfos)
        {
            // Publisher is checked before the title, so when both are null the publisher message
            // is thrown.
            if (publisher == null)
                throw new Exception("发布者不能为空");
            if (titleName == null)
                throw new Exception("标题不能为空");
            return new Bulletin
            {
                Name = titleName,
                Time = DateTime.Now,
                Publisher = publisher,
                IsTemplate = false,
                StationId = stationId,
                FormInfos = formInfos ?? new List<FormInfo>()
            };
        }
    }
}

namespace PatrolModel.Extention
{
    /// <summary>
    /// Both factories build a record with a fixed Type string, then pass it through
    /// VerifyCardRecord and throw its message instead of returning an invalid record.
    /// </summary>
    public class CardRecordExtension
    {
        /// <summary>
        /// A USB record carries no patroller card or NB-IoT id; the validator's RFID_USB branch
        /// needs only Device.
        /// </summary>
        public static CardRecord CreateUsbRfidRecord(DateTime placeCardTime, string placeCard, string deviceId)
        {
            var record = new CardRecord
            {
                Type = CardRecord.TYPE_RFID_USB,
                Time = placeCardTime,
                Card = placeCard,
                Device = deviceId
            };
            string error;
            if (!VerifyCardRecord(record, out error))
                throw new Exception(error);
            return record;
        }

        /// <summary>
        /// PatrollerCard is stored, but the validator checks only NbIotId and Device for this type,
        /// so a null patroller card is accepted.
        /// </summary>
        public static CardRecord CreateNbIotRfidRecord(DateTime placeCardTime, string placeCard, string deviceId, string patrollerCard, string nbIotId)
        {
            var record = new CardRecord
            {
                Type = CardRecord.TYPE_RFID_NBIOT,
                Time = placeCardTime,
                Card = placeCard,
                Device = deviceId,
                PatrollerCard = patrollerCard,
                NbIotId = nbIotId
            };
            string error;
            if (!VerifyCardRecord(record, out error))
                throw new Exception(error);
            return record;
        }

        /// <summary>
        /// 读卡记录是否有效。 不允许为空的字段都不为空为有效。
        /// </summary>
        /// <param name="cardRecord"></param>
        /// <param name="error">如果记录无效，这里返回错误描述</param>
        /// <returns>是否有效</returns>
        public static bool VerifyCardRecord(CardRecord cardRecord, out string error)
        {
            // Each failing check overwrites error. When several fields are bad, the message
            // returned comes from the last failing check, in this order: type, time, card, then
            // the type-specific fields. The result is true only if no check set a message.
            error = null;
            if (cardRecord.Type == null)
                error = "记录类型不能为空";
            // Any reading before the year 2018 is rejected, including an unset DateTime, whose
            // year is 1.
            if (cardRecord.Time.Year < 2018)
                error = "读卡时间超出限制";
            if (cardRecord.Card == null)
                error = "巡检点卡号不能为空";
            // The case strings must match the Type values the factories assign. A null Type also
            // lands in the default branch, and its unrecognised-type message replaces the
            // null-type one.
            switch (cardRecord.Type)
            {
                case CardRecord.TYPE_RFID_USB:
                    if (cardRecord.Device == null)
                        error = "机号不能为空";
                    break;
                case CardRecord.TYPE_RFID_NBIOT:
                    if (cardRecord.NbIotId == null)
                        error = "NB-IOT-ID不能为空";
                    if (cardRecord.Device == null)
                        error = "机号不能为空";
                    break;
                default:
                    error = "无法识别的记录类型:" + cardRecord.Type;
                    break;
            }

            return error == null;
        }

    }
}

namespace PatrolModel.Extention
{
    /// <summary>
    /// Ranks a client version against the server's LatestVersion and ForceUpdateVersion strings;
    /// the string overload parses the client version first.
    /// </summary>
    public static class ClientVersionExtension
    {

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Example with latest 2.1 and forced
        /// 1.5: client 2.2 gives CLIENT_VERSION_ERROR, 2.1 gives LATEST, 1.5 or lower gives
        /// FORCE_UPDATE, and 2.0 gives HAS_UPDATE.
        /// </summary>
        public static VersionCompareResult Compare(this ClientVersion clientVersion, Version curVersion)
        {
            try
            {
                // Version.Parse throws on null or malformed text, and the catch below turns that
                // into SERVER_VERISON_ERROR. Component count matters in System.Version
                // comparisons: 2.1 and 2.1.0 are not equal, and 2.1 sorts below 2.1.0.
                var serverLatestVersion = Version.Parse(clientVersion.LatestVersion);
                var serverForceVersion = Version.Parse(clientVersion.ForceUpdateVersion);
                // A forced version above the latest is reported as a server-side inconsistency
                // before the client version is looked at.
                if (serverForceVersion > serverLatestVersion)
                    return VersionCompareResult.SERVER_VERISON_ERROR;
                if (curVersion > serverLatestVersion)
                    return VersionCompareResult.CLIENT_VERSION_ERROR;
                if (curVersion == serverLatestVersion)
                    return VersionCompareResult.LATEST;
                // The forced version itself counts as forced: a client exactly at
                // ForceUpdateVersion must update.
                if (curVersion <= serverForceVersion)
                    return VersionCompareResult.FORCE_UPDATE;
                return VersionCompareResult.HAS_UPDATE;
            }
            catch (Exception)
            {
                return VersionCompareResult.SERVER_VERISON_ERROR;
            }
        }

        /// <summary>
        /// A client string that fails to parse maps to CLIENT_VERSION_ERROR. Errors from the server
        /// strings are already caught inside the other overload and come back as
        /// SERVER_VERISON_ERROR.
        /// </summary>
        public static VersionCompareResult Compare(this ClientVersion clientVersion, string curVersionStr)
        {
            try
            {
                var curVersion = Version.Parse(curVersionStr);
                return clientVersion.Compare(curVersion);
            }
            catch (Exception)
            {
                return VersionCompareResult.CLIENT_VERSION_ERROR;
            }
        }

        /// <summary>
        /// Callers get one of these five values and never an exception from either Compare
        /// overload, since both wrap their work in a catch-all.
        /// </summary>
        public enum VersionCompareResult
        {
            LATEST, HAS_UPDATE, FORCE_UPDATE, SERVER_VERISON_ERROR, CLIENT_VERSION_ERROR
        }

    }
}

namespace PatrolModel.Extention
{
    internal class PatrolRecordExtension
    {

    }
}

namespace PatrolModel.App
{
    public class ClientVersion
    {
        public string LatestVersion { get; set; }
        public string ForceUpdateVersion { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Picks the first update entry whose Version string equals LatestVersion exactly,
        /// comparing text rather than parsed versions. It is null when the collection is null or
        /// nothing matches.
        /// </summary>
        public VersionUpdateInfo LatestUpdateInfo =>
                VersionUpdateInfos?.FirstOrDefault(info => info.Version == LatestVersion);

        public ICollection<VersionUpdateInfo> VersionUpdateInfos { get; set; }

        public ClientVersion()
        {
            if (LatestUpdateInfo?.Updates != null)
                Description = string.Join("/n",LatestUpdateInfo?.Updates);
        }

        public class VersionUpdateInfo
        {
            public string Version { get; set; }
            public IList<string> Updates { get; set; }
        }
    }
}

namespace PatrolModel.Account
{

    /// <summary>
    /// 系统超级管理员账户实体。巡检站非依赖实体，无巡检站Id信息。可更新表格字段。不能删除。
    /// </summary>
    public class Admin : IData, IAuthorizeUser
    {
        public const string ADMIN_CODE = "00000000";

        public long Id { get; set; }

        public string KeyName => "Id";

        public long KeyValue => Id;

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public string AuthorizeTicket { get; set; }

        /// <summary>
        /// Admin rights default to create, retrieve and update enabled, with delete left false.
        /// </summary>
        public bool Create { get; set; } = true;

        public bool Retrieve { get; set; } = true;

        public bool Update { get; set; } = true;

        public bool Delete { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public string Name { get; set; }

        public UserType UserType => UserType.Admin;
    }
}

namespace PatrolModel.Account
{
    /// <summary>
    /// 账户角色
    /// </summary>
    public class Role
    {
        //角色类型
        public const int SystemManager = 9;
        /// <summary>
        /// These values equal the numeric values of UserType.SystemManager, Manager and Patroller,
        /// which User.UserType depends on when it maps RoleType onto the enum.
        /// </summary>
        public const int Manager = 10;
        public const int Patroller = 11;

        /// <summary>
        /// 账户角色类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 账户角色名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Any roleType other than SystemManager or Manager, including unknown numbers, is named as
        /// a patroller, whereas TypeToString returns an empty string for unknown numbers.
        /// </summary>
        public Role(int roleType)
        {
            Type = roleType;
            switch (roleType)
            {
                case SystemManager:
                    Name = "系统管理员";
                    break;
                case Manager:
                    Name = "管理员";
                    break;
                default:
                    Name = "巡检员";
                    break;
            }
        }

        /// <summary>
        /// Takes a nullable int so callers can pass an unset role; null matches neither constant
        /// and gives false.
        /// </summary>
        public static bool IsManager(int? type)
        {
            return type == Manager || type == SystemManager;
        }

        public override string ToString()
        {
            return Name;
        }

        public static string TypeToString(int roleType)
        {
            switch (roleType)
            {
                case SystemManager:
                    return "系统管理员";
                case Manager:
                    return "管理员";
                case Patroller:
                    return "巡检员";
                default:
                    return "";
            }
        }
    }
}

namespace PatrolModel.Account
{

    /// <summary>
    /// 代理商账户实体， 无巡检站Id信息。 可更新
    /// </summary>
    public class Agent : IData, IAuthorizeUser
    {
        public long Id { get; set; }

        public string KeyName => "Id";

        public long KeyValue => Id;

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public string AuthorizeTicket { get; set; }

        public string Code { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public string Company { get; set; }

        public string Linkman { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Telephone { get; set; }

        public string Address { get; set; }

        public bool InnerAgent { get; set; }

        /// <summary>
        /// Excluded from JSON, so serializing an agent does not pull in its station list.
        /// </summary>
        [JsonIgnore]
        public List<Station> AgentStations { get; set; }

        /// <summary>
        /// Name comes from Linkman, and that is what IAuthorizeUser.Name exposes for an agent.
        /// </summary>
        public string Name => Linkman;

        public UserType UserType => UserType.Agent;
    }
}

namespace PatrolModel.Account
{
    /// <summary>
    /// 巡检员基本信息实体。 无巡检站Id信息。 可更新
    /// </summary>
    public class UserInfo : BindableBase, IData
    {
        public long UserId { get; set; }

        public string KeyName => "UserId";

        public long KeyValue => UserId;

        /// <summary>
        /// IsDeleted always reads false and DeletedTime always reads null; both setters discard the
        /// value, so a UserInfo is never marked deleted through IData.
        /// </summary>
        public bool IsDeleted
        {
            get => false;
            set { }
        }

        public DateTime? DeletedTime
        {
            get => null;
            set { }
        }

        /// <summary>
        /// Back reference to the owning user, left out of JSON.
        /// </summary>
        [JsonIgnore] public virtual User User { get; set; }

        private string _Card;
        /// <summary>
        /// Each setter goes through BindableBase.SetProperty, which stores the value and raises
        /// PropertyChanged on every set.
        /// </summary>
        public string Card
        {
            get => _Card;
            set => SetProperty(ref _Card, value);
        }

        private string _Gender;
        public string Gender
        {
            get => _Gender;
            set => SetProperty(ref _Gender, value);
        }

        private string _Telephone;
        public string Telephone
        {
            get => _Telephone;
            set => SetProperty(ref _Telephone, value);
        }

        private string _Address;
        public string Address
        {
            get => _Address;
            set => SetProperty(ref _Address, value);
        }

        private string _CompanyName;
        public string CompanyName
        {
            get => _CompanyName;
            set => SetProperty(ref _CompanyName, value);
        }

        /// <summary>
        /// Every new UserInfo starts with a default gender, which deserialized data overwrites when
        /// it carries one.
        /// </summary>
        public UserInfo()
        {
            Gender = "男";
        }
    }
}

namespace PatrolModel.Account
{
    /// <summary>
    /// 巡检站或巡更组实体。 得到Api支持的增删改查。
    /// </summary>
    public class Station : BindableBase, ICloneable, IStationData
    {
        private string _Name;

        public long StationId { get; set; }

        public string KeyName => "Id";

        public long KeyValue => StationId;

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        /// <summary>
        /// Explicit implementation, so a Station satisfies IStationData by reporting itself as its
        /// own station.
        /// </summary>
        Station IStationData.Station => this;

        public virtual Agent Agent { get; set; }

        public long AgentId { get; set; }

        /// <summary>
        /// 巡检站编号
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 巡检站/巡更组名称
        /// </summary>
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        /// <summary>
        /// 父站点对象
        /// </summary>
        [JsonIgnore]
        public virtual Station ParentStation { get; set; }

        /// <summary>
        /// 父巡检站（为空则表示此站点是顶级站点）
        /// </summary>
        public long? ParentStationId { get; set; }


        /// <summary>
        /// 巡检站/巡更组 级别，数值越大越末端
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 父巡检站包含的最大级别数
        /// </summary>
        public int MaxLevel { get; set; }

        /// <summary>
        /// 详细信息
        /// </summary>
        [JsonProperty("StationInfo")]
        public virtual StationInfo StationInfo { get; set; }

        [JsonIgnore] public ICollection<User> Users { get; set; }

        [JsonIgnore] public ICollection<Route> Routes { get; set; }

        [JsonIgnore] public ICollection<Place> Places { get; set; }

        [JsonIgnore] public ICollection<Event> Events { get; set; }

        [JsonIgnore] public ICollection<CardRecord> CardRecords { get; set; }
        [JsonIgnore] public ICollection<HitRecord> HitRecords { get; set; }
        [JsonIgnore] public ICollection<PatrolRecord> PatrolRecords { get; set; }

        [JsonIgnore] public ICollection<Duty> Dutys { get; set; }

        [JsonIgnore] public ICollection<Plan> Plans { get; set; }

        [JsonIgnore] public ICollection<Device> PatrolDevices { get; set; }

        [JsonIgnore] public ICollection<Attachment> Attachments { get; set; }

        [JsonIgnore] public ICollection<Bulletin> Bulletins { get; set; }

        /// <summary>
        /// ChildStations is the only station navigation left in JSON, so a station serializes as a
        /// downward tree while ParentStation stays out, and parent and child never reference each
        /// other in the output.
        /// </summary>
        public ICollection<Station> ChildStations { get; set; }

        /// <summary>
        /// A station is final when its Level reaches MaxLevel and top when its Level is 1. A null
        /// ParentStationId is a separate marker of a top station, and these properties do not read
        /// it.
        /// </summary>
        [JsonIgnore]
        public bool IsFinalStation => Level == MaxLevel;

        [JsonIgnore]
        public bool IsTopStation => Level == 1;


        /// <summary>
        /// MemberwiseClone is shallow: the copy shares Agent, ParentStation, StationInfo and every
        /// collection with the original, so changing a child list through the clone changes the
        /// original's list too.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

namespace PatrolModel.Account
{
    public enum UserType
    {
        /// <summary>
        /// 超级管理员
        /// </summary>
        Admin = 1,
        /// <summary>
        /// 代理商
        /// </summary>
        Agent,
        /// <summary>
        /// 系统管理员
        /// </summary>
        SystemManager = 9,
        /// <summary>
        /// 管理员
        /// </summary>
        Manager = 10,
        /// <summary>
        /// 巡检员
        /// </summary>
        Patroller = 11
    }

    /// <summary>
    /// 巡检员账户实体。 有巡检站Id信息。 可更新
    /// </summary>
    public class User : BindableBase, ICloneable, IStationData, IAuthorizeUser
    {
        /// <summary>
        /// 0 marks the unspecified employee and -1 the default employee; the static instances below
        /// use these ids.
        /// </summary>
        public const int UndefineEmployeeId = 0;
        public const int DefaultEmployeeId = -1;

        private long _Id;
        public long Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        public string KeyName => "Id";

        public long KeyValue => Id;

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public string AuthorizeTicket { get; set; }

        /// <summary>
        /// 账户角色类型
        /// </summary>
        public int RoleType { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        private string _Account;

        public string Account
        {
            get => _Account;
            set => SetProperty(ref _Account, value);
        }

        /// <summary>
        /// 账户密码
        /// </summary>
        private string _Password;

        public string Password
        {
            get => _Password;
            set => SetProperty(ref _Password, value);
        }

        /// <summary>
        /// 巡检员姓名
        /// </summary>
        private string _Name;

        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private UserInfo _UserInfo;
        public UserInfo UserInfo
        {
            get => _UserInfo;
            set => SetProperty(ref _UserInfo, value);
        }

        /// <summary>
        /// 所属巡检站对象
        /// </summary>
        public virtual Station Station { get; set; }

        /// <summary>
        /// 所属巡检站的Id （外键关联）
        /// </summary>
        public long StationId { get; set; }

        [JsonIgnore] public virtual ICollection<Bulletin> ReadedBulletins { get; set; }

        public User()
        {
            
        }

        /// <summary>
        /// Shallow copy, so UserInfo and Station stay shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }


        /// <summary>
        /// Each access builds a new object, so two reads never return the same reference and edits
        /// to one do not reach the other.
        /// </summary>
        public static User UndefineEmployee => new User { Id = UndefineEmployeeId, Name = "<不指定>", UserInfo = new UserInfo() };
        public static User DefaultEmployee => new User { Id = DefaultEmployeeId, Name = "巡检员" ,UserInfo = new UserInfo { Card = "FFFFFFFFFF" }};

        /// <summary>
        /// Same test as Role.IsManager, applied to this user's RoleType.
        /// </summary>
        [JsonIgnore]
        public bool IsManager => RoleType == Role.Manager || RoleType == Role.SystemManager;



        /// <summary>
        /// Parses the decimal text of RoleType as a UserType, so 9, 10 and 11 map to SystemManager,
        /// Manager and Patroller through their shared numeric values; a number no UserType has
        /// gives Patroller.
        /// </summary>
        public UserType UserType => Enum.TryParse(RoleType.ToString(), out UserType res) && Enum.IsDefined(typeof(UserType), res) ? res : UserType.Patroller;
    }
}
