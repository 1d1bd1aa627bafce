/*
 * Serves the help pages from the Web API explorer's descriptions. Index lists every described
 * action, and Api looks one up by its friendly id, answering 404 when none matches. Api also hands
 * the media type samples kept in the global configuration to the view through ViewBag.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;

namespace GLET_WebApi.Areas.HelpPage.Controllers
{
    /// <summary>
    /// The API's help pages, from the ApiExplorer.
    /// </summary>
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            return View(GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            var api = GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions.FirstOrDefault(d => d.GetFriendlyId() == apiId);
            if (api == null)
            {
                return HttpNotFound();
            }

            ViewBag.Samples = GlobalConfiguration.Configuration.GetSamplesForMediaType();
            return View(api);
        }
    }
}
