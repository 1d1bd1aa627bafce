/*
 * Drives the legal entity endpoints: saving per period, the default to the latest period,
 * ownership limits, HFM links, dynamic attribute fields, and the audit timeline and report. ByID
 * reads one entity's version for a given period.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GLET.Tests
{
    public class LegalEntityTests
    {
        private static JToken ByID(int id, string period)
        {
            return Api.Get("api/LegalEntity/GetLegalEntityByID?le_id=" + id + "&period_id=" + period);
        }

        [Fact]
        public void CreatesUpdatesAndAddsAPeriod()
        {
            int id = Api.NewLE("2101-01", "Alpha");
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = id, period_id = "2101-01", le_name = "Alpha 2", city = "Oslo" });
            // A new period id adds a second version and leaves the first period's name and city as
            // they were.
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = id, period_id = "2101-02", le_name = "Alpha 3" });
            Assert.Equal("Oslo", (string)ByID(id, "2101-01")["city"]);
            Assert.Equal("Alpha 3", (string)ByID(id, "2101-02")["le_name"]);
            // The dashboard for the first period shows the name set in that period, not the later
            // one.
            Assert.Equal("Alpha 2", (string)Api.Get("api/LegalEntity/GetLegalEntityDashboard?period_id=2101-01").Single(e => (int)e["le_id"] == id)["le_name"]);
        }

        [Fact]
        public void EmptyPeriodMeansTheLatest()
        {
            // This period id sorts after every other test's, so an empty period_id, which selects
            // the latest period, finds only this entity.
            int id = Api.NewLE("9999-12", "Latest");
            Assert.Equal(id, (int)Api.Get("api/LegalEntity/GetLegalEntityDashboard?period_id=").Single()["le_id"]);
            Assert.Equal("Latest", (string)ByID(id, "")["le_name"]);
        }

        [Fact]
        public void UpdatesWithoutABodyAnswerSuccessFalse()
        {
            foreach (var action in new[] { "LegalEntity/UpdateLegalEntity", "LegalEntity/UpdateLEHfm", "HFMUnit/UpdateHFMUnit", "Workbook/UpdateWorkbook" })
            {
                // A null body is sent as JSON null. The reply still has a success status, since
                // Post would throw otherwise, and it reports Success false.
                Assert.False((bool)Api.Post("api/" + action, null)["Success"]);
            }
        }

        [Fact]
        public void OwnershipCannotPassOneHundred()
        {
            const string p = "2101-03";
            int sub = Api.NewLE(p, "Sub"), a = Api.NewLE(p, "Owner A"), b = Api.NewLE(p, "Owner B");
            Assert.True((bool)Api.Own(sub, a, p, "60")["Success"]);
            // A already holds 60, so B's 50 would bring the total to 110 and is refused.
            var refused = Api.Own(sub, b, p, "50");
            Assert.False((bool)refused["Success"]);
            Assert.NotEmpty((string)refused["MESSAGE"]);
            // The refused share leaves no trace: A is still the only owner.
            Assert.Single(ByID(sub, p)["owners"]);
            // Posting A again replaces its share rather than adding to it, so 60 becomes 50 and
            // B's 50 then makes exactly 100.
            Assert.True((bool)Api.Own(sub, a, p, "50")["Success"]);
            Assert.True((bool)Api.Own(sub, b, p, "50")["Success"]);
            Assert.Equal(new[] { "Owner A", "Owner B" }, ByID(sub, p)["owners"].Select(o => (string)o["le_parent_name"]).OrderBy(n => n));
            Api.Post("api/LegalEntity/DeleteLEOwnership", new { le_id = sub, le_parent_id = a, period_id = p });
            // Deleting A's share leaves B as the only owner.
            Assert.Equal(b, (int)ByID(sub, p)["owners"].Single()["le_parent_id"]);
        }

        [Fact]
        public void LinksAndUnlinksAnHFMUnit()
        {
            const string p = "2101-04";
            int le = Api.NewLE(p, "Linked"), hfm = Api.NewHFM(p, "Unit");
            Api.Post("api/LegalEntity/UpdateLEHfm", new { le_id = le, hfm_id = hfm, period_id = p });
            // The link appears in the entity's hfm_units list, and deleting it empties that list.
            Assert.Equal(hfm, (int)ByID(le, p)["hfm_units"].Single()["hfm_id"]);
            Api.Post("api/LegalEntity/DeleteLEHFM", new { le_id = le, hfm_id = hfm, period_id = p });
            Assert.Empty(ByID(le, p)["hfm_units"]);
        }

        [Fact]
        public void DynamicFieldsAreAddedStoredAndDropped()
        {
            const string p = "2101-05";
            // The field name contains double quotes, which checks that such names survive saving
            // and reading back.
            Api.Post("api/LegalEntity/DynamicField", new { field_name = "Tax \"code\"", action_type = "Create" });
            Api.Post("api/LegalEntity/DynamicField", new { field_name = "region", action_type = "Add" });
            int id = Api.NewLE(p, "Dyn");
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = id, period_id = p, le_name = "Dyn", attributes = new JObject { ["Tax \"code\""] = "T-1" } });
            Assert.Equal("T-1", (string)ByID(id, p)["attributes"]["Tax \"code\""]);
            Api.Post("api/LegalEntity/DynamicField", new { field_name = "Tax \"code\"", action_type = "Delete" });
            Api.Post("api/LegalEntity/DeleteAttribute", new { field_name = "region" });
            // The Delete action and DeleteAttribute each remove a field, after which no attributes
            // are listed and the entity's attributes object is empty.
            Assert.Empty(Api.Get("api/LegalEntity/GetAttributes"));
            Assert.Empty((JObject)ByID(id, p)["attributes"]);
        }

        [Fact]
        public void TimelineAndReportFollowTheAudit()
        {
            const string p = "2101-06";
            int id = Api.NewLE(p, "Audited"), owner = Api.NewLE(p, "Owner");
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = id, period_id = p, le_name = "Audited", zip = "0150" });
            Api.Own(id, owner, p, "10");
            var events = Api.Get("api/LegalEntity/GetLETimeline?le_id=" + id + "&" + Api.Dates)["events"];
            // Events follow audit order: the creation, then the zip update, then the ownership
            // row.
            Assert.Equal(new[] { "legal_entity INSERT", "legal_entity UPDATE", "le_ownership INSERT" }, events.Select(e => e["table_name"] + " " + e["action"]));
            var row = Api.Get("api/LegalEntity/GetLEReport?" + Api.Dates)["rows"].Single(r => (int)r["id"] == id);
            var nulls = row["null_columns"].Select(c => (string)c).ToList();
            Assert.Contains("city", nulls);
            // City was never set, so the report lists it as null; zip was set, so it is not
            // listed.
            Assert.DoesNotContain("zip", nulls);
        }
    }
}
