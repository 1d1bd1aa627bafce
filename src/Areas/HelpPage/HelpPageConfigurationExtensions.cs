using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Web.Http;

namespace GLET_WebApi.Areas.HelpPage
{
    public static class HelpPageConfigurationExtensions
    {
        private const string SamplesKey = "HelpPage.SamplesForMediaType";

        /// <summary>
        /// Keeps the sample to show for every action that reads or writes the media type.
        /// </summary>
        public static void SetSampleForMediaType(this HttpConfiguration config, object sample, MediaTypeHeaderValue mediaType)
        {
            GetSamplesForMediaType(config)[mediaType] = sample;
        }

        public static IDictionary<MediaTypeHeaderValue, object> GetSamplesForMediaType(this HttpConfiguration config)
        {
            return (IDictionary<MediaTypeHeaderValue, object>)config.Properties.GetOrAdd(SamplesKey, k => new Dictionary<MediaTypeHeaderValue, object>());
        }
    }
}
