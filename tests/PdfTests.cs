/*
 * Builds a parent entity with two subsidiaries, fetches its Form 851 PDF and checks the text that
 * pdftotext extracts from it.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace GLET.Tests
{
    public class PdfTests
    {
        [Fact]
        public void Form851ShowsTheEntityAndItsSubsidiaries()
        {
            const string p = "2104-01";
            int parent = Api.NewLE(p, "Parent Holdings", "US"), sub1 = Api.NewLE(p, "First Sub", "US"), sub2 = Api.NewLE(p, "Second Sub", "US");
            Api.Post("api/LegalEntity/UpdateLegalEntity", new { le_id = parent, period_id = p, le_name = "Parent Holdings", address1 = "1 Main St", city = "Springfield", state = "IL", zip = "62701", jurisdiction = "US" });
            Api.Own(sub1, parent, p, "80");
            Api.Own(sub2, parent, p, "55");
            var pdf = Api.Client.GetByteArrayAsync("api/PDF/GetPDFByLEID?LeId=" + parent + "&PeriodId=" + p).Result;
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            // The -layout option keeps each table row on one line, and the trailing dash sends the
            // text to standard output.
            var text = Process.Start(new ProcessStartInfo("pdftotext", "-layout " + file + " -") { RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            Assert.Contains("Parent Holdings", text);
            Assert.Contains("1 Main St", text);
            // City, state and zip are printed on one line, separated by a comma and a space.
            Assert.Contains("Springfield, IL, 62701", text);
            // Each subsidiary row shows the parent name, the subsidiary id and its percentage,
            // separated by spaces.
            Assert.Matches("Parent Holdings +" + sub1 + " +80", text);
            Assert.Matches("Parent Holdings +" + sub2 + " +55", text);
            // An entity id of zero makes the PDF action answer 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Client.GetAsync("api/PDF/GetPDFByLEID?LeId=0&PeriodId=" + p).Result.StatusCode);
        }
    }
}
