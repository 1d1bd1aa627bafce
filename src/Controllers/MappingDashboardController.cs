/*
 * Returns mapping dashboard rows filtered by jurisdiction, status, segment, branch, HFM unit,
 * workbook and period. A fresh RMappingDashboard is built from the conn connection string on each
 * request.
 */
using GLET_DataLayer.Models;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;

namespace GLET_WebApi.Controllers
{
    public class MappingDashboardController : ApiController
    {


        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetMappingDashboardByFilters(string jurisdiction, string status, string segment, string branch, int? hfmUnit, int? workbook, string periodId)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RMappingDashboard mappingDashRepo = new RMappingDashboard(scf);
            // hfmUnit and workbook are nullable and the strings may be null, so any filter omitted
            // from the request reaches GetMappingDashboard as null.
            List<MappingDashboard> mappingDashboard = mappingDashRepo.GetMappingDashboard(jurisdiction, status, segment, branch, hfmUnit, workbook, periodId);
            return Ok(mappingDashboard);
        }
    }
}
