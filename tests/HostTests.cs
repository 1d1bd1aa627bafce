/*
 * Checks the hosted site outside the JSON API: the MVC home page, authorization on the values
 * controller, and the help pages.
 */
using System.Net;
using Xunit;

namespace GLET.Tests
{
    public class HostTests
    {
        [Fact]
        public void HomePageShowsItsTitle()
        {
            Assert.Contains("<h1>Home Page</h1>", Api.Client.GetStringAsync("").Result);
        }

        [Fact]
        public void AuthorizedControllerRefusesAnAnonymousCaller()
        {
            // An anonymous call is refused with 401 instead of reaching the action.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Client.GetAsync("api/Values/Get").Result.StatusCode);
        }

        [Fact]
        public void HelpListsTheApiAndShowsOneAction()
        {
            // The help page id joins the method and route with dashes, then adds the parameter
            // names after an underscore.
            var id = "GET-api-LegalEntity-GetLegalEntityByID_le_id_period_id";
            Assert.Contains("/Help/Api/" + id, Api.Client.GetStringAsync("Help").Result);
            var page = Api.Client.GetStringAsync("Help/Api/" + id).Result;
            Assert.Contains("le_id: Int32", page);
            Assert.Contains("period_id: String", page);
            Assert.Contains("Binary JSON content", page);
            Assert.Equal(HttpStatusCode.NotFound, Api.Client.GetAsync("Help/Api/GET-api-None").Result.StatusCode);
        }
    }
}
