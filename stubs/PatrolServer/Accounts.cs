/*
 * Patrol server stand-in: accounts, stations, station settings, bulletins and the client version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Extention;
using PatrolModel.Group;
using PatrolModel.Notificaton;
using PatrolModel.Verify;

namespace PatrolServer
{
    public partial class Server
    {
        #region stations
        Station St(long id) => Db.Stations.Find(s => s.StationId == id) ?? throw new ApiException("站点不存在");

        /// <summary>站点本身及其相关上级/下级站点的 Id</summary>
        List<long> Related(long id, bool higher, bool lower) => Graph()[id].GetRelatedStations(higher, lower).Select(s => s.StationId).ToList();

        /// <summary>站点及其所有下级站点</summary>
        List<long> Subtree(long id) => Related(id, false, true);

        /// <summary>调用者可访问的站点范围：用户所在站点及下级，代理商名下的站点</summary>
        List<long> Scope(Req r, long stationId, bool lower = true)
        {
            var station = St(stationId);
            var allowed = r.Caller is Agent agent ? station.AgentId == agent.Id : r.User != null && Subtree(r.User.StationId).Contains(stationId);
            Check(allowed, "没有访问该站点的权限");
            return lower ? Subtree(stationId) : new List<long> { stationId };
        }

        /// <summary>全部站点的副本，ParentStation 与 ChildStations 已连好</summary>
        Dictionary<long, Station> Graph()
        {
            var g = Db.Stations.Select(Copy).ToDictionary(s => s.StationId);
            foreach (var s in g.Values)
                s.ChildStations = new List<Station>();
            foreach (var s in g.Values.Where(s => s.ParentStationId != null && g.ContainsKey(s.ParentStationId.Value)))
            {
                s.ParentStation = g[s.ParentStationId.Value];
                s.ParentStation.ChildStations.Add(s);
            }
            return g;
        }

        Station Plain(long id)
        {
            var s = Copy(St(id));
            s.ChildStations = new List<Station>();
            return s;
        }

        Result Stations(Req r)
        {
            switch (r.Verb)
            {
                case "GET":
                    if (r.Has("agentId"))
                        return List(Graph().Values.Where(s => s.AgentId == r.L("agentId")));
                    if (r.Has("relatedHigher"))
                    {
                        Scope(r, r.L("stationId"));
                        return List(Graph()[r.L("stationId")].GetRelatedStations(r.B("relatedHigher"), r.B("relatedLower"), r.B("includeSelf")));
                    }
                    if (r.Has("stationId"))
                    {
                        Scope(r, r.L("stationId"));
                        return Ok(r.B("includeChildStations") ? Graph()[r.L("stationId")] : Plain(r.L("stationId")));
                    }
                    var mine = r.User != null ? Subtree(r.User.StationId) : Db.Stations.Where(s => s.AgentId == r.Caller.Id).Select(s => s.StationId).ToList();
                    return List(mine.Select(Plain));
                case "POST":
                    {
                        var s = r.Json<Station>();
                        var parent = St(s.ParentStationId ?? throw new ApiException("请选择上级站点"));
                        Scope(r, parent.StationId);
                        s.Level = parent.Level + 1;
                        s.MaxLevel = parent.MaxLevel;
                        s.Code = parent.Code;
                        s.AgentId = parent.AgentId;
                        Check(new StationVerifier().VerifyPara(s, out var error), error);
                        s.StationId = NewId();
                        s.StationInfo = Copy(s.StationInfo ?? parent.StationInfo);
                        s.StationInfo.StationId = s.StationId;
                        s.ParentStation = null;
                        s.ChildStations = null;
                        Db.Stations.Add(s);
                        return Ok(Graph()[s.StationId]);
                    }
                case "PUT":
                    {
                        var s = r.Json<Station>();
                        var old = St(s.StationId);
                        Scope(r, old.StationId);
                        var merged = Copy(old);
                        merged.Name = s.Name;
                        Check(new StationVerifier().VerifyPara(merged, out var error), error);
                        old.Name = merged.Name;
                        return Ok(Graph()[old.StationId]);
                    }
                case "DELETE":
                    {
                        var id = r.L("Id");
                        var ids = Scope(r, id);
                        Check(r.User?.StationId != id, "不能删除当前登录的站点");
                        WipeStations(ids);
                        return Ok(null, "删除成功");
                    }
            }
            throw new ApiException("不支持的请求");
        }

        /// <summary>删除站点及其全部数据</summary>
        void WipeStations(List<long> ids)
        {
            foreach (var init in Inits().Values)
                ids.ForEach(init);
            Db.Users.RemoveAll(u => ids.Contains(u.StationId));
            Db.Bulletins.RemoveAll(b => b.StationId != null && ids.Contains(b.StationId.Value));
            Db.LocationRecords.RemoveAll(l => !Db.Users.Any(u => u.Id == l.UserId));
            Db.Stations.RemoveAll(s => ids.Contains(s.StationId));
        }

        Result StationInfos(Req r)
        {
            Check(r.Verb == "PUT", "不支持的请求");
            var info = r.Json<StationInfo>();
            var station = St(info.StationId);
            Scope(r, station.StationId);
            Check(r.Caller is Agent || r.User.RoleType == Role.SystemManager, "只有系统管理员可以修改站点设置");
            var old = station.StationInfo;
            // 授权相关的字段只能由服务器设置
            info.CreateDate = old.CreateDate;
            info.ExpiredDate = old.ExpiredDate;
            info.Activated = old.Activated;
            info.CardLimit = old.CardLimit;
            info.AgentPrice = old.AgentPrice;
            info.CustomerPrice = old.CustomerPrice;
            info.PaymentTelephone = old.PaymentTelephone;
            Check(info.PatrolRecordSaveIntervals >= 0, "重复记录间隔不能小于0");
            Check(new StationVerifier().VerifyStationInfo(info, out var error), error);
            station.StationInfo = info;
            return Ok(Copy(info));
        }
        #endregion

        #region users
        User UserOut(User u, bool attachStation)
        {
            var o = Copy(u);
            o.AuthorizeTicket = null;
            o.UserInfo = o.UserInfo ?? new UserInfo { UserId = u.Id };
            o.Station = attachStation ? Plain(u.StationId) : null;
            return o;
        }

        /// <summary>调用者（用户带上所在站点，供权限规则读取 Level）</summary>
        IAuthorizeUser Me(Req r) => r.User == null ? r.Caller : Station(r.User);

        User FindUser(long id) => Db.Users.Find(u => u.Id == id) ?? throw new ApiException("用户不存在");

        Result Users(Req r)
        {
            switch (r.Verb)
            {
                case "GET":
                    if (r.Q["code"] != null)
                    {
                        var stations = Db.Stations.Where(s => s.Code == r.Q["code"]).Select(s => s.StationId).ToList();
                        var user = Db.Users.Find(u => stations.Contains(u.StationId) && u.Account == r.Q["account"]);
                        Check(user != null && MD5Extension.ParseToMD5(user.Password, Salt) == r.Q["passwordMD5"], "站点编号、账号或密码错误");
                        user.AuthorizeTicket = Guid.NewGuid().ToString("N");
                        r.Caller = user;
                        var o = UserOut(user, false);
                        o.AuthorizeTicket = user.AuthorizeTicket;
                        o.Station = Graph()[user.StationId];
                        return Ok(o, "登录成功");
                    }
                    if (r.Has("userId"))
                    {
                        var user = FindUser(r.L("userId"));
                        Check(user.Id == r.Caller.Id || Me(r).CanEdit(Station(user)), "没有修改该用户密码的权限");
                        Check(user.Password == r.Q["currentPassword"], "当前密码错误");
                        Check(new UserVerifier().VerifyString(r.Q["newPassword"], out var error, false, 6), "新密码" + error);
                        user.Password = r.Q["newPassword"];
                        return Ok(null, "密码修改成功");
                    }
                    var ids = Scope(r, r.L("stationId"), r.B("includeChildStations"));
                    var roles = new List<int>();
                    if (r.B("querySystemManager")) roles.Add(Role.SystemManager);
                    if (r.B("queryManager")) roles.Add(Role.Manager);
                    if (r.B("queryOperator")) roles.Add(Role.Patroller);
                    return List(Db.Users.Where(u => ids.Contains(u.StationId) && roles.Contains(u.RoleType)).Select(u => UserOut(u, r.B("attachStation"))));
                case "POST":
                case "PUT":
                    {
                        var user = r.Json<User>();
                        Check(new UserVerifier().VerifyPara(user, out var error), error);
                        var code = St(user.StationId).Code;
                        Check(user.RoleType != Role.Patroller || St(user.StationId).IsFinalStation, "巡检员只能属于末级站点");
                        Scope(r, user.StationId);
                        Check(!Db.Users.Any(u => u.Account == user.Account && u.Id != user.Id && St(u.StationId).Code == code), "账号已存在");
                        var old = r.Verb == "PUT" ? FindUser(user.Id) : null;
                        Check(old == null ? Me(r).CanAdd(Station(user)) : Me(r).CanEdit(Station(old)), "没有权限");
                        user.Station = null;
                        user.UserInfo = user.UserInfo ?? new UserInfo();
                        if (old == null)
                        {
                            user.Id = NewId();
                            Db.Users.Add(user);
                        }
                        else
                        {
                            user.AuthorizeTicket = old.AuthorizeTicket;
                            Db.Users[Db.Users.IndexOf(old)] = user;
                        }
                        user.UserInfo.UserId = user.Id;
                        return Ok(UserOut(user, true));
                    }
                case "DELETE":
                    {
                        var user = FindUser(r.L("Id"));
                        Scope(r, user.StationId);
                        Check(Me(r).CanDelete(Station(user)), "没有删除该用户的权限");
                        RemoveUsers(u => u == user);
                        return Ok(null, "删除成功");
                    }
            }
            throw new ApiException("不支持的请求");
        }

        /// <summary>用户副本，带上已连好上级站点的所属站点（权限检查沿 ParentStation 查找）</summary>
        User Station(User u)
        {
            var o = Copy(u);
            o.Station = Graph()[u.StationId];
            return o;
        }

        /// <summary>删除用户，并从巡检计划中去掉</summary>
        void RemoveUsers(Predicate<User> match)
        {
            var ids = Db.Users.FindAll(match).Select(u => u.Id).ToList();
            Db.Users.RemoveAll(match);
            Db.Plans.Where(p => p.EmployeeId != null && ids.Contains(p.EmployeeId.Value)).ToList().ForEach(p => p.EmployeeId = null);
        }

        Result Agents(Req r)
        {
            if (r.Q["code"] != null)
            {
                var agent = Db.Agents.Find(a => a.Code == r.Q["code"] && a.Account == r.Q["account"]);
                Check(agent != null && MD5Extension.ParseToMD5(agent.Password, Salt) == r.Q["passwordMD5"], "代理商编号、账号或密码错误");
                agent.AuthorizeTicket = Guid.NewGuid().ToString("N");
                r.Caller = agent;
                return Ok(Copy(agent), "登录成功");
            }
            Check(r.Caller is Agent, "没有权限");
            return List(Db.Agents.Select(Copy).Select(a => { a.AuthorizeTicket = null; return a; }));
        }
        #endregion

        #region version
        Result Version(Req r)
        {
            if ("download".Equals(r.Sub, StringComparison.OrdinalIgnoreCase))
                return FileOf(Db.VersionPackage);
            var v = Copy(Db.Version);
            if (v.Description == null && v.LatestUpdateInfo?.Updates != null)
                v.Description = string.Join("/n", v.LatestUpdateInfo.Updates);
            return Ok(v);
        }
        #endregion

        #region bulletins
        Bulletin BulletinOut(Bulletin b)
        {
            var o = Copy(b);
            o.Station = b.StationId == null ? null : Plain(b.StationId.Value);
            o.FormInfos = o.FormInfos ?? new List<FormInfo>();
            return o;
        }

        Result Bulletins(Req r)
        {
            switch (r.Verb)
            {
                case "GET":
                    {
                        var user = FindUser(r.L("userId"));
                        var ids = Related(user.StationId, true, true);
                        var template = r.B("isTemplate");
                        return List(Db.Bulletins.Where(b => b.IsTemplate == template && (b.StationId == null || ids.Contains(b.StationId.Value)))
                            .OrderByDescending(b => b.Time).Select(BulletinOut));
                    }
                case "POST":
                    {
                        var b = r.Json<Bulletin>();
                        Check(new BulletinVerifier().VerifyPara(b, out var error), error);
                        if (b.StationId != null)
                            Scope(r, b.StationId.Value);
                        b.Id = NewId();
                        b.Station = null;
                        foreach (var f in b.FormInfos)
                            f.Id = NewId();
                        Db.Bulletins.Add(b);
                        return Ok(BulletinOut(b), "发布成功");
                    }
                case "DELETE":
                    {
                        var b = Db.Bulletins.Find(x => x.Id == r.L("Id")) ?? throw new ApiException("公告不存在");
                        if (b.StationId != null)
                            Scope(r, b.StationId.Value);
                        Db.Bulletins.Remove(b);
                        return Ok(null, "删除成功");
                    }
            }
            throw new ApiException("不支持的请求");
        }
        #endregion
    }
}
