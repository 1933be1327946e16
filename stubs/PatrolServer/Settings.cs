/*
 * Patrol server stand-in: places, routes, plans with their schedules, devices, events and cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Setting;
using PatrolModel.Verify;

namespace PatrolServer
{
    public partial class Server
    {
        /// <summary>各资源的初始化（清空某站点的该类数据）</summary>
        Dictionary<string, Action<long>> Inits() => new Dictionary<string, Action<long>>(StringComparer.OrdinalIgnoreCase)
        {
            ["Routes"] = id => RemoveRoutes(x => x.StationId == id),
            ["Places"] = id => RemovePlaces(x => x.StationId == id),
            ["Plans"] = id => Db.Plans.RemoveAll(x => x.StationId == id),
            ["Users"] = id => RemoveUsers(u => u.StationId == id && u.RoleType == Role.Patroller),
            ["Events"] = id => Db.Events.RemoveAll(x => x.StationId == id),
            ["Devices"] = id => Db.Devices.RemoveAll(x => x.StationId == id),
            ["HitRecords"] = id => Db.HitRecords.RemoveAll(x => x.StationId == id),
            ["PatrolRecords"] = id => { Db.PatrolRecords.RemoveAll(x => x.StationId == id); Db.CardRecords.RemoveAll(x => x.StationId == id); },
            ["Duties"] = id => Db.Duties.RemoveAll(x => x.StationId == id),
        };

        /// <summary>机构数据的增删改查：GET ?stationId, POST/PUT 实体, DELETE ?Id</summary>
        Result Crud<T>(Req r, List<T> list, Func<T, string> check, Func<T, object> output = null, Action<T> deleted = null) where T : class, IStationData
        {
            output = output ?? (x => WithStation(Copy(x)));
            switch (r.Verb)
            {
                case "GET":
                    var ids = Scope(r, r.L("stationId"));
                    return List(list.Where(x => ids.Contains(x.StationId)).Select(output));
                case "POST":
                case "PUT":
                    {
                        var x = r.Json<T>();
                        var i = r.Verb == "PUT" ? list.FindIndex(o => o.KeyValue == x.KeyValue) : -1;
                        Check(r.Verb == "POST" || i >= 0, "数据不存在");
                        if (i >= 0) Scope(r, list[i].StationId);
                        else typeof(T).GetProperty("Id").SetValue(x, NewId());
                        Scope(r, x.StationId);
                        typeof(T).GetProperty("Station").SetValue(x, null);
                        var error = check(x);
                        Check(error == null, error);
                        if (i >= 0) list[i] = x;
                        else list.Add(x);
                        return Ok(output(x));
                    }
                case "DELETE":
                    {
                        var x = list.Find(o => o.KeyValue == r.L("Id")) ?? throw new ApiException("数据不存在");
                        Scope(r, x.StationId);
                        list.Remove(x);
                        deleted?.Invoke(x);
                        return Ok(null, "删除成功");
                    }
            }
            throw new ApiException("不支持的请求");
        }

        /// <summary>列表中的数据带上所属站点（不含下级站点）</summary>
        T WithStation<T>(T x) where T : class, IStationData
        {
            typeof(T).GetProperty("Station").SetValue(x, Plain(x.StationId));
            return x;
        }

        /// <summary>批量新增，任一卡号出错则全部不保存，Message 为 [{Card,Error}] 的 JSON</summary>
        Result BatchPost<T>(Req r, List<T> list, Func<T, string> check, Func<T, string> card, Action<T> added = null) where T : class, IStationData
        {
            var items = r.Json<List<T>>();
            var errors = new List<BatchPostResponse>();
            foreach (var x in items)
            {
                Scope(r, x.StationId);
                var error = items.Count(o => card(o) == card(x)) > 1 ? "卡号重复" : check(x);
                if (error != null)
                    errors.Add(new BatchPostResponse { Card = card(x), Error = error });
            }
            if (errors.Count > 0)
                return Fail(JsonConvert.SerializeObject(errors), errors);
            foreach (var x in items)
            {
                typeof(T).GetProperty("Id").SetValue(x, NewId());
                typeof(T).GetProperty("Station").SetValue(x, null);
                list.Add(x);
                added?.Invoke(x);
            }
            return Ok(errors, $"成功添加{items.Count}条");
        }

        #region places
        string PlaceError(Place p)
        {
            if (!new PlaceVerifier().VerifyPara(p, out var error)) return error;
            return Db.Places.Any(x => x.StationId == p.StationId && x.Card == p.Card && x.Id != p.Id) ? "卡号已存在" : null;
        }

        /// <summary>线路下按顺序排列的岗位，Index 为序号</summary>
        List<Place> PlacesOf(long routeId)
        {
            var i = 0;
            return Db.RoutePlaces.Where(x => x.RouteId == routeId).OrderBy(x => x.PlaceOrder)
                .Select(x => Db.Places.Find(p => p.Id == x.PlaceId)).Where(p => p != null)
                .Select(Copy).Select(p => { p.Index = i++; return p; }).ToList();
        }

        void AddToRoute(long routeId, Place p) => Db.RoutePlaces.Add(new RoutePlace
        {
            RouteId = routeId,
            PlaceId = p.Id,
            PlaceOrder = Db.RoutePlaces.Where(x => x.RouteId == routeId).Select(x => x.PlaceOrder + 1).DefaultIfEmpty(0).Max()
        });

        void RemovePlaces(Predicate<Place> match)
        {
            var ids = Db.Places.FindAll(match).Select(p => p.Id).ToList();
            Db.Places.RemoveAll(match);
            Db.RoutePlaces.RemoveAll(x => ids.Contains(x.PlaceId));
        }

        Result Places(Req r)
        {
            if (r.Verb == "GET" && r.Has("routeId"))
                return List(PlacesOf(RouteOf(r, r.L("routeId")).Id));
            if (r.Verb == "GET" && r.Has("id1"))
            {
                var a = Db.RoutePlaces.Where(x => x.PlaceId == r.L("id1")).ToList();
                var b = Db.RoutePlaces.Find(x => x.PlaceId == r.L("id2") && a.Any(y => y.RouteId == x.RouteId)) ?? throw new ApiException("两个岗位不在同一线路");
                var c = a.Find(x => x.RouteId == b.RouteId);
                RouteOf(r, b.RouteId);
                var order = c.PlaceOrder;
                c.PlaceOrder = b.PlaceOrder;
                b.PlaceOrder = order;
                return Ok(null, "交换成功");
            }
            if (r.Verb == "GET" && r.Has("relatedHigher"))
            {
                Scope(r, r.L("stationId"));
                var ids = Related(r.L("stationId"), r.B("relatedHigher"), r.B("relatedLower"));
                return List(Db.Places.Where(p => ids.Contains(p.StationId)).Select(Copy));
            }
            if (r.Verb == "POST" && "batch".Equals(r.Sub, StringComparison.OrdinalIgnoreCase))
            {
                var route = r.Has("routeId") ? RouteOf(r, r.L("routeId")) : null;
                return BatchPost(r, Db.Places, PlaceError, p => p.Card, p => { if (route != null) AddToRoute(route.Id, p); });
            }
            return Crud(r, Db.Places, PlaceError, deleted: p => Db.RoutePlaces.RemoveAll(x => x.PlaceId == p.Id));
        }
        #endregion

        #region routes
        Route RouteOf(Req r, long id)
        {
            var route = Db.Routes.Find(x => x.Id == id) ?? throw new ApiException("线路不存在");
            Scope(r, route.StationId);
            return route;
        }

        object RouteOut(Route route, bool attachPlaces)
        {
            var o = WithStation(Copy(route));
            o.Places = attachPlaces ? PlacesOf(route.Id) : new List<Place>();
            return o;
        }

        void RemoveRoutes(Predicate<Route> match)
        {
            var ids = Db.Routes.FindAll(match).Select(x => x.Id).ToList();
            Db.Routes.RemoveAll(match);
            Db.RoutePlaces.RemoveAll(x => ids.Contains(x.RouteId));
        }

        Result Routes(Req r)
        {
            var sub = r.Sub?.ToLowerInvariant();
            if (r.Verb == "POST" && sub == "batch")
            {
                var route = RouteOf(r, r.L("routeId"));
                return BatchPost(r, Db.Places, PlaceError, p => p.Card, p => AddToRoute(route.Id, p));
            }
            if (r.Verb == "POST" && sub == "resetrouteplacesorder")
            {
                var route = RouteOf(r, r.L("routeId"));
                var places = r.Json<List<Place>>();
                for (int i = 0; i < places.Count; i++)
                {
                    var link = Db.RoutePlaces.Find(x => x.RouteId == route.Id && x.PlaceId == places[i].Id) ?? throw new ApiException("岗位不在该线路中: " + places[i].Name);
                    link.PlaceOrder = i;
                }
                return Ok(null, "排序成功");
            }
            if (r.Verb == "GET" && sub == "placechangeroute")
            {
                RouteOf(r, r.L("oldRouteId"));
                var to = RouteOf(r, r.L("newRouteId"));
                var link = Db.RoutePlaces.Find(x => x.RouteId == r.L("oldRouteId") && x.PlaceId == r.L("placeId")) ?? throw new ApiException("岗位不在原线路中");
                Check(!Db.RoutePlaces.Any(x => x.RouteId == to.Id && x.PlaceId == link.PlaceId), "岗位已在新线路中");
                Db.RoutePlaces.Remove(link);
                AddToRoute(to.Id, Db.Places.Find(p => p.Id == link.PlaceId));
                return Ok(null, "修改成功");
            }
            if (r.Verb == "POST" && r.Has("routeId"))
            {
                var route = RouteOf(r, r.L("routeId"));
                var place = r.Json<Place>();
                place.StationId = route.StationId;
                var error = PlaceError(place);
                Check(error == null, error);
                place.Id = NewId();
                place.Station = null;
                Db.Places.Add(place);
                AddToRoute(route.Id, place);
                return Ok(Copy(place));
            }
            if (r.Verb == "DELETE" && r.Has("routeId"))
            {
                RouteOf(r, r.L("routeId"));
                var placeId = r.L("placeId");
                Check(Db.RoutePlaces.RemoveAll(x => x.RouteId == r.L("routeId") && x.PlaceId == placeId) > 0, "岗位不在该线路中");
                // 不再属于任何线路的岗位一并删除
                if (!Db.RoutePlaces.Any(x => x.PlaceId == placeId))
                    Db.Places.RemoveAll(p => p.Id == placeId);
                return Ok(null, "删除成功");
            }
            return Crud(r, Db.Routes, x =>
            {
                x.Places = null;
                return new RouteVerifier().VerifyPara(x, out var error) ? null : error;
            }, x => RouteOut(x, r.B("attachPlaces")), x =>
            {
                Db.RoutePlaces.RemoveAll(o => o.RouteId == x.Id);
                Db.Plans.RemoveAll(p => p.RouteId == x.Id);
            });
        }
        #endregion

        #region plans
        object PlanOut(Plan p)
        {
            var o = Copy(p);
            var employee = Db.Users.Find(u => u.Id == p.EmployeeId);
            o.Employee = employee == null ? null : UserOut(employee, false);
            var route = Db.Routes.Find(x => x.Id == p.RouteId);
            o.Route = route == null ? null : (Route)RouteOut(route, true);
            o.ScheduleMonthlys = o.ScheduleMonthlys ?? new List<ScheduleMonthly>();
            return o;
        }

        string PlanError(Plan p)
        {
            if (!new PlanVerifier().VerifyPara(p, out var error)) return error;
            var route = Db.Routes.Find(x => x.Id == p.RouteId);
            if (route == null) return "巡检线路不存在";
            if (p.EmployeeId != null && !Db.Users.Any(u => u.Id == p.EmployeeId)) return "巡检员不存在";
            p.Employee = null;
            p.Route = null;
            p.Devices = null;
            if (p.ScheduleWeekly != null)
            {
                p.ScheduleWeekly.PlanId = p.Id;
                if (!new ScheduleWeeklyVerifier().VerifyPara(p.ScheduleWeekly, out error)) return error;
            }
            foreach (var m in p.ScheduleMonthlys ?? new List<ScheduleMonthly>())
            {
                m.PlanId = p.Id;
                if (!new ScheduleMonthlyVerifier().VerifyPara(m, out error)) return error;
            }
            DropComingDuties(p);
            return null;
        }

        /// <summary>计划变更后今天及以后的值班重新生成</summary>
        void DropComingDuties(Plan p) => Db.Duties.RemoveAll(d => d.PlanId == p.Id && d.DutyBegin >= Now.Date);

        Result Plans(Req r)
        {
            if (r.Verb == "GET")
            {
                var ids = Scope(r, r.L("stationId"));
                var weekly = r.Has("isWeeklySchedule") ? r.B("isWeeklySchedule") : (bool?)null;
                var routeId = r.Has("routeId") ? r.L("routeId") : (long?)null;
                return List(Db.Plans.Where(p => ids.Contains(p.StationId)
                    && (weekly == null || (p.ScheduleType == Plan.TYPE_WEEKLY) == weekly)
                    && (routeId == null || p.RouteId == routeId)).Select(PlanOut));
            }
            return Crud(r, Db.Plans, PlanError, PlanOut, DropComingDuties);
        }

        Result Schedules(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            var plans = Db.Plans.Where(p => ids.Contains(p.StationId) && (!r.Has("planId") || p.Id == r.L("planId")));
            if (r.Resource.Equals("ScheduleWeeklies", StringComparison.OrdinalIgnoreCase))
                return List(plans.Where(p => p.ScheduleWeekly != null).Select(p => p.ScheduleWeekly));
            return List(plans.Where(p => p.ScheduleMonthlys != null).SelectMany(p => p.ScheduleMonthlys));
        }
        #endregion

        #region devices, events, cards
        Result Devices(Req r) => Crud(r, Db.Devices, d =>
            !new PatrolDeviceVerifier().VerifyPara(d, out var error) ? error
            : Db.Devices.Any(x => x.DeviceId == d.DeviceId && x.Id != d.Id) ? "该巡检机已被注册" : null);

        string EventError(Event e)
        {
            if (!new EventVerifier().VerifyPara(e, out var error)) return error;
            return Db.Events.Any(x => x.StationId == e.StationId && x.Card == e.Card && x.Id != e.Id) ? "卡号已存在" : null;
        }

        Result Events(Req r)
        {
            if (r.Verb == "POST" && "batch".Equals(r.Sub, StringComparison.OrdinalIgnoreCase))
                return BatchPost(r, Db.Events, EventError, e => e.Card);
            return Crud(r, Db.Events, EventError);
        }

        /// <summary>站点登记的全部卡：岗位卡、事件卡、巡检员卡</summary>
        Result Rfids(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            return List(Db.Places.Where(p => ids.Contains(p.StationId)).Select(p => new { p.Card, Type = p.CardType ?? "RFID", p.Name })
                .Concat(Db.Events.Where(e => ids.Contains(e.StationId)).Select(e => new { e.Card, Type = "EVENT", e.Name }))
                .Concat(Db.Users.Where(u => ids.Contains(u.StationId) && u.UserInfo?.Card != null).Select(u => new { u.UserInfo.Card, Type = "PATROLLER", u.Name })));
        }
        #endregion
    }
}
