/*
 * Serves HFM unit and workbook endpoints over Web API. Each action reads the connection string
 * named conn, wraps it in a new SqlConnectionFactory, builds a fresh RHFMUnit and makes one
 * repository call, so no state is shared between requests and actions may come in any order. Read
 * actions return the repository result unchanged. Update and delete actions return a dictionary
 * whose Success flag reflects only the null check on the bound body and a normal return.
 */
using GLET_DataLayer.Models;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GLET_WebApi.Controllers
{
    public class HFMUnitController : ApiController
    {
        /// <summary>
        ///  Retrieves all Hyperion Financial Management Units
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetHFMUnitDashboard(string period_id)
        {
            // If there is no conn entry, ConnectionStrings returns null and reading
            // ConnectionString throws before any repository work starts.
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            // period_id is forwarded unchecked, so a null or empty value reaches
            // GetHFMUnitDashboard as it is, and the returned list is serialized whole.
            List<HFMUnit> hfmUnits = hfmUnitRepo.GetHFMUnitDashboard(period_id);

            return Ok(hfmUnits);
        }

        /// <summary>
        ///  Retrieves HFM unit record by ID
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetHFMUnitByID(int hfm_id, string period_id)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitrepo = new RHFMUnit(scf);

            // Ok always gives a 200 response, so if nothing is found the client gets null content
            // rather than a not-found status.
            HFMUnit hu = hfmUnitrepo.GetHFMByID(hfm_id, period_id);
            return Ok(hu);
        }

        /// <summary>
        ///  Update HFM
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult UpdateHFMUnit(HFMUnit hu)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            // hu is null when the request body did not bind to HFMUnit; the repository is then
            // skipped and only Success false is returned.
            if (hu != null)
            {
                // Success and HFM_ID are added only after UpdateHFM returns, so an exception there
                // escapes before the dictionary is filled; the result is sent in its string form.
                var res = hfmUnitRepo.UpdateHFM(hu);
                json.Add("Success", true);
                json.Add("HFM_ID", res.ToString());
            }
            else
            {
                json.Add("Success", false);
            }

            // Both branches return 200, so callers must read Success to tell them apart.
            return Ok(json);
        }


        /// <summary>
        ///  Update HFM WB
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult UpdateHFMWorkbook(HFMWorkbook wb)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (wb != null)
            {
                // No result is read from UpdateHFMWorkbook, so unlike UpdateHFMUnit no identifier
                // comes back.
                hfmUnitRepo.UpdateHFMWorkbook(wb);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }

        /// <summary>
        ///  Delete HFM WB
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult DeleteHFMWorkbook(HFMWorkbook hw)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (hw != null)
            {
                // A bound but otherwise empty workbook still passes the null guard and reaches
                // DeleteHFMWorkbook.
                hfmUnitRepo.DeleteHFMWorkbook(hw);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }
        /// <summary>
        ///  Retrieves Timeline/Audit Info of an HFM
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetHFMTimeline(int hfm_id, DateTime start_date, DateTime end_date)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            // The dates are passed on unchecked, so an end_date earlier than start_date reaches
            // the repository as it is.
            Timeline hfmTimeline = hfmUnitRepo.GetHFMTimeline(hfm_id, start_date, end_date);
            return Ok(hfmTimeline);
        }

        /// <summary>
        ///  Retrieves the HFM report for the given date range
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetHFMReport(DateTime start_date, DateTime end_date)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RHFMUnit hfmUnitRepo = new RHFMUnit(scf);
            // Unlike the timeline, the report takes no HFM id and is scoped by the date range
            // alone.
            Report hfmr = hfmUnitRepo.GetHFMReport(start_date, end_date);
            return Ok(hfmr);
        }

    }
}
