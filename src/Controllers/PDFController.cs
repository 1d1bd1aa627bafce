/*
 * Fills a PDF form template with a legal entity's name, id, address and up to nine ownership rows,
 * flattens it and sends it as a file download. Entity and ownership data are read before the try
 * block, so failures there do not become the 500 the catch returns. The form is written to a
 * per-entity file under the Pdfs folder, then streamed into the current HTTP response.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using GLET_DataLayer.Models;
using GLET_DataLayer.Repositories;
using GLET_DataLayer.Utilities;
using iTextSharp.text.pdf;

namespace GLET_WebApi.Controllers
{
    public class PDFController : ApiController
    {
        [AcceptVerbs("POST", "GET")]
        public IHttpActionResult GetPDFByLEID(int LeId, string PeriodId)
        {
            string conno = ConfigurationManager.ConnectionStrings["conn"].ConnectionString;
            SqlConnectionFactory db = new SqlConnectionFactory(conno);
            RLegalEntity rLE = new RLegalEntity(db);
            RHierarchyTool rHT = new RHierarchyTool(db);

            LegalEntity LE = rLE.GetLegalEntityByID(LeId, PeriodId);

            List<LEOwnership> lstLEOwnership = rHT.GetHierarchyChartPdfByJuris(LeId, PeriodId);

            PdfReader reader = null;
            FileStream fs = null;

            try
            {
                string srcFilename = HostingEnvironment.MapPath("~/Resources/sample.pdf");
                reader = new PdfReader(srcFilename);

                var _destinationName = HostingEnvironment.MapPath("~/Pdfs/");
                string _filename = "Form851_" + LeId + "_" + PeriodId + ".pdf";
                string _pdfFolder = Path.GetFullPath(_destinationName);
                // The trailing separator makes the prefix test below match only paths inside the
                // folder, not a sibling such as Pdfs2.
                if (!_pdfFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    _pdfFolder += Path.DirectorySeparatorChar;
                }
                _destinationName = Path.GetFullPath(Path.Combine(_pdfFolder, _filename));
                // PeriodId comes from the request and could carry separators or '..'; once
                // GetFullPath resolves them, any path outside the Pdfs folder gets a 400 response.
                if (!_destinationName.StartsWith(_pdfFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return BadRequest();
                }

                if (File.Exists(_destinationName))
                {
                    File.Delete(_destinationName);
                }

                File.Copy(srcFilename, _destinationName);

                // FileMode.Create truncates the copy just made, so the stamper writes the filled
                // form into an empty file while the reader still reads the template.
                fs = new FileStream(_destinationName, FileMode.Create);
                PdfStamper stamper = new PdfStamper(reader, fs);
                AcroFields fields = stamper.AcroFields;

                // The street line joins address1 and address2 with ", "; the second line joins
                // city, state and zip the same way, but starts with ", " when city is empty, e.g.
                // ", TX, 75001".
                string _address = LE.address1;
                string _address1 = "";
                if (!string.IsNullOrEmpty(LE.address2))
                {
                    _address = _address + ", " + LE.address2;
                }

                if (!string.IsNullOrEmpty(LE.city))
                {
                    _address1 = LE.city;
                }

                if (!string.IsNullOrEmpty(LE.state))
                {
                    _address1 = _address1 + ", " + LE.state;
                }

                if (!string.IsNullOrEmpty(LE.zip))
                {
                    _address1 = _address1 + ", " + LE.zip;
                }

                fields.SetField("topmostSubform[0].Page1[0].p1-t3[0]", LE.le_name);
                fields.SetField("topmostSubform[0].Page1[0].p1-t4[0]", LE.le_id.ToString());
                fields.SetField("topmostSubform[0].Page1[0].p1-t6[0]", _address);
                fields.SetField("topmostSubform[0].Page1[0].p1-t7[0]", _address1);

                // Each row's three field numbers are five above the previous row's: row 2 uses
                // p1-t10, p1-t12 and p1-t13, row 3 uses p1-t15, p1-t17 and p1-t18. Ownership
                // reaches 58 after the ninth item, past 54, so at most rows 2 to 10 are filled and
                // later items are ignored.
                int Row = 2, Colname = 10, ColLE_ID = 12, ColOwnership = 13;
                foreach (LEOwnership item in lstLEOwnership)
                {
                    fields.SetField("topmostSubform[0].Page1[0].Part1Table[0].Row" + Row + "[0].p1-t" + Colname + "[0]", item.le_parent_name);
                    fields.SetField("topmostSubform[0].Page1[0].Part1Table[0].Row" + Row + "[0].p1-t" + ColLE_ID + "[0]", item.le_id.ToString());
                    fields.SetField("topmostSubform[0].Page1[0].Part1Table[0].Row" + Row + "[0].p1-t" + ColOwnership + "[0]", item.ownership);
                    Row = Row + 1;
                    Colname += 5;
                    ColLE_ID += 5;
                    ColOwnership += 5;

                    if (ColOwnership > 54)
                    {
                        break;
                    }
                }

                // Flattening turns the fields into fixed page content, so the downloaded form
                // cannot be edited.
                stamper.FormFlattening = true;
                stamper.Close();

                // The PDF goes out through HttpContext rather than the action result; headers are
                // cleared first so only the file and its attachment name are sent.
                HttpContext.Current.Response.ClearContent();
                HttpContext.Current.Response.ClearHeaders();
                HttpContext.Current.Response.ContentType = "application/pdf";
                HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment; filename=" + _filename);
                HttpContext.Current.Response.WriteFile(_destinationName);
                HttpContext.Current.Response.End();
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.Clear();
            }
            catch (ThreadAbortException)
            {
                // Response.End() ends the request by aborting the thread once the PDF is written: that is no failure.
                Thread.ResetAbort();
            }
            catch (Exception)
            {
                return InternalServerError();
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                if (reader != null)
                    reader.Close();
            }

            // Reached after the abort is reset, when the PDF has already been written to the
            // response.
            return Ok();
        }
    }
}
