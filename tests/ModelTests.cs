/*
 * Checks model rules without any I/O: user permissions over the station tree, client version
 * comparison, plan duty times and schedules, Plan equality, card record factories and checks, the
 * parameter verifiers with their messages, station tree traversal and station client types. U
 * builds a four-station tree shaped like the server seed, and Err folds a verifier's bool and out
 * message into one value, null on success, so each case is a single assert. Several verifier tests
 * change one object step by step, so each expected message depends on every earlier step.
 */
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Extention;
using PatrolModel.Group;
using PatrolModel.Notificaton;
using PatrolModel.Records;
using PatrolModel.Setting;
using PatrolModel.Verify;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static PatrolModel.Extention.ClientVersionExtension;

namespace PatrolTests
{
    public class ModelTests
    {
        /// <summary>A user at station 1 总部 (Level 1), 2 东区 or 3 西区 (Level 2, under 1) or 4 东区一队 (Level 3, under 2), as in the server seed.</summary>
        static User U(long id, int role, long station)
        {
            // The tree is built anew on each call and stations is indexed by id minus one, so only
            // station ids 1 to 4 work; any other id throws.
            var top = new Station { StationId = 1, Level = 1 };
            var east = new Station { StationId = 2, Level = 2, ParentStation = top };
            var stations = new[] { top, east, new Station { StationId = 3, Level = 2, ParentStation = top }, new Station { StationId = 4, Level = 3, ParentStation = east } };
            return new User { Id = id, RoleType = role, StationId = station, Station = stations[station - 1] };
        }

        /// <summary>
        /// Returns null when VerifyPara passes, otherwise the message it reported.
        /// </summary>
        static string Err<T>(BaseParameterVerifier<T> v, T data) where T : class => v.VerifyPara(data, out var e) ? null : e;

        /// <summary>
        /// Each row gives the acting user's role and station, the target's role and station, then
        /// the expected add, edit and delete answers; in every row the three answers are the same.
        /// </summary>
        [Theory]
        [InlineData(Role.SystemManager, 2, Role.Manager, 2, true, true, true)]    // same station: the smaller role number decides
        [InlineData(Role.Manager, 2, Role.Manager, 2, false, false, false)]
        [InlineData(Role.Manager, 4, Role.Patroller, 4, true, true, true)]
        [InlineData(Role.Manager, 4, Role.Patroller, 1, false, false, false)]     // a higher station, whatever the role
        [InlineData(Role.Manager, 1, Role.Manager, 2, true, true, true)]         // a station below
        [InlineData(Role.Manager, 2, Role.Patroller, 4, true, true, true)]
        [InlineData(Role.Manager, 3, Role.Patroller, 4, false, false, false)]     // deeper, but in another branch
        [InlineData(Role.Manager, 4, Role.Manager, 2, false, false, false)]      // a higher station
        [InlineData(Role.Patroller, 1, Role.Patroller, 2, false, false, false)]  // not a manager
        public void Permissions_FollowRoleAndStationTree(int role, long station, int targetRole, long targetStation, bool add, bool edit, bool delete)
        {
            var me = U(1, role, station);
            var target = U(2, targetRole, targetStation);
            Assert.Equal(add, me.CanAdd(target));
            Assert.Equal(edit, me.CanEdit(target));
            Assert.Equal(delete, me.CanDelete(target));
        }

        [Fact]
        public void Permissions_OwnAccountAndAdminAgent()
        {
            var me = U(1, Role.Manager, 2);
            // Users may edit their own account but not delete it.
            Assert.True(me.CanEdit(me));
            Assert.False(me.CanDelete(me));
            var target = U(2, Role.SystemManager, 1);
            // Admin and Agent grant all three actions even over a SystemManager at the top
            // station.
            foreach (var a in new IAuthorizeUser[] { new Admin(), new Agent() })
                Assert.True(a.CanAdd(target) && a.CanEdit(target) && a.CanDelete(target));
        }

