/*
 * Serves workbook dashboard rows for a period and saves a posted workbook through the workbook
 * repository, opening a connection factory from the "conn" connection string per request.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using GLET_DataLayer.Models;

namespace GLET_WebApi.Controllers
{
    public class WorkbookController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetWorkbookDashboard(string period_id)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RWorkbook rW = new RWorkbook(db);
            List<Workbook> lstWorkbook = rW.GetWorkbookDashboard(period_id);

            return Ok(lstWorkbook);
        }

        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult UpdateWorkbook(Workbook wo)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RWorkbook rW = new RWorkbook(db);

            Dictionary<string, object> dict = new Dictionary<string, object>();

            // With no workbook in the request, wo is null; nothing is saved and the reply is
            // {"Success": false} with a 200 status rather than an error.
            if (wo != null)
            {
                // The id the repository returns is passed back as WORKBOOK_ID next to Success
                // true.
                string workbook_id = rW.UpdateWorkbook(wo);
                dict.Add("Success", true);
                dict.Add("WORKBOOK_ID", workbook_id);
            }
            else
            {
                dict.Add("Success", false);
            }

            return Ok(dict);
        }
    }
}
