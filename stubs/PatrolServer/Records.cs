/*
 * Patrol server stand-in: card and hit records, patrol records, duties and their results, statistics,
 * location tracks, attachments and the operation log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Records;
using PatrolModel.Setting;
using PatrolModel.Verify;

namespace PatrolServer
{
    public partial class Server
    {
        #region card records
        /// <summary>巡检机必须登记在调用者所在的站点</summary>
        Device DeviceOf(Req r, string deviceId)
        {
            Check(r.User != null, "只有站点用户可以上传巡检记录");
            return Db.Devices.Find(d => d.StationId == r.User.StationId && d.DeviceId == deviceId?.ToUpper())
                ?? throw new ApiException($"巡检机{deviceId}未在本站点注册");
        }

        Result CardRecords(Req r)
        {
            if (r.Verb == "GET")
            {
                DeviceOf(r, r.Q["deviceId"]);
                return Ok(null, "验证通过");
            }
            var cards = r.Json<List<CardRecord>>();
            var stationId = r.User?.StationId ?? 0;
            foreach (var c in cards)
            {
                DeviceOf(r, c.Device);
                c.StationId = stationId;
                Check(new CardRecordVerifier().VerifyPara(c, out var error), error);
            }
            var interval = St(stationId).StationInfo?.PatrolRecordSaveIntervals ?? 0;
            var added = new List<PatrolRecord>();
            string device = null;
            User patroller = null;
            PatrolRecord last = null;
            foreach (var c in cards.OrderBy(c => c.Device).ThenBy(c => c.Time))
            {
                if (c.Device != device)
                {
                    device = c.Device;
                    patroller = null;
                    last = null;
                }
                c.Id = NewId();
                c.Station = null;
                Db.CardRecords.Add(c);
                // 巡检员卡：之后的记录属于该巡检员
                var user = Db.Users.Find(u => u.StationId == stationId && u.RoleType == Role.Patroller && u.UserInfo?.Card == c.Card);
                if (user != null)
                {
                    patroller = user;
                    continue;
                }
                // 事件卡：作为文字附件挂到上一条巡检记录
                var ev = Db.Events.Find(e => e.StationId == stationId && e.Card == c.Card);
                if (ev != null)
                {
                    last?.Attachments.Add(new Attachment
                    {
                        Id = NewId(), StationId = stationId, Type = Attachment.AttachmentType_Text, Content = ev.Name, Time = c.Time,
                        EmployeeId = last.EmployeeId, EmployeeName = last.EmployeeName, PatrolRecordId = last.Id
                    });
                    continue;
                }
                // 同一张卡在间隔时间内的重复记录不保存
                if (Db.PatrolRecords.Any(p => p.StationId == stationId && p.PlaceCard == c.Card && Math.Abs((p.PlaceTime - c.Time).TotalMinutes) <= interval))
                {
                    last = null;
                    continue;
                }
                var place = Db.Places.Find(p => p.StationId == stationId && p.Card == c.Card);
                var routeIds = Db.RoutePlaces.Where(x => x.PlaceId == place?.Id).Select(x => x.RouteId).ToList();
                var record = new PatrolRecord(patroller ?? new User(), place)
                {
                    Id = NewId(), StationId = stationId, Device = c.Device, PlaceCard = c.Card, PlaceTime = c.Time,
                    RouteName = Db.Routes.FirstOrDefault(x => routeIds.Contains(x.Id))?.Name,
                    PlanId = Db.Plans.FirstOrDefault(p => routeIds.Contains(p.RouteId) && DutyTimes(p, c.Time.Date).Any(t => t.Item1 <= c.Time && c.Time <= t.Item2))?.Id,
                    Attachments = new List<Attachment>()
                };
                if (patroller == null)
                    record.EmployeeId = null;
                c.PatrollerId = record.EmployeeId;
                c.PlanId = record.PlanId;
                Db.PatrolRecords.Add(record);
                added.Add(record);
                last = record;
            }
            // 还未结束的值班立即更新结果；已结束的值班需重新分析
            Db.Duties.Where(d => d.StationId == stationId && d.DutyEnd >= Now).ToList().ForEach(Match);
            return Ok(added.Select(RecordOut).ToList(), $"上传{cards.Count}条读卡记录,生成{added.Count}条巡检记录");
        }

        Result HitRecords(Req r)
        {
            if (r.Verb == "POST")
            {
                var hits = r.Body.TrimStart().StartsWith("[") ? r.Json<List<HitRecord>>() : new List<HitRecord> { r.Json<HitRecord>() };
                foreach (var h in hits)
                {
                    h.StationId = h.StationId > 0 ? h.StationId : r.User?.StationId ?? 0;
                    Scope(r, h.StationId);
                    Check(!string.IsNullOrEmpty(h.Device), "设备号不能为空");
                    h.Id = NewId();
                    h.Station = null;
                }
                Db.HitRecords.AddRange(hits);
                return Ok(null, $"上传{hits.Count}条撞击记录");
            }
            var ids = Scope(r, r.L("stationId"));
            return List(Db.HitRecords.Where(h => ids.Contains(h.StationId) && InRange(r, h.Time)).OrderByDescending(h => h.Time).Select(h => WithStation(Copy(h))));
        }

        bool InRange(Req r, DateTime time) => (!r.Has("begin") || time >= r.D("begin")) && (!r.Has("end") || time <= r.D("end"));
        #endregion

        #region patrol records
        Attachment AttachmentOut(Attachment a, string baseUrl)
        {
            var o = Copy(a);
            // 文件类附件的 Content 存的是 files 目录下的文件名，输出为完整地址
            if (a.Type != Attachment.AttachmentType_Text && a.Content != null && !a.Content.Contains("://"))
                o.Content = baseUrl + "files/" + a.Content;
            return o;
        }

        string baseUrl;

        PatrolRecord RecordOut(PatrolRecord p)
        {
            var o = WithStation(Copy(p));
            o.Attachments = (p.Attachments ?? new List<Attachment>()).Select(a => AttachmentOut(a, baseUrl)).ToList();
            return o;
        }

        Result PatrolRecords(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            var onlyAttachments = "attachments".Equals(r.Sub, StringComparison.OrdinalIgnoreCase) || r.B("withAttachments");
            return List(Db.PatrolRecords.Where(p => ids.Contains(p.StationId) && InRange(r, p.PlaceTime) && (!onlyAttachments || p.Attachments?.Count > 0))
                .OrderBy(p => p.PlaceTime).Select(RecordOut));
        }
        #endregion

        #region duties
        /// <summary>计划某天的值班时间（按计划的起止日期与排班）</summary>
        static List<Tuple<DateTime, DateTime>> DutyTimes(Plan p, DateTime day) =>
            day >= p.BeginDate.Date && (p.EndDate == null || day <= p.EndDate.Value.Date) ? p.GetDutyTimes(day) : new List<Tuple<DateTime, DateTime>>();

        /// <summary>生成范围内（到现在为止）还没有的值班，每个线路岗位一个结果</summary>
        void Generate(List<long> ids, DateTime begin, DateTime end)
        {
            foreach (var p in Db.Plans.Where(p => ids.Contains(p.StationId)).ToList())
                for (var day = begin.Date; day <= end && day <= Now; day = day.AddDays(1))
                    foreach (var t in DutyTimes(p, day).Where(t => t.Item1 >= begin && t.Item1 <= end && t.Item1 <= Now))
                    {
                        if (Db.Duties.Any(d => d.PlanId == p.Id && d.DutyBegin == t.Item1))
                            continue;
                        var employee = Db.Users.Find(u => u.Id == p.EmployeeId);
                        var duty = new Duty
                        {
                            Id = NewId(), StationId = p.StationId, PlanId = p.Id, PlanName = p.Name,
                            RouteName = Db.Routes.Find(x => x.Id == p.RouteId)?.Name, DutyBegin = t.Item1, DutyEnd = t.Item2,
                            EmployeeId = employee?.Id, EmployeeName = employee?.Name, EmployeeCard = employee?.UserInfo?.Card,
                        };
                        duty.PatrolResults = PlacesOf(p.RouteId).Select(x => new PatrolResult
                        {
                            Id = NewId(), DutyId = duty.Id, PlaceId = x.Id, PlaceCard = x.Card, PlaceName = x.Name
                        }).ToList();
                        Match(duty);
                        Db.Duties.Add(duty);
                    }
        }

        /// <summary>值班时间内该岗位最早的巡检记录即为巡检结果</summary>
        void Match(Duty d)
        {
            foreach (var result in d.PatrolResults)
            {
                var record = Db.PatrolRecords.Where(x => x.StationId == d.StationId && x.PlaceId == result.PlaceId && d.InDuty(x.PlaceTime))
                    .OrderBy(x => x.PlaceTime).FirstOrDefault();
                result.IsPatroled = record != null;
                result.PatrolRecordId = record?.Id;
            }
        }

        List<Duty> DutiesOf(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            DateTime begin = r.D("begin", Now.Date), end = r.D("end", Now);
            Generate(ids, begin, end);
            return Db.Duties.Where(d => ids.Contains(d.StationId) && d.DutyBegin >= begin && d.DutyBegin <= end).OrderBy(d => d.DutyBegin).ToList();
        }

        Result Duties(Req r) => List(DutiesOf(r).Select(d =>
        {
            var o = Copy(d);
            foreach (var result in o.PatrolResults)
            {
                var record = Db.PatrolRecords.Find(x => x.Id == result.PatrolRecordId);
                result.PatrolRecord = record == null ? null : RecordOut(record);
                result.Attachments = result.PatrolRecord?.Attachments ?? new List<Attachment>();
            }
            o.LocationRecords = Db.LocationRecords.Where(l => l.DutyId == d.Id).ToList();
            return o;
        }));

        /// <summary>重新分析：删除范围内的值班后重新生成</summary>
        Result Admins(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            DateTime begin = r.D("begin"), end = r.D("end");
            Db.Duties.RemoveAll(d => ids.Contains(d.StationId) && d.DutyBegin >= begin && d.DutyBegin <= end);
            Generate(ids, begin, end);
            return Ok(null, $"重新分析完成,共{Db.Duties.Count(d => ids.Contains(d.StationId) && d.DutyBegin >= begin && d.DutyBegin <= end)}次值班");
        }

        Result CountInfos(Req r)
        {
            var byEmployee = "employee".Equals(r.Sub, StringComparison.OrdinalIgnoreCase);
            var info = new CountInfo();
            foreach (var g in DutiesOf(r).GroupBy(d => byEmployee ? d.EmployeeName ?? User.UndefineEmployee.Name : d.RouteName ?? ""))
            {
                var results = g.SelectMany(d => d.PatrolResults).ToList();
                info.Names.Add(g.Key);
                info.DutyCounts.Add(results.Count);
                info.PatrolledCounts.Add(results.Count(x => x.IsPatroled));
                info.MissedCounts.Add(results.Count(x => !x.IsPatroled));
            }
            return Ok(info);
        }
        #endregion

        #region locations, logs
        Result LocationRecords(Req r)
        {
            DateTime begin = r.D("begin"), end = r.D("end");
            if ("count".Equals(r.Sub, StringComparison.OrdinalIgnoreCase))
            {
                var ids = Scope(r, r.L("stationId"));
                var users = Db.Users.Where(u => ids.Contains(u.StationId)).Select(u => u.Id).ToList();
                return List(Db.LocationRecords.Where(l => users.Contains(l.UserId) && l.Time >= begin && l.Time <= end)
                    .GroupBy(l => l.UserId).Select(g => new { UserId = g.Key, RecordCount = (long)g.Count() }));
            }
            var user = FindUser(r.L("userId"));
            Generate(Scope(r, user.StationId), begin, end);
            return List(Db.LocationRecords.Where(l => l.UserId == user.Id && l.Time >= begin && l.Time <= end).OrderBy(l => l.Time).Select(l =>
            {
                var duty = Db.Duties.Find(d => d.Id == l.DutyId) ?? Db.Duties.Find(d => d.EmployeeId == user.Id && d.InDuty(l.Time));
                return new
                {
                    l.Id, l.Time, l.Longitude, l.Latitude, l.Speed, l.UserId, UserName = user.Name,
                    DutyId = duty?.Id ?? l.DutyId, duty?.RouteName, duty?.PlanName
                };
            }));
        }

        Result OperateLogs(Req r)
        {
            var ids = Scope(r, r.L("stationId"));
            return List(Db.OperateLogs.Where(l => ids.Contains(l.StationId) && InRange(r, l.OperateTime)).OrderByDescending(l => l.OperateTime).Select(Copy));
        }
        #endregion
    }
}
