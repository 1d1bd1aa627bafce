/*
 * Checks the hierarchy chart, mapping dashboard and lookup endpoints against small data sets that
 * each test builds in its own periods. Ids turns a reply into sorted ids, so the assertions ignore
 * row order.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GLET.Tests
{
    public class HierarchyLookupTests
    {
        private static int[] Ids(JToken list, string key = "le_id")
        {
            // The key defaults to le_id, while lookup replies keep their ids under value.
            return list.Select(t => (int)t[key]).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void ChartFollowsOwnershipWithinPercentageAndJurisdiction()
        {
            const string p = "2103-01";
            int root = Api.NewLE(p, "Root", "US"), a = Api.NewLE(p, "A", "US"), b = Api.NewLE(p, "B", "UK");
            int c = Api.NewLE(p, "C", "US"), d = Api.NewLE(p, "D", "US");
            // The tree: Root owns A at 60 and B (UK) at 100, A owns C at 30, and B owns D at 100.
            Api.Own(a, root, p, "60");
            Api.Own(b, root, p, "100");
            Api.Own(c, a, p, "30");
            Api.Own(d, b, p, "100");
            var query = "?LE_ID=" + root + "&PeriodId=" + p + "&Percentage=";
            var chart = Api.Get("api/HierarchyTool/GetHierarchyChart" + query);
            Assert.Equal(new[] { root, a, b, c, d }, Ids(chart["nodes"]));
            // With an empty Percentage all five entities appear, joined by the four ownership
            // links.
            Assert.Equal(4, chart["links"].Count());
            // At 50, C drops out because its 30 share is below the threshold, while A at 60 and
            // every share of 100 stay.
            Assert.Equal(new[] { root, a, b, d }, Ids(Api.Get("api/HierarchyTool/GetHierarchyChart" + query + "50")["nodes"]));
            var byJuris = Api.Get("api/HierarchyTool/GetHierarchyChartByJuris" + query);
            // By jurisdiction, the UK entity B is left out, and so is the US entity D, which is
            // reachable only through B.
            Assert.Equal(new[] { root, a, c }, Ids(byJuris["nodes"]));
            // The lookup returns Root, A and B, the three entities that own another; C and D own
            // none.
            Assert.Equal(new[] { root, a, b }, Ids(Api.Get("api/Lookup/GetHierarchyLELookup?PERIOD_ID=" + p), "value"));
        }

        [Fact]
        public void MappingDashboardAppliesOnlyTheGivenFilters()
        {
            const string p = "2103-02";
            int mapped = Api.NewLE(p, "Mapped", "FR"), plain = Api.NewLE(p, "Plain", "DE");
            int hfm = Api.NewHFM(p, "Unit"), wb = Api.NewWorkbook(p, "Book");
            Api.Post("api/LegalEntity/UpdateLEHfm", new { le_id = mapped, hfm_id = hfm, period_id = p });
            Api.Post("api/HFMUnit/UpdateHFMWorkbook", new { hfm_id = hfm, workbook_id = wb, period_id = p });
            var url = "api/MappingDashboard/GetMappingDashboardByFilters?status=&segment=&branch=&periodId=" + p;
            // Empty filter parameters apply no filter, so both entities in the period come back.
            var all = Api.Get(url + "&jurisdiction=&hfmUnit=&workbook=");
            Assert.Equal(new[] { mapped, plain }, Ids(all));
            // The entity reaches the workbook through its HFM unit, which is linked to that
            // workbook.
            Assert.Equal("Book", (string)all.Single(r => (int)r["le_id"] == mapped)["workbook_name"]);
            Assert.Equal(new[] { plain }, Ids(Api.Get(url + "&jurisdiction=DE&hfmUnit=&workbook=")));
            // Filtering by HFM unit and workbook keeps only the entity mapped through them.
            Assert.Equal(new[] { mapped }, Ids(Api.Get(url + "&jurisdiction=&hfmUnit=" + hfm + "&workbook=" + wb)));
            var filters = Api.Get("api/Lookup/GetAdvancedFilters");
            Assert.Contains("FR", filters["jurisdiction"].Select(v => (string)v["value"]));
            Assert.Contains(wb, filters["workbook"].Select(v => (int)v["value"]));
        }

        [Fact]
        public void LookupsListThePeriodsAndDropDowns()
        {
            // The first entity is saved in both periods, the second only in the earlier one.
            int le = Api.NewLE("2103-03", "Looked up"), other = Api.NewLE("2103-03", "Other");
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = le, period_id = "2103-04", le_name = "Looked up" });
            int hfm = Api.NewHFM("2103-04", "Unit"), wb = Api.NewWorkbook("2103-04", "Book");
            // Periods for one entity come newest first.
            Assert.Equal(new[] { "2103-04", "2103-03" }, Api.Get("api/Lookup/GetAllPeriods?le_id=" + le + "&hfm_id=").Select(v => (string)v["value"]));
            Assert.Contains("2103-04", Api.Get("api/Lookup/GetAllPeriods?le_id=&hfm_id=").Select(v => (string)v["value"]));
            var leLookups = Api.Get("api/Lookup/GetAllLELookups?LE_ID=" + le + "&PERIOD_ID=2103-03");
            // The entity list for an entity leaves that entity out and shows only the other one.
            Assert.Equal(new[] { other }, Ids(leLookups["le"], "value"));
            Assert.Equal(new[] { hfm }, Ids(Api.Get("api/Lookup/GetAllLELookups?LE_ID=" + le + "&PERIOD_ID=2103-04")["hfm"], "value"));
            var hfmLookups = Api.Get("api/Lookup/GetAllHFMLookups?HFM_ID=" + hfm + "&PERIOD_ID=2103-04");
            // In the later period the HFM lookups offer the new workbook and the single entity
            // stored there.
            Assert.Equal(new[] { wb }, Ids(hfmLookups["workbook"], "value"));
            Assert.Equal(new[] { le }, Ids(hfmLookups["le"], "value"));
            // Workbook lookups carry HFM unit ids in their value field.
            Assert.Contains(hfm, Ids(Api.Get("api/Lookup/GetAllWorkbookLookups"), "value"));
            var timeline = Api.Get("api/Lookup/GetAllTimelineLookups");
            Assert.Contains(le, Ids(timeline["le"], "value"));
            Assert.Contains(hfm, Ids(timeline["hfm"], "value"));
        }
    }
}
