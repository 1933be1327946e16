/*
 * Integration tests that drive the client invoker classes over HTTP against an in-process
 * PatrolServer.Server, which is started from a data file in a folder of its own for each test. The
 * ServerTestBase constructor picks a free loopback port, starts the server, points the static
 * ApiConstant.SERVER_ADDRESS at it and logs in as admin. The resulting ticket goes into the static
 * ApiConstant.AuthorizationTicket, which the invokers send with their requests. A test changes
 * identity by calling LogIn again, which replaces that shared ticket. Dispose stops the server and
 * removes the folder, so no state carries from one test to the next.
 */
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Extention;
using PatrolModel.Notificaton;
using PatrolModel.Records;
using PatrolModel.Setting;
using PatrolWebApi;
using PatrolWebApi.Invokers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace PatrolTests
{
    /// <summary>ApiConstant is static: every test that talks to the server stand-in runs in this collection, one at a time.</summary>
    [CollectionDefinition("PatrolServer", DisableParallelization = true)]
    public class PatrolServerCollection { }

    /// <summary>Each test starts the server stand-in on a free loopback port with a fresh copy of the seed data and logs in as the system manager.</summary>
    [Collection("PatrolServer")]
    public abstract class ServerTestBase : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder; the
        /// server's data file and its downloadable "files" folder, which some tests read, live
        /// under it.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "patrol-server-" + Guid.NewGuid().ToString("N"));
        protected readonly PatrolServer.Server Server = new PatrolServer.Server();
        protected readonly User Admin;
        /// <summary>
        /// Fixed day that the record tests query; DayEnd and the hour offsets used in assertions
        /// are all derived from it.
        /// </summary>
        protected static readonly DateTime Day = new DateTime(2024, 5, 6);

        protected ServerTestBase()
        {
            Directory.CreateDirectory(Dir);
            // Binding to port 0 makes the OS choose an unused port; the listener is stopped
            // straight after reading it so the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server.Start(port, Path.Combine(Dir, "data.json"));
            // Set only after Start, so every invoker call in this test reaches this test's server
            // and not one from an earlier test.
            ApiConstant.SERVER_ADDRESS = $"http://127.0.0.1:{port}/";
            // Content is null if the login fails, and then Admin is null; tests that read Admin.Id
            // or Admin.Name would fail there.
            Admin = LogIn("admin", "123456").Content;
        }

        /// <summary>
        /// Clears the ticket before the request so the login is not sent with the previous user's
        /// ticket. It then stores the new ticket, or null on failure because of the ?. operator, so
        /// after a failed login later calls go out unauthenticated.
        /// </summary>
        protected static ApiResponse<User> LogIn(string account, string password)
        {
            ApiConstant.AuthorizationTicket = null;
            var response = new UserInvoker().Login("10001", account, password, "2.3.0");
            ApiConstant.AuthorizationTicket = response.Content?.AuthorizeTicket;
            return response;
        }

        /// <summary>
        /// Stops the server before deleting the folder that holds its data file; the static ticket
        /// is cleared so it does not outlive this test's server.
        /// </summary>
        public virtual void Dispose()
        {
            Server.Stop();
            ApiConstant.AuthorizationTicket = null;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>Issue 3: the existing invokers against the stand-in.</summary>
    public class ServerApiTests : ServerTestBase
    {
        /// <summary>
        /// The second LogIn call fails and leaves the ticket null, which is why the route query at
        /// the end returns FAILED. The direct Login call with an empty first argument is not routed
        /// through LogIn, so it does not touch the ticket.
        /// </summary>
        [Fact]
        public void LogIn_GivesTicketAndStationTree_BadPasswordRefused()
        {
            Assert.True(Admin.AuthorizeTicket.Length > 0);
            Assert.Equal("东区一队", Admin.Station.ChildStations.Single(s => s.Name == "东区").ChildStations.Single().Name);
            var bad = LogIn("admin", "654321");
            Assert.False(bad.IsSuccessful);
            Assert.Equal("站点编号、账号或密码错误", bad.Message);
            Assert.Null(bad.Content);
            Assert.Equal("站点编号、账号或密码错误", new UserInvoker().Login("", "admin", "123456", "2.3.0").Message);
            // no ticket, no data
            Assert.Equal(ApiResponseStatus.FAILED, new RouteInvoker().Query(1).Status);
        }

        /// <summary>
        /// With flags (true, false), QueryRelatedStations on station 4 returns that station and
        /// then its ancestors up to the root. With (false, true) on station 2 it returns the
        /// station and then its descendants.
        /// </summary>
        [Fact]
        public void Stations_TreeAndRelated()
        {
            var tree = new StationInvoker().QueryDatasByStationId(2).Content.Single();
            Assert.Equal(new[] { "东区一队" }, tree.ChildStations.Select(s => s.Name));
            Assert.Equal(new[] { "东区一队", "东区", "总部" }, new StationInvoker().QueryRelatedStations(4, true, false).Content.Select(s => s.Name));
            Assert.Equal(new[] { "东区", "东区一队" }, new StationInvoker().QueryRelatedStations(2, false, true).Content.Select(s => s.Name));
        }

        /// <summary>
        /// With includeChildStations false, only the three users of station 4 are returned.
        /// QueryDatasByStationId(1) lists all seven users in seed order, with each user's Station
        /// filled in. A station with no matching users gives NONE_DATA rather than a successful
        /// empty list.
        /// </summary>
        [Fact]
        public void Users_ByStationAndRole()
        {
            var invoker = new UserInvoker();
            Assert.Equal(new[] { "张三", "李四", "王五" }, invoker.Query(4, false, false, true, includeChildStations: false).Content.Select(u => u.Name));
            var all = invoker.QueryDatasByStationId(1).Content;
            Assert.Equal(new[] { "系统管理员", "东区管理员", "西区管理员", "一队管理员", "张三", "李四", "王五" }, all.Select(u => u.Name));
            Assert.Equal(3, all.Single(u => u.Name == "王五").Station.Level);
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.Query(3, false, false, true).Status);
        }

        /// <summary>
        /// The password rules are checked in order: wrong current password, then a new password
        /// that is too short (three characters fails, six passes). After the change the old
        /// password no longer logs in. The last LogIn leaves admin signed in with the new
        /// password's ticket.
        /// </summary>
        [Fact]
        public void ChangePassword_ChecksCurrentAndLength()
        {
            var invoker = new UserInvoker();
            Assert.False(invoker.ChangePassword(Admin.Id, "wrong1", "abcdef", out var error));
            Assert.Equal("当前密码错误", error);
            Assert.False(invoker.ChangePassword(Admin.Id, "123456", "abc", out error));
            Assert.True(invoker.ChangePassword(Admin.Id, "123456", "abcdef", out error));
            Assert.False(LogIn("admin", "123456").IsSuccessful);
            Assert.True(LogIn("admin", "abcdef").IsSuccessful);
        }

        [Fact]
        public void User_CreateUpdateDelete()
        {
            var invoker = new UserInvoker();
            var user = new User { StationId = 2, RoleType = Role.Patroller, Account = "zhaoliu", Password = "123456", Name = "赵六", UserInfo = new UserInfo { Card = "AA00000009" } };
            // This card is invalid while StationId is still 2, a station that has a child. Getting
            // the card error here shows the card format is checked before the station-level rule,
            // whose message only appears once the card is valid.
            user.UserInfo.Card = "XYZ";
            Assert.Equal("卡号必须为10位16进制字符", invoker.PostData(user).Message);
            user.UserInfo.Card = "AA00000009";
            Assert.Equal("巡检员只能属于末级站点", invoker.PostData(user).Message);
            // Station 4 has no children in the seed tree, so a patroller may belong to it.
            user.StationId = 4;
            var created = invoker.PostData(user).Content;
            created.Name = "赵老六";
            Assert.Equal("赵老六", invoker.PutData(created).Content.Name);
            Assert.Contains(invoker.QueryPatrollers(4).Content, u => u.Name == "赵老六" && u.UserInfo.Card == "AA00000009");
            // Reusing the seeded admin account on an otherwise valid user is refused. Deleting the
            // admin user is refused with a permission message even when the caller is admin.
            user.Account = "admin";
            Assert.Equal("账号已存在", invoker.PostData(user).Message);
            Assert.True(invoker.DeleteData(created.KeyName, created.KeyValue).IsSuccessful);
            Assert.DoesNotContain(invoker.QueryPatrollers(4).Content, u => u.Id == created.Id);
            Assert.Equal("没有删除该用户的权限", invoker.DeleteData("Id", Admin.Id).Message);
        }

        [Fact]
        public void Routes_PlacesInOrder_BatchWithDuplicate_ResetOrder()
        {
            var invoker = new RouteInvoker();
            var route = invoker.QueryDatasByStationId(1).Content.Single(r => r.Id == 51);
            Assert.Equal(new[] { "大门", "仓库", "机房" }, route.Places.Select(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2 }, route.Places.Select(p => p.Index));

            // The second place reuses a card already in the seed. The whole batch fails, Message
            // holds a JSON list of BatchPostResponse naming only that card, and the route still
            // has three places, so the valid first place was not stored either.
            var batch = invoker.PostRoutePlaces(51, new List<Place>
            {
                new Place(PlaceType.RFID) { Name = "水泵房", Card = "00000000A1", StationId = 4 },
                new Place(PlaceType.RFID) { Name = "新大门", Card = "0000000001", StationId = 4 },
            });
            Assert.False(batch.IsSuccessful);
            var errors = JsonConvert.DeserializeObject<List<BatchPostResponse>>(batch.Message);
            Assert.Equal("0000000001", errors.Single().Card);
            Assert.Equal(3, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Count);
            // The first place's card, sent alone after the failed batch, is accepted and appended
            // after the three seeded places.
            Assert.True(invoker.PostRoutePlaces(51, new List<Place> { new Place(PlaceType.RFID) { Name = "水泵房", Card = "00000000a1", StationId = 4 } }).IsSuccessful);

            // Reversing [gate, store, machine room, new place] and posting it through
            // ResetRoutePlacesOrder makes the list order the route order. places[0] is then the
            // newly added place, and deleting it brings the count back to three.
            var places = invoker.Query(1).Content.Single(r => r.Id == 51).Places.Reverse().ToList();
            Assert.True(invoker.ResetRoutePlacesOrder(51, places).IsSuccessful);
            Assert.Equal(new[] { "水泵房", "机房", "仓库", "大门" }, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Select(p => p.Name));
            Assert.True(invoker.DeleteRoutePlace(51, places[0].Id).IsSuccessful);
            Assert.Equal(3, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Count);
        }

        [Fact]
        public void Places_BatchWithRouteId_JoinTheRoute()
        {
            var invoker = new PlaceInvoker();
            // With a route id the new place is appended to that route, so Query(51) lists it last.
            // With null it belongs only to station 4 and shows up in QueryByStationId.
            Assert.True(invoker.BatchPost(new List<Place> { new Place(PlaceType.RFID) { Name = "配电房", Card = "00000000B1", StationId = 4 } }, 51).IsSuccessful);
            Assert.True(invoker.BatchPost(new List<Place> { new Place(PlaceType.RFID) { Name = "车库", Card = "00000000B2", StationId = 4 } }, null).IsSuccessful);
            Assert.Equal(new[] { "大门", "仓库", "机房", "配电房" }, invoker.Query(51).Content.Select(p => p.Name));
            Assert.Contains(invoker.QueryByStationId(4).Content, p => p.Name == "车库");
        }

        [Fact]
        public void Plan_WithSchedules_SavedAndReadBack()
        {
            var invoker = new PlanInvoker();
            // The saved plan comes back with the server-assigned Id copied into
            // ScheduleWeekly.PlanId. Weekly is the schedule used when ScheduleType is not set, as
            // the monthly plan has to set TYPE_MONTHLY explicitly.
            var weekly = new Plan { StationId = 1, Name = "夜间巡检", RouteId = 51, EmployeeId = 14, BeginDate = new DateTime(2024, 6, 1), ScheduleWeekly = new ScheduleWeekly { Monday = true, Friday = true } };
            var saved = invoker.PostData(weekly).Content;
            Assert.Equal(saved.Id, saved.ScheduleWeekly.PlanId);
            var monthly = new Plan { StationId = 1, Name = "月度巡检", RouteId = 51, BeginDate = new DateTime(2024, 6, 1), ScheduleType = Plan.TYPE_MONTHLY, ScheduleMonthlys = new List<ScheduleMonthly> { new ScheduleMonthly { YearMonth = new DateTime(2024, 6, 1), Day3 = true } } };
            Assert.True(invoker.PostData(monthly).IsSuccessful);

            // Query with the second argument true returns the plan with Employee and Route,
            // including its places, filled in. Monday and Friday are set, so HasDuty holds on that
            // Friday and not on the Saturday after it.
            var read = invoker.Query(1, true).Content.Single(p => p.Name == "夜间巡检");
            Assert.Equal(saved.ScheduleWeekly, read.ScheduleWeekly);
            Assert.Equal("李四", read.Employee.Name);
            Assert.Equal(3, read.Route.Places.Count);
            Assert.True(read.HasDuty(new DateTime(2024, 6, 7)) && !read.HasDuty(new DateTime(2024, 6, 8)));
            Assert.True(new ScheduleMonthlyInvoker().Query(1).Content.Single().Day3);
            // The same plan with RouteId 0 is rejected, so a route is required.
            weekly.RouteId = 0;
            Assert.Equal("请选择巡检线路", invoker.PostData(weekly).Message);
        }

        [Fact]
        public void Bulletin_PublishFromTemplate_ListAndDelete()
        {
            var invoker = new BulletinInvoker();
            // Passing true returns the single template; its FormInfos are filled in and reused as
            // the published bulletin's form. Passing false lists published bulletins, with Station
            // resolved from StationId 2.
            var template = invoker.GetBulletin(Admin.Id, true).Content.Single();
            foreach (var f in template.FormInfos)
                f.Content = "今晚加强巡逻";
            var bulletin = new Bulletin { Name = "通知", Publisher = Admin.Name, Time = DateTime.Now, StationId = 2, FormInfos = template.FormInfos };
            Assert.True(invoker.PostData(bulletin).IsSuccessful);
            var listed = invoker.GetBulletin(Admin.Id, false).Content.Single(b => b.Name == "通知");
            Assert.Equal("东区", listed.Station.Name);
            Assert.Equal("今晚加强巡逻", listed.FormInfos.First().Content);
            Assert.True(invoker.DeleteData("ID", listed.Id).IsSuccessful);
            Assert.DoesNotContain(invoker.GetBulletin(Admin.Id, false).Content, b => b.Name == "通知");
        }

        [Fact]
        public async Task Version_LatestAndDownload()
        {
            // No ticket is set here, and the version endpoints still answer.
            ApiConstant.AuthorizationTicket = null;
            var invoker = new VersionInvoker();
            var version = invoker.QueryLatestVersion().Content;
            Assert.Equal("2.3.0.0", version.LatestVersion);
            Assert.Equal("新增巡检统计图表/n修复已知问题", version.Description);
            // DownloadLatestVersion returns the downloaded file's name. The file lies in the given
            // folder, has the same length as the server's copy under Dir/files, and begins with
            // the ZIP signature "PK".
            var name = await invoker.DownloadLatestVersion(Path.Combine(Dir, "dl"));
            Assert.Equal("PatrolClient_2.3.0.zip", name);
            var bytes = File.ReadAllBytes(Path.Combine(Dir, "dl") + "\\" + name);
            Assert.Equal(new FileInfo(Path.Combine(Dir, "files", name)).Length, bytes.Length);
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
            // a download that fails on the way (here: the folder cannot be made, a file has its name) gives no file name
            Assert.Null(await invoker.DownloadLatestVersion(Path.Combine(Dir, "data.json", "dl")));
        }
    }

    /// <summary>Issue 4: devices, events, records, results and statistics. The seed holds records of 2024-05-06 for the plan "日常巡检".</summary>
    public class ServerRecordTests : ServerTestBase
    {
        /// <summary>
        /// End of Day via the SetEndOfDay extension, used as the upper bound of single-day queries.
        /// </summary>
        static readonly DateTime DayEnd = Day.SetEndOfDay();

        /// <summary>
        /// Builds a USB RFID read. The default device is one the seed registers at station 4, so
        /// reads without a device argument are accepted for that station's users.
        /// </summary>
        static CardRecord Read(DateTime time, string card, string device = "0000ABCD01") => CardRecordExtension.CreateUsbRfidRecord(time, card, device);

        [Fact]
        public void Device_RegisterAndReadBack()
        {
            var invoker = new DeviceInvoker();
            // The device id is sent in lowercase and listed in uppercase, so ids are normalised.
            // Querying station 2 also returns the devices of its child station 4.
            Assert.True(invoker.PostData(new Device { StationId = 4, DeviceId = "0000abcd02", Desc = "三号巡检机" }).IsSuccessful);
            var listed = invoker.QueryDatasByStationId(2).Content;
            Assert.Equal(new[] { "0000ABCD01", "0102030405", "0000ABCD02" }, listed.Select(d => d.DeviceId));
            Assert.All(listed, d => Assert.Equal("东区一队", d.Station.Name));
            // A device id that is already registered is refused even for a different station.
            Assert.Equal("该巡检机已被注册", invoker.PostData(new Device { StationId = 3, DeviceId = "0000ABCD01" }).Message);
        }

        [Fact]
        public void Events_OneByOneAndBatchWithBadCard()
        {
            var invoker = new EventInvoker();
            var fire = invoker.PostData(new Event { StationId = 1, Name = "消防通道堵塞", Card = "EE00000002" }).Content;
            fire.Name = "消防通道";
            Assert.True(invoker.PutData(fire).IsSuccessful);
            // The second card is too short. The batch fails with only that card in the JSON
            // message, and the list that follows shows the valid first event was not stored; sent
            // alone it is accepted.
            var batch = invoker.BatchPost(new List<Event> { new Event { StationId = 1, Name = "漏水", Card = "EE00000003" }, new Event { StationId = 1, Name = "停电", Card = "EE0003" } });
            Assert.False(batch.IsSuccessful);
            Assert.Equal("EE0003", JsonConvert.DeserializeObject<List<BatchPostResponse>>(batch.Message).Single().Card);
            Assert.Equal(new[] { "门窗未关", "消防通道" }, invoker.QueryDatasByStationId(1).Content.Select(e => e.Name));
            Assert.True(invoker.BatchPost(new List<Event> { new Event { StationId = 1, Name = "漏水", Card = "EE00000003" } }).IsSuccessful);
            Assert.True(invoker.DeleteData("Id", fire.Id).IsSuccessful);
            Assert.Equal(new[] { "门窗未关", "漏水" }, invoker.QueryDatasByStationId(1).Content.Select(e => e.Name));
        }

        [Fact]
        public void CardRecords_OnlyFromRegisteredDevice_BecomePatrolRecords()
        {
            // Uploads are checked against the caller's station, so this logs in as a user of
            // station 4, where the default device is registered.
            LogIn("yidui", "123456");
            var invoker = new CardRecordInvoker();
            Assert.Equal("巡检机FFFFFFFFFF未在本站点注册", invoker.CanPostDeviceRecord("FFFFFFFFFF").Message);
            Assert.True(invoker.CanPostDeviceRecord("0000abcd01").IsSuccessful);
            var t = new DateTime(2024, 6, 1, 9, 0, 0);
            Assert.False(invoker.PostUsbRecords(new List<CardRecord> { Read(t, "0000000003", "FFFFFFFFFF") }).IsSuccessful);
            // Of the five reads only two become patrol records, one per distinct place card. The
            // repeat three minutes after the first read of the same card is dropped. The event
            // card read shows up as the first record's event text.
            var records = invoker.PostUsbRecords(new List<CardRecord>
            {
                Read(t, "AA00000002"), Read(t.AddMinutes(1), "0000000003"), Read(t.AddMinutes(2), "EE00000001"), Read(t.AddMinutes(3), "0000000003"), Read(t.AddMinutes(9), "0000000002")
            }).Content;
            Assert.Equal(new[] { "机房", "仓库" }, records.Select(r => r.PlaceName));
            Assert.All(records, r => Assert.Equal(("李四", "一号线路"), (r.EmployeeName, r.RouteName)));
            Assert.Equal("门窗未关", records[0].GetTextEvents());
            // repeats within the station's interval (5 minutes) are dropped; the settings screen changes the interval
            Assert.Empty(invoker.PostUsbRecords(new List<CardRecord> { Read(t.AddMinutes(12), "0000000002") }).Content);
            // Changing station settings needs admin; the station user logs back in afterwards to
            // upload. With the interval at 0 the same read is kept.
            LogIn("admin", "123456");
            var info = new StationInvoker().QueryDatasByStationId(4).Content.Single().StationInfo;
            info.PatrolRecordSaveIntervals = 0;
            Assert.Equal(0, new StationInfoInvoker().PutData(info).Content.PatrolRecordSaveIntervals);
            LogIn("yidui", "123456");
            Assert.Single(invoker.PostUsbRecords(new List<CardRecord> { Read(t.AddMinutes(12), "0000000002") }).Content);
        }

        [Fact]
        public void HitRecords_UploadAndList()
        {
            var invoker = new HitRecordInvoker();
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.QueryDatasByStationId(1).Status);
            // The list comes back newest first, the reverse of the upload order.
            Assert.True(invoker.PostData(new[] { new HitRecord { StationId = 1, Device = "0000ABCD01", Time = Day.AddHours(9) }, new HitRecord { StationId = 1, Device = "0000ABCD01", Time = Day.AddHours(10) } }).IsSuccessful);
            Assert.Equal(new[] { Day.AddHours(10), Day.AddHours(9) }, invoker.QueryDatasByStationId(1).Content.Select(h => h.Time));
        }

        [Fact]
        public void PatrolRecords_InDateRange_AndWithAttachments()
        {
            var invoker = new PatrolRecordInvoker();
            // The 8 to 9 hour window returns two records; the whole day returns records 81 and 83
            // with attachments and their Station filled in. Station 3 has none, giving NONE_DATA.
            Assert.Equal(new[] { "大门", "仓库" }, invoker.QueryDatasByStationId(1, Day.AddHours(8), Day.AddHours(9)).Content.Select(r => r.PlaceName));
            var withAttachments = invoker.QueryDatasWithAttachmentsByStationId(1, Day, DayEnd).Content;
            Assert.Equal(new long[] { 81, 83 }, withAttachments.Select(r => r.Id));
            Assert.Equal("东区一队", withAttachments[0].Station.Name);
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.QueryDatasByStationId(3, Day, DayEnd).Status);
        }

        [Fact]
        public void Duties_OfADay_PatrolledAndMissed()
        {
            // Two duties start at 8 and 10 hours, each with three place results. The first has two
            // places patrolled and the second one, and each result links to the patrol record that
            // satisfied it.
            var duties = new DutyInvoker().QueryDatasByStationId(1, Day, DayEnd).Content;
            Assert.Equal(new[] { Day.AddHours(8), Day.AddHours(10) }, duties.Select(d => d.DutyBegin));
            Assert.Equal(new[] { true, true, false }, duties[0].PatrolResults.Select(r => r.IsPatroled));
            Assert.Equal(new[] { true, false, false }, duties[1].PatrolResults.Select(r => r.IsPatroled));
            Assert.Equal(("张三", 81L), (duties[0].EmployeeName, duties[0].PatrolResults[0].PatrolRecord.Id));
        }

        [Fact]
        public void Reanalysis_AfterLateUpload()
        {
            var duties = new DutyInvoker();
            LogIn("yidui", "123456");
            // The second duty's third place is missed. Uploading a matching read at 11 hours does
            // not update existing duty results on its own. Only after Reanalysis over the day does
            // that result show as patrolled.
            Assert.False(duties.QueryDatasByStationId(4, Day, DayEnd).Content[1].PatrolResults[2].IsPatroled);
            Assert.Single(new CardRecordInvoker().PostUsbRecords(new List<CardRecord> { Read(Day.AddHours(11), "0000000003") }).Content);
            Assert.False(duties.QueryDatasByStationId(4, Day, DayEnd).Content[1].PatrolResults[2].IsPatroled);
            Assert.True(new AdminInvoker().Reanalysis(4, Day, DayEnd).IsSuccessful);
            Assert.True(duties.QueryDatasByStationId(4, Day, DayEnd).Content[1].PatrolResults[2].IsPatroled);
        }

        [Fact]
        public void Statistics_PerEmployeeAndPerRoute()
        {
            var invoker = new CountInfoInvoker();
            var employees = invoker.QueryEmployeeCountInfos(1, Day, DayEnd).Content;
            Assert.Equal(new[] { "张三" }, employees.Names);
            // Two duties of three places give 6; 2 + 1 patrolled gives 3, so 3 are missed.
            Assert.Equal((6, 3, 3), (employees.DutyCounts[0], employees.PatrolledCounts[0], employees.MissedCounts[0]));
            // Over two days the route has 12 duty places. The first day gives 6 with 3 missed, so
            // all 6 of the second day count as missed, giving 9.
            var routes = invoker.QueryRouteCountInfos(1, Day, Day.AddDays(1).SetEndOfDay()).Content;
            Assert.Equal(new[] { "一号线路" }, routes.Names);
            Assert.Equal((12, 9), (routes.DutyCounts[0], routes.MissedCounts[0]));
        }

        [Fact]
        public void Locations_CountAndTrack()
        {
            var invoker = new LocationRecordInvoker();
            // Counts are per user: user 13 has four points and user 15 one. The track for user 13
            // carries user, route and plan names on each point, and a day with no points gives
            // NONE_DATA.
            Assert.Equal(new[] { (13L, 4L), (15L, 1L) }, invoker.GetCount(Day, DayEnd, 1).Content.Select(c => (c.UserId, c.RecordCount)));
            var track = invoker.Query(Day, DayEnd, 13).Content;
            Assert.Equal(4, track.Count);
            Assert.All(track, p => Assert.Equal(("张三", "一号线路", "日常巡检"), (p.UserName, p.RouteName, p.PlanName)));
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.GetCount(Day.AddDays(1), Day.AddDays(2), 1).Status);
        }

        [Fact]
        public async Task Attachment_Download()
        {
            var records = new PatrolRecordInvoker().QueryDatasWithAttachmentsByStationId(1, Day, DayEnd).Content;
            // The photo of record 81 is saved to a folder that does not exist yet and matches the
            // server's file byte for byte. A missing server file returns false.
            var photo = records[0].Attachments.Single(a => a.Type == Attachment.AttachmentType_Photo);
            var local = Path.Combine(Dir, "local", "photo.png");
            Assert.True(await new AttachmentInvoker().DownloadAttachment(photo.Content, local));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Dir, "files", "81_1.png")), File.ReadAllBytes(local));
            Assert.False(await new AttachmentInvoker().DownloadAttachment("files/none.png", Path.Combine(Dir, "none.png")));
        }

        [Fact]
        public void OperateLog_ShowsEarlierCalls()
        {
            // Logs are listed newest first: the device query, then two user entries. The password
            // change is logged with its current password masked, and the old password's value does
            // not appear anywhere in the logged parameters.
            Assert.True(new UserInvoker().ChangePassword(Admin.Id, "123456", "abcdef", out _));
            new DeviceInvoker().QueryDatasByStationId(1);
            var logs = new OperateLogInvoker().QueryDatasByStationId(1, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1)).Content;
            Assert.Equal(new[] { "/api/v1/Devices", "/api/v1/Users", "/api/v1/Users" }, logs.Select(l => l.Url));
            Assert.Equal(("系统管理员", "查询", "stationId=1"), (logs[0].OperatorName, logs[0].Operate, logs[0].Param));
            Assert.Contains("currentPassword=***", logs[1].Param);
            Assert.DoesNotContain("123456", logs[1].Param);
        }

        [Fact]
        public void SystemInit_WipesOneResourceOfTheStation()
        {
            // After EventInvoker.Init(4), station 1 has no events left. After UserInvoker.Init(4),
            // only the four manager accounts remain, and the plan's Employee comes back null.
            Assert.True(new EventInvoker().Init(4, out var error));
            Assert.Equal(ApiResponseStatus.NONE_DATA, new EventInvoker().QueryDatasByStationId(1).Status);
            Assert.True(new UserInvoker().Init(4, out error));
            Assert.Equal(new[] { "系统管理员", "东区管理员", "西区管理员", "一队管理员" }, new UserInvoker().QueryDatasByStationId(1).Content.Select(u => u.Name));
            Assert.Null(new PlanInvoker().Query(1).Content.Single().Employee);
            // Logged in as the "manager" account, DeviceInvoker.Init(1) is refused, and the out
            // error carries the access message.
            LogIn("manager", "123456");
            Assert.False(new DeviceInvoker().Init(1, out error));
            Assert.Equal("没有访问该站点的权限", error);
        }
    }
}
