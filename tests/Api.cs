/*
 * Blocking HTTP helpers that parse the running program's JSON replies. Parallel tests are turned
 * off for the assembly because every test shares one server and its data.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GLET.Tests
{
    /// <summary>Speaks HTTP to the running program (scripts/start.sh); each test keeps to periods of its own.</summary>
    public static class Api
    {
        public static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://localhost:8080/") };
        /// <summary>
        /// The query window runs from yesterday to tomorrow, so audit events written during today's
        /// run fall inside it.
        /// </summary>
        public static readonly string Dates = "start_date=" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "&end_date=" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        public static JToken Get(string path)
        {
            // GetStringAsync fails on a non-success status, and read through Result that failure
            // comes wrapped in an AggregateException.
            return JToken.Parse(Client.GetStringAsync(path).Result);
        }

        public static JToken Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // EnsureSuccessStatusCode runs after Result, so a non-success reply throws
            // HttpRequestException directly, which UserTests relies on.
            return JToken.Parse(Client.PostAsync(path, content).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
        }

        public static int NewLE(string period, string name, string jurisdiction = null)
        {
            // Posting without le_id creates the entity, and the new id is read from the reply's
            // LE_ID.
            return (int)Post("api/LegalEntity/UpdateLegalEntity", new { period_id = period, le_name = name, jurisdiction })["LE_ID"];
        }

        public static int NewHFM(string period, string name)
        {
            return (int)Post("api/HFMUnit/UpdateHFMUnit", new { period_id = period, hfm_name = name })["HFM_ID"];
        }

        public static int NewWorkbook(string period, string name)
        {
            return (int)Post("api/Workbook/UpdateWorkbook", new { period_id = period, workbook_name = name })["WORKBOOK_ID"];
        }

        public static JToken Own(int le_id, int le_parent_id, string period, string ownership)
        {
            // The share is sent as a string percentage, and the whole reply is returned so callers
            // can check Success.
            return Post("api/LegalEntity/UpdateOwnership", new { le_id, le_parent_id, period_id = period, ownership });
        }
    }
}
