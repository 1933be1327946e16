using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.Extension;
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
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "patrol-server-" + Guid.NewGuid().ToString("N"));
        protected readonly PatrolServer.Server Server = new PatrolServer.Server();
        protected readonly User Admin;
        protected static readonly DateTime Day = new DateTime(2024, 5, 6);

        protected ServerTestBase()
        {
            Directory.CreateDirectory(Dir);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server.Start(port, Path.Combine(Dir, "data.json"));
            ApiConstant.SERVER_ADDRESS = $"http://127.0.0.1:{port}/";
            Admin = LogIn("admin", "123456").Content;
        }

        protected static ApiResponse<User> LogIn(string account, string password)
        {
            ApiConstant.AuthorizationTicket = null;
            var response = new UserInvoker().Login("10001", account, password, "2.3.0");
            ApiConstant.AuthorizationTicket = response.Content?.AuthorizeTicket;
            return response;
        }

        public void Dispose()
        {
            Server.Stop();
            ApiConstant.AuthorizationTicket = null;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>Issue 3: the existing invokers against the stand-in.</summary>
    public class ServerApiTests : ServerTestBase
    {
        [Fact]
        public void LogIn_GivesTicketAndStationTree_BadPasswordRefused()
        {
            Assert.True(Admin.AuthorizeTicket.Length > 0);
            Assert.Equal("东区一队", Admin.Station.ChildStations.Single(s => s.Name == "东区").ChildStations.Single().Name);
            var bad = LogIn("admin", "654321");
            Assert.False(bad.IsSuccessful);
            Assert.Equal("站点编号、账号或密码错误", bad.Message);
            Assert.Null(bad.Content);
            // no ticket, no data
            Assert.Equal(ApiResponseStatus.FAILED, new RouteInvoker().Query(1).Status);
        }

        [Fact]
        public void Stations_TreeAndRelated()
        {
            var tree = new StationInvoker().QueryDatasByStationId(2).Content.Single();
            Assert.Equal(new[] { "东区一队" }, tree.ChildStations.Select(s => s.Name));
            Assert.Equal(new[] { "东区一队", "东区", "总部" }, new StationInvoker().QueryRelatedStations(4, true, false).Content.Select(s => s.Name));
            Assert.Equal(new[] { "东区", "东区一队" }, new StationInvoker().QueryRelatedStations(2, false, true).Content.Select(s => s.Name));
        }

        [Fact]
        public void Users_ByStationAndRole()
        {
            var invoker = new UserInvoker();
            Assert.Equal(new[] { "张三", "李四" }, invoker.Query(1, false, false, true, includeChildStations: false).Content.Select(u => u.Name));
            var all = invoker.QueryDatasByStationId(1).Content;
            Assert.Equal(new[] { "系统管理员", "东区管理员", "张三", "李四", "王五" }, all.Select(u => u.Name));
            Assert.Equal(2, all.Single(u => u.Name == "王五").Station.Level);
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.Query(3).Status);
        }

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
            user.UserInfo.Card = "XYZ";
            Assert.Equal("卡号必须为10位16进制字符", invoker.PostData(user).Message);
            user.UserInfo.Card = "AA00000009";
            var created = invoker.PostData(user).Content;
            created.Name = "赵老六";
            Assert.Equal("赵老六", invoker.PutData(created).Content.Name);
            Assert.Contains(invoker.QueryPatrollers(2).Content, u => u.Name == "赵老六" && u.UserInfo.Card == "AA00000009");
            user.Account = "admin";
            Assert.Equal("账号已存在", invoker.PostData(user).Message);
            Assert.True(invoker.DeleteData(created.KeyName, created.KeyValue).IsSuccessful);
            Assert.DoesNotContain(invoker.QueryPatrollers(2).Content, u => u.Id == created.Id);
            Assert.Equal("没有删除该用户的权限", invoker.DeleteData("Id", Admin.Id).Message);
        }

        [Fact]
        public void Routes_PlacesInOrder_BatchWithDuplicate_ResetOrder()
        {
            var invoker = new RouteInvoker();
            var route = invoker.QueryDatasByStationId(1).Content.Single(r => r.Id == 51);
            Assert.Equal(new[] { "大门", "仓库", "机房" }, route.Places.Select(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2 }, route.Places.Select(p => p.Index));

            var batch = invoker.PostRoutePlaces(51, new List<Place>
            {
                new Place(PlaceType.RFID) { Name = "水泵房", Card = "00000000A1", StationId = 1 },
                new Place(PlaceType.RFID) { Name = "新大门", Card = "0000000001", StationId = 1 },
            });
            Assert.False(batch.IsSuccessful);
            var errors = JsonConvert.DeserializeObject<List<BatchPostResponse>>(batch.Message);
            Assert.Equal("0000000001", errors.Single().Card);
            Assert.Equal(3, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Count);
            Assert.True(invoker.PostRoutePlaces(51, new List<Place> { new Place(PlaceType.RFID) { Name = "水泵房", Card = "00000000a1", StationId = 1 } }).IsSuccessful);

            var places = invoker.Query(1).Content.Single(r => r.Id == 51).Places.Reverse().ToList();
            Assert.True(invoker.ResetRoutePlacesOrder(51, places).IsSuccessful);
            Assert.Equal(new[] { "水泵房", "机房", "仓库", "大门" }, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Select(p => p.Name));
            Assert.True(invoker.DeleteRoutePlace(51, places[0].Id).IsSuccessful);
            Assert.Equal(3, invoker.Query(1).Content.Single(r => r.Id == 51).Places.Count);
        }

        [Fact]
        public void Plan_WithSchedules_SavedAndReadBack()
        {
            var invoker = new PlanInvoker();
            var weekly = new Plan { StationId = 1, Name = "夜间巡检", RouteId = 51, EmployeeId = 14, BeginDate = new DateTime(2024, 6, 1), ScheduleWeekly = new ScheduleWeekly { Monday = true, Friday = true } };
            var saved = invoker.PostData(weekly).Content;
            Assert.Equal(saved.Id, saved.ScheduleWeekly.PlanId);
            var monthly = new Plan { StationId = 1, Name = "月度巡检", RouteId = 51, BeginDate = new DateTime(2024, 6, 1), ScheduleType = Plan.TYPE_MONTHLY, ScheduleMonthlys = new List<ScheduleMonthly> { new ScheduleMonthly { YearMonth = new DateTime(2024, 6, 1), Day3 = true } } };
            Assert.True(invoker.PostData(monthly).IsSuccessful);

            var read = invoker.Query(1, true).Content.Single(p => p.Name == "夜间巡检");
            Assert.Equal(saved.ScheduleWeekly, read.ScheduleWeekly);
            Assert.Equal("李四", read.Employee.Name);
            Assert.Equal(3, read.Route.Places.Count);
            Assert.True(read.HasDuty(new DateTime(2024, 6, 7)) && !read.HasDuty(new DateTime(2024, 6, 8)));
            Assert.True(new ScheduleMonthlyInvoker().Query(1).Content.Single().Day3);
            weekly.RouteId = 0;
            Assert.Equal("请选择巡检线路", invoker.PostData(weekly).Message);
        }

        [Fact]
        public void Bulletin_PublishFromTemplate_ListAndDelete()
        {
            var invoker = new BulletinInvoker();
            var template = invoker.GetBulletin(Admin.Id, true).Content.Single();
            foreach (var f in template.FormInfos)
                f.Content = "今晚加强巡逻";
            var bulletin = new Bulletin { Name = "通知", Publisher = Admin.Name, Time = DateTime.Now, StationId = 2, FormInfos = template.FormInfos };
            Assert.True(invoker.PostData(bulletin).IsSuccessful);
            var listed = invoker.GetBulletin(Admin.Id, false).Content.Single();
            Assert.Equal("东区", listed.Station.Name);
            Assert.Equal("今晚加强巡逻", listed.FormInfos.First().Content);
            Assert.True(invoker.DeleteData("ID", listed.Id).IsSuccessful);
            Assert.Equal(ApiResponseStatus.NONE_DATA, invoker.GetBulletin(Admin.Id, false).Status);
        }

        [Fact]
        public async System.Threading.Tasks.Task Version_LatestAndDownload()
        {
            ApiConstant.AuthorizationTicket = null;
            var invoker = new VersionInvoker();
            var version = invoker.QueryLatestVersion().Content;
            Assert.Equal("2.3.0", version.LatestVersion);
            Assert.Equal("新增巡检统计图表/n修复已知问题", version.Description);
            var name = await invoker.DownloadLatestVersion(Path.Combine(Dir, "dl"));
            Assert.Equal("PatrolClient_2.3.0.zip", name);
            var bytes = File.ReadAllBytes(Path.Combine(Dir, "dl") + "\\" + name);
            Assert.Equal(new FileInfo(Path.Combine(Dir, "files", name)).Length, bytes.Length);
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
        }
    }
}
