/*
 * Returns the role list read through the user repository, creating a connection factory from the
 * "conn" connection string on each call; the action answers both POST and GET.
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
    public class UserRolesController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetRoles()
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RUser rU = new RUser(db);
            List<LRoles> lstRoles = rU.GetRoles();

            return Ok(lstRoles);
        }
    }
}
