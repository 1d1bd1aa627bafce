/*
 * Exposes a user-save endpoint that passes the posted user to the repository's UpdateUser, and a
 * GetAll action that returns an empty 200.
 */
using GLET_DataLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Models;
namespace GLET_WebApi.Controllers
{
    public class RegisterController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult Register(LUser user)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RUser rU = new RUser(db);
            // Any exception from the repository becomes a 500 with no detail; success returns
            // true.
            try
            {
                rU.UpdateUser(user);
                return Ok(true);
            }
            catch (Exception)
            {
                return InternalServerError();
            }

        }

        [HttpGet]
        public IHttpActionResult GetAll()
        {
            return Ok();
        }
    }
}
