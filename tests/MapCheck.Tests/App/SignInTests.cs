using MapCheck.Core.Framework.DomainModel;
using Xunit;

namespace MapCheck.Tests.App
{
    public class SignInTests
    {
        [Fact]
        public void InspectorSignsInAndSeesTheList()
        {
            using (var app = new AppSession())
            {
                app.SignIn(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                app.WaitFor("txtViewIssueId");
            }
        }

        [Fact]
        public void StoredUserGoesStraightToTheList()
        {
            using (var app = new AppSession(before: db => db.User.Insert(new User { UserId = 17, Login = ServerFixture.CrewLogin, Password = ServerFixture.CrewPassword, RoleId = 5, Name = "old" })))
            {
                app.WaitFor("activity MainActivity");
                Assert.NotEqual("old", app.Database.User.Get().Name);
            }
        }
    }
}