        /// <summary>
        /// Rows give the latest version, the force-update version, the client version and the
        /// expected result. A client equal to latest is LATEST, one between the force and latest
        /// versions is HAS_UPDATE, one equal to the force version is FORCE_UPDATE, and one above
        /// latest or not parsable is a client error. A force version above latest, or no latest
        /// version at all, is a server error.
        /// </summary>
        [Theory]
        [InlineData("2.1", "1.5", "2.1", VersionCompareResult.LATEST)]
        [InlineData("2.1", "1.5", "2.0", VersionCompareResult.HAS_UPDATE)]
        [InlineData("2.1", "1.5", "1.5", VersionCompareResult.FORCE_UPDATE)]
        [InlineData("2.1", "1.5", "2.2", VersionCompareResult.CLIENT_VERSION_ERROR)]
        [InlineData("2.1", "1.5", "bad", VersionCompareResult.CLIENT_VERSION_ERROR)]
        [InlineData("2.1", "2.2", "2.0", VersionCompareResult.SERVER_VERISON_ERROR)]
        [InlineData(null, "1.5", "2.0", VersionCompareResult.SERVER_VERISON_ERROR)]
        public void ClientVersion_Compare(string latest, string force, string client, VersionCompareResult expected)
        {
            Assert.Equal(expected, new ClientVersion { LatestVersion = latest, ForceUpdateVersion = force }.Compare(client));
        }

        /// <summary>
        /// From 8 to 18 with 60-minute periods there are 10 slots, the last ending at 18:00. With
        /// 30 minutes of rest each cycle takes 90 minutes: starts at 8:00, 9:30, 11:00, 12:30,
        /// 14:00, 15:30 and 17:00, so 7 slots. From 22 to 6 with 120 minutes the starts are 22:00,
        /// 0:00, 2:00 and 4:00, so the last slot ends 30 hours after Monday's midnight.
        /// </summary>
        [Theory]
        [InlineData(8, 18, 60, 0, 10, 18)]
        [InlineData(8, 18, 60, 30, 7, 18)]   // 17:00 is the last start before the stop
        [InlineData(22, 6, 120, 0, 4, 30)]   // over midnight: ends 06:00 next day
        public void Plan_DutyTimes(int start, int stop, int period, int rest, int count, int lastEndHour)
        {
            var monday = new DateTime(2024, 1, 1);
            var plan = new Plan
            {
                PatrolStart = TimeSpan.FromHours(start),
                PatrolStop = TimeSpan.FromHours(stop),
                PatrolPeriod = TimeSpan.FromMinutes(period),
                RestPeriod = TimeSpan.FromMinutes(rest),
                ScheduleWeekly = new ScheduleWeekly { Monday = true }
            };
            // Asked at 15:00, yet the first slot still starts at PatrolStart, which may be earlier
            // or later, so the argument picks the day rather than a starting point.
            var times = plan.GetDutyTimes(monday.AddHours(15));
            Assert.Equal(count, times.Count);
            Assert.Equal(monday.AddHours(start), times[0].Item1);
            Assert.Equal(monday.AddHours(lastEndHour), times.Last().Item2);
            // Tuesday is not set in the weekly schedule, so there are no slots.
            Assert.Empty(plan.GetDutyTimes(monday.AddDays(1)));
        }

        [Fact]
        public void Plan_HasDuty_WeeklyAndMonthly()
        {
            var weekly = new Plan { ScheduleWeekly = new ScheduleWeekly { Sunday = true, Wednesday = true } };
            // Seven days in a row starting on a Sunday, so every weekday is tried once.
            var week = Enumerable.Range(0, 7).Select(i => new DateTime(2024, 1, 7).AddDays(i));
            Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Wednesday }, week.Where(weekly.HasDuty).Select(d => d.DayOfWeek).ToArray());
            Assert.False(new Plan().HasDuty(new DateTime(2024, 1, 7)));   // no weekly schedule

