/*
 * Covers registering and updating users, the user list, lookup by user name, password changes and
 * the seeded roles.
 */
using System.Linq;
using System.Net.Http;
using Xunit;

namespace GLET.Tests
{
    public class UserTests
    {
        [Fact]
        public void RegistersListsChecksAndChangesPasswords()
        {
            var user = new { user_id = "jdoe", first_name = "Jane", last_name = "Doe", email = "jane@example.com", role_id = 2, password = "secret" };
            Assert.True((bool)Api.Post("api/Register/Register", user));
            // Registering an existing user_id again updates that user, here its first name and
            // role.
            Assert.True((bool)Api.Post("api/Register/Register", new { user.user_id, first_name = "Janet", role_id = 1 }));
            var listed = Api.Get("api/UserManagement/GetUserList").Single(u => (string)u["user_id"] == "jdoe");
            Assert.Equal("Admin", (string)listed["role_name"]);
            // The listed user shows role 1 by its name and carries no password.
            Assert.Null((string)listed["password"]);
            Assert.Equal("Janet", (string)Api.Get("api/UserManagement/CheckUser?username=jdoe")["first_name"]);
            // An unknown user name comes back as JSON null.
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, Api.Get("api/UserManagement/CheckUser?username=nobody").Type);
            Assert.True((bool)Api.Get("api/UserManagement/ChangePassword?UserID=jdoe&Password=other"));
            Assert.False((bool)Api.Get("api/UserManagement/ChangePassword?UserID=nobody&Password=other"));
            // An unknown role id gets a non-success reply, which Post raises as
            // HttpRequestException.
            Assert.Throws<HttpRequestException>(() => Api.Post("api/Register/Register", new { user_id = "jroe", role_id = 99 }));
        }

        [Fact]
        public void RolesAreSeeded()
        {
            // No test creates roles, so Admin must already exist.
            Assert.Contains("Admin", Api.Get("api/UserRoles/GetRoles").Select(r => (string)r["role_name"]));
        }
    }
}
