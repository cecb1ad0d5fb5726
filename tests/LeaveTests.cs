/*
 * Exercises the leave-request service end to end. Each test seeds users and leave rows straight
 * into the database, logs in as those users and checks what the service returns. The first test
 * follows one request from the applicant to the department head and then to the company checker,
 * and asserts the message each of them receives at each step. The other two tests check that a
 * checker's list holds only the leaves assigned to that checker, and that counts and day totals
 * include only leaves in the requested state.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TradeManage.Tests
{
    public class LeaveTests
    {
        /// <summary>
        /// Prefix of the management service; each call appends the method name to it.
        /// </summary>
        const string M = "SysManage/Manage.asmx/";

        /// <summary>
        /// Inserts a user of company 1 whose login name and display name are both the unique name,
        /// with password pw, then logs that user in. A deptId of 0 is used when no department is
        /// wanted. Returns the logged-in client together with the new UserId, so a test can act as
        /// that user and also refer to the user in data.
        /// </summary>
        static (Client client, int id) NewUser(string prefix, int deptId = 0)
        {
            string name = Client.Unique(prefix);
            int id = Client.SqlInt("insert into JC_UserInfo (CompanyId, DeptId, UserName, Password, Name) values (1, @p0, @p1, 'pw', @p1) returning UserId", deptId, name);
            return (Client.LogIn(name, "pw"), id);
        }

        [Fact]
        public void LeaveGoesThroughDepartmentAndCompany()
        {
            int dept = Client.SqlInt("insert into JC_DepartMent (CompanyId, DeptName) values (1, 'd') returning DeptId");
            var head = NewUser("head", dept);
            var boss = NewUser("boss");
            var staff = NewUser("staff", dept);
            // Records the head as a member of the department. GetLeaveCharge, asked for the staff
            // user of the same department, must then answer with exactly the head.
            Client.Sql("insert into JC_DeptUser (DeptId, UserId) values (@p0, @p1)", dept, head.id);
            Assert.Equal(head.id, (int)staff.client.Call(M + "GetLeaveCharge", new { UserId = staff.id }).Single()["UserId"]);
            // UserId 1 must be among the company-level checkers offered to the staff user.
            Assert.Contains(staff.client.Call(M + "GetLeaveMasterCharge"), c => (int)c["UserId"] == 1);

            // The leave is saved in state 0, with the head as department checker and the boss as
            // company checker. The call's result is read as the new leave's id.
            int id = (int)staff.client.Call(M + "SaveLeave", new { model = new { InUserId = staff.id, InName = "staff", LeaveType = "事假", SDate = DateTime.Today, EDate = DateTime.Today, Days = 1, DeptUserId = head.id, CompanyUserId = boss.id, State = 0 } });
            Assert.StartsWith("staff有一个请假1天申请", (string)head.client.Call("UserService.asmx/GetListWindowMess").Single()["text"]);
            // Type 2 with State -1 lists, for the head, the leaves the head checks. The single row
            // must carry the action label for the head.
            Assert.Equal("审批", (string)head.client.Call(M + "GetListOA_Leave", new { Type = 2, State = -1, LeaveType = "", Sdate = (DateTime?)null, Edate = (DateTime?)null, Title = "", PageIndex = 1, PageSize = 10 })["DataSource"].Single()["DoState"]);

            JToken leave = head.client.Call(M + "GetLeaveModel", new { Id = id });
            // The fetched model is changed in place and sent to both checks. The company check
            // below therefore also carries State 1 and DeptAgree 1.
            leave["State"] = 1; leave["DeptAgree"] = 1;
            head.client.Call(M + "SaveLeaveDeptCheck", new { model = leave });
            Assert.StartsWith("staff有一个请假1天申请", (string)boss.client.Call("UserService.asmx/GetListWindowMess").Single()["text"]);

            leave["CompanyAgree"] = 1;
            boss.client.Call(M + "SaveLeaveCompanyCheck", new { model = leave });
            // Once both checkers agree, the leave must be in state 2.
            Assert.Equal(2, (int)staff.client.Call(M + "GetLeaveModel", new { Id = id })["State"]);
            Assert.StartsWith("领导批准了你的一个请假1天的申请", (string)staff.client.Call("UserService.asmx/GetListWindowMess").Single()["text"]);
        }

        [Fact]
        public void ListsShowOnlyTheLeavesOfTheUser()
        {
            var other = NewUser("other");
            var checker = NewUser("checker");
            // Two leaves of another user: one with DeptUserId 0 and one with the checker as
            // department checker. Only the second may show in the checker's State 0 list, so
            // RowCount must be 1.
            Client.Sql("insert into OA_Leave (InUserId, InName, DeptUserId, State) values (@p0, 'o', 0, 0), (@p0, 'o', @p1, 0)", other.id, checker.id);
            JToken list = checker.client.Call(M + "GetListOA_Leave", new { Type = 2, State = 0, LeaveType = "", Sdate = (DateTime?)null, Edate = (DateTime?)null, Title = "", PageIndex = 1, PageSize = 10 });
            Assert.Equal(1, (int)list["RowCount"]);
            Assert.Equal(checker.id, (int)list["DataSource"].Single()["DeptUserId"]);
        }

        [Fact]
        public void LeaveCounts()
        {
            var user = NewUser("count");
            string type = Client.Unique("年假");
            // Three leaves of one unique type dated today: two in state 2 (1.5 and 2 days) and one
            // in state 0 (3 days). With CheckState 2 the count is 2 and the days are 1.5 + 2 =
            // 3.5. With CheckState -1 and no dates, the detail list holds all 3.
            Client.Sql("insert into OA_Leave (InUserId, InName, LeaveType, SDate, Days, State) values (@p0, 'c', @p1, @p2, 1.5, 2), (@p0, 'c', @p1, @p2, 2, 2), (@p0, 'c', @p1, @p2, 3, 0)", user.id, type, DateTime.Today);
            JToken count = user.client.Call(M + "GetLeaveCount", new { SDate = DateTime.Today, EDate = DateTime.Today, LeaveType = type, CheckState = 2 }).Single();
            Assert.Equal(2, (int)count["Num"]);
            Assert.Equal(3.5m, (decimal)count["Days"]);
            Assert.Equal(3, user.client.Call(M + "GetLeaveCountInfo", new { UserId = user.id, SDate = (DateTime?)null, EDate = (DateTime?)null, LeaveType = type, CheckState = -1 }).Count());
        }
    }
}
