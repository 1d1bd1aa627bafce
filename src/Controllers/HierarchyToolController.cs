/*
 * Serves two hierarchy chart queries for one LE and period. Each builds a fresh RHierarchyTool
 * from the conn connection string and returns its HierarchyChart unchanged.
 */
using GLET_DataLayer.Models;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;

namespace GLET_WebApi.Controllers
{
    public class HierarchyToolController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetHierarchyChart(int LE_ID, string PeriodId, int? Percentage)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHierarchyTool hRepo = new RHierarchyTool(scf);

            // Percentage is nullable and forwarded unchanged, so an omitted value reaches the
            // repository as null.
            HierarchyChart hierarchyData = hRepo.GetHierarchyChart(LE_ID, PeriodId, Percentage);
            return Ok(hierarchyData);
        }



        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetHierarchyChartByJuris(int LE_ID, string PeriodId, int? Percentage)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHierarchyTool hRepo = new RHierarchyTool(scf);

            // Takes the same inputs as GetHierarchyChart but routes them to the ByJuris repository
            // method.
            HierarchyChart hierarchyData = hRepo.GetHierarchyChartByJuris(LE_ID, PeriodId, Percentage);
            return Ok(hierarchyData);
        }
    }
}