            // With the monthly type only the listed days count; the Thursday flag in the weekly
            // schedule is ignored, since the month's other Thursdays are not returned.
            var monthly = new Plan
            {
                ScheduleType = Plan.TYPE_MONTHLY,
                ScheduleWeekly = new ScheduleWeekly { Thursday = true },
                ScheduleMonthlys = new List<ScheduleMonthly> { new ScheduleMonthly { YearMonth = new DateTime(2024, 2, 1), Day1 = true, Day29 = true } }
            };
            var feb = Enumerable.Range(1, 29).Select(d => new DateTime(2024, 2, d));
            Assert.Equal(new[] { 1, 29 }, feb.Where(monthly.HasDuty).Select(d => d.Day));
            Assert.False(monthly.HasDuty(new DateTime(2024, 3, 1)));    // month not scheduled
            // YearMonth has to match in year as well as month.
            Assert.False(monthly.HasDuty(new DateTime(2025, 2, 1)));    // same month, other year
        }

        [Fact]
        public void Plan_EqualsAndHashCode_FollowTheContent()
        {
            var a = new Plan { Id = 1, StationId = 4, ScheduleWeekly = new ScheduleWeekly { PlanId = 1, Monday = true } };
            // The clone then gets new Station and ScheduleWeekly objects, including a
            // back-reference to b, so equality cannot come from shared references.
            var b = (Plan)a.Clone();
            b.Station = new Station { StationId = 4 };
            b.ScheduleWeekly = new ScheduleWeekly { PlanId = 1, Monday = true, Plan = b };
            // The differing Station and back-reference do not affect equality or hash codes;
            // changing a weekday flag does.
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.Equal(a.ScheduleWeekly.GetHashCode(), b.ScheduleWeekly.GetHashCode());
            b.ScheduleWeekly.Friday = true;
            Assert.False(a.Equals(b));
        }

        [Fact]
        public void CardRecord_Factories()
        {
            var t = new DateTime(2024, 5, 1, 8, 30, 0);
            var usb = CardRecordExtension.CreateUsbRfidRecord(t, "0011223344", "D1");
            // Each factory sets its type constant and copies the time, card and device.
            Assert.Equal((CardRecord.TYPE_RFID_USB, t, "0011223344", "D1"), (usb.Type, usb.Time, usb.Card, usb.Device));
            var nb = CardRecordExtension.CreateNbIotRfidRecord(t, "0011223344", "D1", null, "N1");
            Assert.Equal((CardRecord.TYPE_RFID_NBIOT, "N1"), (nb.Type, nb.NbIotId));
            // A missing device throws a plain Exception; the NB-IoT factory accepts a null fourth
            // argument but throws when the NB-IoT id is null.
            Assert.Equal("机号不能为空", Assert.Throws<Exception>(() => CardRecordExtension.CreateUsbRfidRecord(t, "0011223344", null)).Message);
            Assert.Equal("NB-IOT-ID不能为空", Assert.Throws<Exception>(() => CardRecordExtension.CreateNbIotRfidRecord(t, "0011223344", "D1", "P", null)).Message);
        }

        // Every failing check overwrites the message: the last one wins.
        [Theory]
        [InlineData("RFID_USB", 2017, "C", "D", "读卡时间超出限制")]
        [InlineData("RFID_USB", 2017, null, "D", "巡检点卡号不能为空")]
        [InlineData("RFID_USB", 2017, null, null, "机号不能为空")]
        [InlineData("RFID_NBIOT", 2024, "C", null, "机号不能为空")]
        [InlineData(null, 2024, "C", "D", "无法识别的记录类型:")]
        [InlineData("RFID_USB", 2018, "C", "D", null)]
        public void CardRecord_Verify_LastErrorWins(string type, int year, string card, string device, string error)
        {
            // Traced: with year 2017 only the time check fails; dropping the card reports the card
            // message instead because it is checked later; dropping the device too reports the
            // device message. A null type leaves the type message ending at its colon, and 2018
            // passes.
            var ok = CardRecordExtension.VerifyCardRecord(new CardRecord { Type = type, Time = new DateTime(year, 1, 1), Card = card, Device = device }, out var e);
            Assert.Equal(error, e);
            Assert.Equal(error == null, ok);
        }

        /// <summary>
        /// RFID and BLE cards need exactly 10 hex characters, upper or lower case; GPS needs two
        /// comma-separated numbers, and GPS_BarCode a third part that is not blank.
        /// </summary>
        [Theory]
        [InlineData("", PlaceType.RFID, "卡号不能为空")]
        [InlineData("00112233", PlaceType.RFID, "卡号必须为10位16进制字符")]
        [InlineData("00112233GG", PlaceType.BLE, "卡号必须为10位16进制字符")]
        [InlineData("00112233aF", PlaceType.RFID, null)]
        [InlineData("31,x", PlaceType.GPS, "GPS坐标格式错误")]
        [InlineData("31,121", PlaceType.GPS, null)]
        [InlineData("31,121, ", PlaceType.GPS_BarCode, "GPS坐标与二维码格式错误")]
        [InlineData("31,121,QR", PlaceType.GPS_BarCode, null)]
        public void Verifier_Card(string card, PlaceType type, string error)
        {
            // The return value is true exactly when the message is null.
            Assert.Equal(error == null, new PlaceVerifier().VerifyCard(card, out var e, type));
            Assert.Equal(error, e);
        }

        [Fact]
        public void Verifier_User()
        {
            var v = new UserVerifier();
            Assert.Equal("参数不能为空", Err(v, null));
            var u = new User { Account = "a", Password = "123456", Name = "张三", RoleType = Role.Patroller };
            // The checks seen run in this order: account, password, name, card. Each step corrects
            // one field, so the next message appears; a 9-character name is over the limit of 8.
            Assert.Equal("账号不能少于2个字符", Err(v, u));
            u.Account = "ab"; u.Password = "123";
            Assert.Equal("密码不能少于6个字符", Err(v, u));
            u.Password = "123456"; u.Name = "一二三四五六七八九";
            Assert.Equal("姓名不能多于8个字符", Err(v, u));
            u.Name = "张三";
            Assert.Equal("卡号不能为空", Err(v, u));       // a patroller needs a card
            u.UserInfo = new UserInfo { Card = "00112233AA" };
            Assert.Null(Err(v, u));
            // A manager passes with no UserInfo, so no card is needed.
            u.UserInfo = null; u.RoleType = Role.Manager;
            Assert.Null(Err(v, u));
        }

        [Fact]
        public void Verifier_Plan()
        {
            var v = new PlanVerifier();
            var p = new Plan { Name = "  夜班  " };
            Assert.Equal("请选择巡检线路", Err(v, p));
            p.RouteId = 1;
            Assert.Null(Err(v, p));
            // Passing verification trims Name on the object itself, so the verifier changes its
            // input.
            Assert.Equal("夜班", p.Name);
            // Nine minutes is under the 10-minute minimum.
            p.PatrolPeriod = TimeSpan.FromMinutes(9);
            Assert.Equal("单次巡逻时间不能少于 10 分钟", Err(v, p));
            p.PatrolPeriod = TimeSpan.FromMinutes(10); p.RestPeriod = TimeSpan.FromMinutes(-1);
            Assert.Equal("休息时间必须大于等于 0 分钟", Err(v, p));
            p.RestPeriod = TimeSpan.Zero; p.BeginDate = new DateTime(2018, 10, 31);
            Assert.Equal("请输入正确的计划开始日期", Err(v, p));
            p.BeginDate = new DateTime(2024, 1, 2); p.EndDate = new DateTime(2024, 1, 1);
            Assert.Equal("开始日期需要早于结束日期", Err(v, p));
            // A 33-character name is rejected as too long.
            p.Name = new string('a', 33);
            Assert.Equal("巡检计划名称过长", Err(v, p));
            // A name of only spaces is treated as empty.
            p.Name = " ";
            Assert.Equal("巡检计划名称不能为空", Err(v, p));
        }

        [Fact]
        public void Verifier_RoutePlaceEventStation()
        {
            Assert.Equal("线路名称不能超过16个字", Err(new RouteVerifier(), new Route { Name = new string('a', 17) }));
            // Once the name is short enough, the default StationId is reported as invalid.
            Assert.Equal("无效的站点ID", Err(new RouteVerifier(), new Route { Name = "A" }));
            Assert.Equal("卡号不能为空", Err(new PlaceVerifier(), new Place { Name = "A", StationId = 1 }));

            var v = new StationVerifier();
            var s = new Station { Name = "  " };
            Assert.Equal("站点名称不能为空", Err(v, s));
            s.Name = " 总站 ";
            // MaxLevel left at 0 fails; it must be at least 1 and at most 4, and Level must be
            // between 1 and MaxLevel.
            Assert.Equal("分级限制必须大于0", Err(v, s));
            s.MaxLevel = 5;
            Assert.Equal("分级限制必须小于等于4", Err(v, s));
            s.MaxLevel = 2;
            Assert.Equal("站点等级必须大于0", Err(v, s));
            s.Level = 3;
            Assert.Equal("站点等级不能大于分级限制", Err(v, s));
            s.Level = 2;
            Assert.Null(Err(v, s));
            // Passing trims the station name in place.
            Assert.Equal("总站", s.Name);
        }

        [Fact]
        public void Verifier_RecordsAndSchedules()
        {
            var v = new CardRecordVerifier();
            var r = new CardRecord { Card = "0011223344", Time = new DateTime(2024, 1, 1) };
            // At this point both Device and StationId (still 0) are invalid, and only the device
            // message is reported.
            Assert.Equal("设备号不能为空", Err(v, r));      // first failing check wins here
            r.Device = "D1"; r.Time = new DateTime(2031, 1, 1);
            Assert.Equal("参数错误: 上传的读卡记录中有非法的读卡时间", Err(v, r));
            r.Time = new DateTime(2024, 1, 1); r.StationId = 0;
            Assert.Equal("无效的站点ID", Err(v, r));
            r.StationId = 1;
            Assert.Null(Err(v, r));

            Assert.Equal("参数错误: 无效的计划ID", Err(new ScheduleWeeklyVerifier(), new ScheduleWeekly()));
            Assert.Equal("参数错误: 上传的排班计划中有无效的计划ID", Err(new ScheduleMonthlyVerifier(), new ScheduleMonthly()));
            // A monthly schedule needs a plan id and a valid date.
            Assert.Equal("参数错误: 上传的排班计划中有错误的日期", Err(new ScheduleMonthlyVerifier(), new ScheduleMonthly { PlanId = 1 }));
        }

        [Fact]
        public void Verifier_Bulletin()
        {
            // The factory itself throws when the publisher is null.
            Assert.Equal("发布者不能为空", Assert.Throws<Exception>(() => BulletinFactory.CreateBulletin(null, null, null, null)).Message);
            var v = new BulletinVerifier();
            var b = BulletinFactory.CreateBulletin(1, "通知", "管理员", null);
            Assert.Equal("请至少输入一项内容", Err(v, b));
            b.FormInfos.Add(new FormInfo { Header = "A", Required = true, Content = " " });
            b.FormInfos.Add(new FormInfo { Header = "B", Content = new string('x', 3000) });
            // Each failing item adds its own message, joined by newlines in item order: a required
            // item with blank content, and a 3000-character item that is too long.
            Assert.Equal("A不能为空\nB字数超长", Err(v, b));
            b.Time = new DateTime(2017, 1, 1);
            // Once the time is invalid, only the time message is reported instead of the item
            // messages; a null publisher then takes over in the same way.
            Assert.Equal("请输入正确的发布时间", Err(v, b));
            b.Publisher = null;
            Assert.Equal("发布者不能为空", Err(v, b));
        }

        [Fact]
        public void RelatedStations_UpAndDownTheTree()
        {
            var top = new Station { StationId = 1, Level = 1, MaxLevel = 3 };
            var mid = new Station { StationId = 2, Level = 2, MaxLevel = 3, ParentStation = top };
            var mid2 = new Station { StationId = 4, Level = 2, MaxLevel = 3, ParentStation = top, ChildStations = new List<Station>() };
            var leaf = new Station { StationId = 3, Level = 3, MaxLevel = 3, ParentStation = mid };
            // The tree is 1 with children 2 and 4, and 2 with child 3.
            top.ChildStations = new List<Station> { mid, mid2 };
            mid.ChildStations = new List<Station> { leaf };
            long[] Ids(List<Station> l) => l.Select(s => s.StationId).ToArray();
            // The first flag adds ancestors and the second adds descendants; the station itself
            // comes first, then ancestors nearest first, then descendants level by level, as in 1,
            // 2, 4, 3. A false third argument leaves the station itself out.
            Assert.Equal(new long[] { 1, 2, 4, 3 }, Ids(top.GetRelatedStations(false, true)));
            Assert.Equal(new long[] { 3, 2, 1 }, Ids(leaf.GetRelatedStations(true, false)));
            Assert.Equal(new long[] { 2, 1, 3 }, Ids(mid.GetRelatedStations(true, true)));
            Assert.Equal(new long[] { 2, 1 }, Ids(leaf.GetRelatedStations(true, true, false)));
            Assert.Equal(new long[] { 2, 4, 3 }, Ids(top.GetRelatedStations(false, true, false)));
            Assert.Equal(new long[] { 1, 3 }, Ids(mid.GetRelatedStations(true, true, false)));
            // A null station throws an Exception instead of returning an empty list.
            Assert.Throws<Exception>(() => ((Station)null).GetRelatedStations(true, true));
        }

        [Theory]
        [InlineData(StationInfoExtension.Text_RFID, PlaceType.RFID, false)]
        [InlineData(StationInfoExtension.Text_BLE, PlaceType.BLE, false)]
        [InlineData(StationInfoExtension.Text_NFC, PlaceType.NFC, false)]
        [InlineData(StationInfoExtension.Text_Barcode, PlaceType.GPS_BarCode, false)]
        [InlineData(StationInfoExtension.Text_GPS, PlaceType.GPS, true)]
        public void StationInfo_ClientTypes(string text, PlaceType placeType, bool gpsBased)
        {
            // With these four flags set, each row's text is read back unchanged, maps to its place
            // type, and only the GPS text counts as GPS based.
            var info = new StationInfo { RFID = true, BLE = true, NFC = true, BarCode = true };
            info.SetClientType(text);
            Assert.Equal(text, info.GetClientTypeText());
            Assert.Equal(placeType, info.GetClientPlaceType());
            Assert.Equal(gpsBased, info.IsBaseonGPS());
        }

        [Fact]
        public void StationInfo_UnknownClientType_Throws()
        {
            // An unknown text throws, and a new StationInfo with no client type set cannot produce
            // a text.
            Assert.Throws<Exception>(() => new StationInfo().SetClientType("未知"));
            Assert.Throws<Exception>(() => new StationInfo().GetClientTypeText());
        }
    }
}
