/*
 * Renders the default Index view with the page title set on ViewBag.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace GLET_WebApi.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
