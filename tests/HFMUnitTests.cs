/*
 * Exercises the HFM unit and workbook endpoints end to end: creating, renaming, linking and
 * unlinking, plus the audit-based timeline and report.
 */
using System.Linq;
using Xunit;

namespace GLET.Tests
{
    public class HFMUnitTests
    {
        [Fact]
        public void CreatesUpdatesAndLinksWorkbooks()
        {
            const string p = "2102-01";
            int hfm = Api.NewHFM(p, "Unit"), wb = Api.NewWorkbook(p, "Book");
            Api.Post("api/HFMUnit/UpdateHFMUnit", new { hfm_id = hfm, period_id = p, hfm_name = "Unit 2" });
            Api.Post("api/HFMUnit/UpdateHFMWorkbook", new { hfm_id = hfm, workbook_id = wb, period_id = p });
            var unit = Api.Get("api/HFMUnit/GetHFMUnitByID?hfm_id=" + hfm + "&period_id=" + p);
            Assert.Equal("Unit 2", (string)unit["hfm_name"]);
            Assert.Equal(wb, (int)unit["workbooks"].Single()["workbook_id"]);
            // Single holds only because no other test writes to this period.
            Assert.Equal(wb, (int)Api.Get("api/HFMUnit/GetHFMUnitDashboard?period_id=" + p).Single()["workbooks"].Single()["workbook_id"]);
            Api.Post("api/HFMUnit/DeleteHFMWorkbook", new { hfm_id = hfm, workbook_id = wb, period_id = p });
            // After the link is deleted, the unit's workbooks list is present but empty.
            Assert.Empty(Api.Get("api/HFMUnit/GetHFMUnitByID?hfm_id=" + hfm + "&period_id=" + p)["workbooks"]);
        }

        [Fact]
        public void TimelineAndReportFollowTheAudit()
        {
            // The unit is created without a name in one period and named in the next, which gives
            // two audited versions.
            int hfm = Api.NewHFM("2102-02", null);
            Api.Post("api/HFMUnit/UpdateHFMUnit", new { hfm_id = hfm, period_id = "2102-03", hfm_name = "Named" });
            var events = Api.Get("api/HFMUnit/GetHFMTimeline?hfm_id=" + hfm + "&" + Api.Dates)["events"];
            // Timeline events come in period order, and Api.Dates covers the audit entries written
            // today.
            Assert.Equal(new[] { "2102-02", "2102-03" }, events.Select(e => (string)e["period_id"]));
            var row = Api.Get("api/HFMUnit/GetHFMReport?" + Api.Dates)["rows"].Single(r => (int)r["id"] == hfm);
            // Once the unit has a name, its report row lists no null columns.
            Assert.Empty(row["null_columns"]);
        }

        [Fact]
        public void WorkbooksAreCreatedAndRenamed()
        {
            const string p = "2102-04";
            int wb = Api.NewWorkbook(p, "Book");
            Api.Post("api/Workbook/UpdateWorkbook", new { workbook_id = wb, period_id = p, workbook_name = "Book 2" });
            // The dashboard holds exactly one row, carrying the new name, so renaming changes the
            // workbook rather than adding another.
            Assert.Equal("Book 2", (string)Api.Get("api/Workbook/GetWorkbookDashboard?period_id=" + p).Single()["workbook_name"]);
        }
    }
}
