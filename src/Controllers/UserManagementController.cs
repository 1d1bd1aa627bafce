/*
 * Provides user listing, lookup by user name and password change, each building its own connection
 * factory and repository from the "conn" connection string per request. No action catches
 * exceptions, so repository failures escape the action unhandled.
 */
using GLET_DataLayer.Utilities;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Models;

namespace GLET_WebApi.Controllers
{
    public class UserManagementController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        [HttpGet]
        public IHttpActionResult GetUserList()
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RUser rU = new RUser(db);

            List<LUser> lstUser = rU.GetAllUserList();
            return Ok(lstUser);
        }

        [HttpGet]
        public IHttpActionResult CheckUser(string username)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RUser rU = new RUser(db);
            LUser user = rU.CheckUser(username);
            return Ok(user);
        }

        /// <summary>
        /// Both values arrive as query-string parameters on a GET.
        /// </summary>
        [HttpGet]
        public IHttpActionResult ChangePassword(string UserID, string Password)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RUser rU = new RUser(db);
            string res = rU.ChangePassword(UserID, Password);

            // The repository signals success with an empty string, so the client receives true
            // only then and false for any other returned text.
            return Ok(res == string.Empty);
        }
    }
}
