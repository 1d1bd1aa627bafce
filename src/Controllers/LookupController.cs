/*
 * Serves lookup data for UI drop-downs and filters: periods, advanced dashboard filters, and label
 * lists for LE, HFM, workbook, timeline and hierarchy screens. Each action builds its own
 * SqlConnectionFactory and RLookups from the conn connection string and returns one repository
 * result unchanged. The calls are therefore independent and can arrive in any order. None of them
 * checks its inputs before forwarding them.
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
    public class LookupController : ApiController
    {
        /// <summary>
        /// Retrieves all periods
        /// </summary>
        /// <param name="le_id"></param>
        /// <param name="hfm_id"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAllPeriods(int? le_id, int? hfm_id)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);

            // Both ids are nullable, so either or both can be omitted from the request, and null
            // is then forwarded to GetAllPeriods.
            var lookupData = lookup.GetAllPeriods(le_id, hfm_id);
            return Ok(lookupData);
        }

        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetAdvancedFilters()
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);
            // Takes no arguments; the returned DashboardLookup is serialized as it is.
            DashboardLookup jsonres = lookup.GetAdvancedFilter();
            return Ok(jsonres);
        }

        /// <summary>
        /// Retrieves Label Lookups for LE UI drop downs
        /// </summary>
        /// <param name="LE_ID"></param>
        /// <param name="PERIOD_ID"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAllLELookups(int LE_ID, string PERIOD_ID)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);

            // LE_ID is a required int, while PERIOD_ID is a string that may arrive null; both are
            // forwarded unchanged to GetLELookups.
            var lookupData = lookup.GetLELookups(LE_ID, PERIOD_ID);
            return Ok(lookupData);
        }

        /// <summary>
        /// Retrieves Label Lookups for HFM UI drop downs
        /// </summary>
        /// <param name="HFM_ID"></param>
        /// <param name="PERIOD_ID"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAllHFMLookups(int HFM_ID, string PERIOD_ID)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);
            // Has the same shape as GetAllLELookups, keyed by HFM_ID instead of LE_ID.
            var lookupData = lookup.GetHFMLookups(HFM_ID, PERIOD_ID);
            return Ok(lookupData);
        }

        /// <summary>
        /// Retrieves Label Lookups for UI drop downs
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAllWorkbookLookups()
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);
            
            // Takes no filter; the workbook labels are whatever GetWorkbookLookups returns.
            var lookupData = lookup.GetWorkbookLookups();
            return Ok(lookupData);
        }

        /// <summary>
        /// Retrieves Label Lookups for UI drop downs
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAllTimelineLookups()
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);

            // Also unfiltered; the result is returned as it is.
            var lookupData = lookup.GetTimelineLookup();
            return Ok(lookupData);
        }

        /// <summary>
        /// Retrieves Label Lookups
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetHierarchyLELookup(string PERIOD_ID)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLookups lookup = new RLookups(scf);
            // Only PERIOD_ID scopes this lookup; no LE id is taken.
            var lookupData = lookup.GetHierarchyLELookups(PERIOD_ID);
            return Ok(lookupData);
        }
    }
}
