/*
 * Exposes LE endpoints for reading, updating and deleting entities, ownership records, linked HFM
 * rows and dynamic attributes, plus timeline and report queries. Every action reads the conn
 * connection string, creates a new SqlConnectionFactory and RLegalEntity, and makes one repository
 * call, so nothing is shared between requests and no call order is required. Reads return the
 * repository result directly. Writes return a dictionary whose Success flag comes from a null
 * check on the bound body, and for ownership updates from the message the repository returns.
 */
using GLET_DataLayer.Models;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Web.Http;

namespace GLET_WebApi.Controllers
{
    public class LegalEntityController : ApiController
    {
        /// <summary>
        ///  Retrieves all Legal Entities + their Relationship info
        /// </summary>
        /// <param name="period_id">ID for Period.  Can be NULL</param>
        /// <returns></returns>
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetLegalEntityDashboard(string period_id)
        {
            // conn must exist in the connectionStrings configuration section; this same lookup is
            // repeated in every action.
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            // period_id may be null, as its doc comment notes, and is forwarded to GetLEDashboard
            // as it is.
            List<LegalEntity> le = leRepo.GetLEDashboard(period_id);
            return Ok(le);
        }

        /// <summary>
        ///  Retrieves LE record by ID
        /// </summary>
        /// <param name="le_id"></param>
        /// <param name="period_id"></param>
        /// <returns></returns>
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetLegalEntityByID(int le_id, string period_id)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);

            // The record is returned in a 200 response whether or not one was found.
            LegalEntity le = leRepo.GetLegalEntityByID(le_id, period_id);
            return Ok(le);
        }


        /// <summary>
        ///  Update LE
        /// </summary>
        /// <param name="le"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult UpdateLegalEntity(LegalEntity le)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);                
            Dictionary<string, object> json = new Dictionary<string, object>();
            // le is null when the request body did not bind to LegalEntity, and in that case
            // UpdateLE is not called.
            if (le != null)
            {
                // Success and LE_ID are added only after UpdateLE returns; whatever type it
                // returns is sent in its string form.
                var res = leRepo.UpdateLE(le);
                json.Add("Success", true);
                json.Add("LE_ID", res.ToString());
            }
            else
            {
                json.Add("Success", false);
            }

            // Both branches return 200, and only the Success key distinguishes them.
            return Ok(json);
        }

        /// <summary>
        ///  Update LE Ownership
        /// </summary>
        /// <param name="leo"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult UpdateOwnership(LEOwnership leo)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (leo != null)
            {
                // UpdateLEOwnership reports its outcome through the returned string.
                var res = leRepo.UpdateLEOwnership(leo);
                // Only a result equal to string.Empty counts as success; any other string,
                // including null, is returned under MESSAGE with Success false.
                if (res == string.Empty)
                {
                    json.Add("Success", true);
                }
                else
                {
                    json.Add("MESSAGE", res);
                    json.Add("Success", false);
                }
            }
            else
            {
                // A null body yields only a Json key set to Empty, with no Success key, unlike the
                // other write actions, so a caller checking Success finds it absent.
                json.Add("Json", "Empty");
            }

            return Ok(json);
        }

        /// <summary>
        ///  Add LE HFM
        /// </summary>
        /// <param name="hfm"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult UpdateLEHfm(LEHFM hfm)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (hfm != null)
            {
                // Nothing is read from UpdateLEHFM; Success true only means the call returned
                // without throwing.
                leRepo.UpdateLEHFM(hfm);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }

        /// <summary>
        ///  Delete an Attribute
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult DeleteAttribute(DynamicField dynamicField)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (dynamicField != null)
            {
                // The same DynamicField body type also drives the DynamicField action below, but
                // here it goes to DeleteAttr.
                leRepo.DeleteAttr(dynamicField);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }

        /// <summary>
        ///  Delete LE Ownership
        /// </summary>
        /// <param name="leo"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult DeleteLEOwnership(LEOwnership leo)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (leo != null)
            {
                // Deletion takes the whole LEOwnership body, the same type that UpdateOwnership
                // accepts.
                leRepo.DeleteLEOwnership(leo);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }

        /// <summary>
        ///  Delete LE HFM
        /// </summary>
        /// <param name="lehfm"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult DeleteLEHFM(LEHFM lehfm)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (lehfm != null)
            {
                // Mirrors UpdateLEHfm: the same LEHFM body type is passed to DeleteLEHFM and no
                // result is read.
                leRepo.DeleteLEHFM(lehfm);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }

        /// <summary>
        ///  Retrieves Timeline/Audit info for a specific LE
        /// </summary>
        /// <param name="le_id"></param>
        /// <param name="start_date"></param>
        /// <param name="end_date"></param>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetLETimeline(int le_id, DateTime start_date, DateTime end_date)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            // le_id and the date range go straight to GetLETimelineByID; the order of start_date
            // and end_date is not checked here.
            Timeline leTimeline = leRepo.GetLETimelineByID(le_id, start_date, end_date);
            return Ok(leTimeline);
        }

        /// <summary>
        /// Retrieves dynamic attributes that are to correspond with DB fields
        /// </summary>
        /// <returns>DynamicField</returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetAttributes()
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);

            // Takes no input; the attribute list comes entirely from the repository.
            var attributes = leRepo.GetAttributes();
            return Ok(attributes);
        }

        /// <summary>
        ///  Retrieves NULL columns/fields for Legal Entities
        /// </summary>
        /// <returns></returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult GetLEReport(DateTime start_date, DateTime end_date)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            // The date range is the only filter, and the result is returned as a Report.
            Report ler = leRepo.GetLEReport(start_date, end_date);
            return Ok(ler);
        }

        /// <summary>
        /// Based on the action type 'Create','Delete' or 'Add' adding or deleting column in LE table 
        /// </summary>
        /// <param name="dynamicField"></param>
        /// <returns>Boolean Success</returns>
        [AcceptVerbsAttribute("POST", "GET")]
        public IHttpActionResult DynamicField(DynamicField dynamicField)
        {
            var connstring = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory scf = new SqlConnectionFactory(connstring);
            RLegalEntity leRepo = new RLegalEntity(scf);
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (dynamicField != null)
            {
                // No branching on the action type happens here. dynamicField goes whole to
                // AddDynamicField, and Success reflects only the null check and a normal return.
                leRepo.AddDynamicField(dynamicField);
                json.Add("Success", true);
            }
            else
            {
                json.Add("Success", false);
            }

            return Ok(json);
        }
    }
}
