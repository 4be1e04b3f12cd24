/*
 * Wraps a JSON content API in one typed async method per resource. Each public method builds a
 * resource URL, passes it with a language code to the private GetAsync, and deserializes the
 * returned string into a domain type with Json.NET. GetAsync does all the network work and strips
 * the response envelope, so every public method only ever sees the contents of the top-level Data
 * property. No state is kept between calls, so the methods need no call order. HTTP and parse
 * failures surface as exceptions from the awaited task; none becomes a default value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Threading.Tasks;
using Lorvolia.SD.Win8.Interfaces;
using Descubra.Data.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Descubra.Core.Services
{
    public class ContentService : IService
    {

        #region Privates
        /// <summary>
        /// Returns the Data property of the JSON object in the response, turned back into text, so
        /// callers deserialize only that inner value; language defaults to "pt" and is sent as the
        /// Accept-Language header.
        /// </summary>
        private async Task<string> GetAsync(string url, string language = "pt")
        {
            try
            {
                // A new handler carrying the fixed network credentials and a new client are
                // created for every request and disposed when it ends, so no header or credential
                // setting carries over between calls.
                using (var handler = new HttpClientHandler() { Credentials = new NetworkCredential("YOUR_API_USER", "YOUR_API_KEY") })
                    using (var client = new HttpClient(handler))
                    {
                        // TryAddWithoutValidation stores the language text as given, without the
                        // header parser checking its format; it applies only to this client's
                        // single request.
                        client.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Language", language);
                        // GetStringAsync throws HttpRequestException for a non-success status
                        // code, so error responses never reach the parsing below.
                        var contents = await client.GetStringAsync(url);

                        // JObject.Parse throws if the body is not a JSON object, and an object
                        // with no Data property makes the indexer return null so ToString throws;
                        // an array or object under Data comes back as JSON text for the caller to
                        // deserialize.
                        return JObject.Parse(contents)["Data"].ToString();
                    }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region County
        public async Task<County> GetCountyAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/County", language);
            return JsonConvert.DeserializeObject<County>(result);
        }
        #endregion

        #region Parish
        public async Task<IList<Parish>> GetParishesAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Parishes", language);
            return JsonConvert.DeserializeObject<IList<Parish>>(result);
        }

        public async Task<ParishDetail> GetParishAsync(int parishId, string language = "pt")
        {
            // Ids are formatted straight into the path, e.g. parishId 12 requests Parishes/12.
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}", parishId), language);
            return JsonConvert.DeserializeObject<ParishDetail>(result);
        }
        #endregion

        #region Eatery
        /// <summary>
        /// The parish list methods (eateries, inns, activities, shopping) share one pattern: the
        /// parish id picks the path and the Data array becomes a list; each detail method adds the
        /// item id as a further path segment.
        /// </summary>
        public async Task<IList<Eatery>> GetEateriesAsync(int parishId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Eateries", parishId), language);
            return JsonConvert.DeserializeObject<IList<Eatery>>(result);
        }

        public async Task<EateryDetail> GetEateryAsync(int parishId, int eateryId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Eateries/{1}", parishId, eateryId), language);
            return JsonConvert.DeserializeObject<EateryDetail>(result);
        }
        #endregion

        #region Inn
        public async Task<IList<Inn>> GetInnsAsync(int parishId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Inns", parishId), language);
            return JsonConvert.DeserializeObject<IList<Inn>>(result);
        }

        public async Task<InnDetail> GetInnAsync(int parishId, int innId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Inns/{1}", parishId, innId), language);
            return JsonConvert.DeserializeObject<InnDetail>(result);
        }
        #endregion

        #region Activity
        public async Task<IList<Activity>> GetActivitiesAsync(int parishId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Activities", parishId), language);
            return JsonConvert.DeserializeObject<IList<Activity>>(result);
        }

        public async Task<ActivityDetail> GetActivityAsync(int parishId, int activityId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Activities/{1}", parishId, activityId), language);
            return JsonConvert.DeserializeObject<ActivityDetail>(result);
        }
        #endregion

        #region Shop
        /// <summary>
        /// The path segment is Shopping, both here and in GetShopAsync.
        /// </summary>
        public async Task<IList<Shop>> GetShoppingAsync(int parishId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Shopping", parishId), language);
            return JsonConvert.DeserializeObject<IList<Shop>>(result);
        }

        public async Task<ShopDetail> GetShopAsync(int parishId, int shopId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Shopping/{1}", parishId, shopId), language);
            return JsonConvert.DeserializeObject<ShopDetail>(result);
        }
        #endregion

        #region Information
        public async Task<Information> GetInformationAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Information", language);
            return JsonConvert.DeserializeObject<Information>(result);
        }
        #endregion

        #region Gallery
        /// <summary>
        /// language comes before pageNumber, so a caller wanting another page must also pass a
        /// language or name the argument; pageNumber is sent as given, so 0 or negative values
        /// reach the server unchecked.
        /// </summary>
        public async Task<Gallery> GetGalleryAsync(string language = "pt", int pageNumber = 1)
        {
            var result = await GetAsync("http://content-api.example/api/v1/Gallery" + "?pageNumber=" + pageNumber, language);
            return JsonConvert.DeserializeObject<Gallery>(result);
        }

        public async Task<GalleryImageDetail> GetImageAsync(int imageId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Gallery/Image/{0}", imageId), language);
            return JsonConvert.DeserializeObject<GalleryImageDetail>(result);
        }
        #endregion

        #region Agenda
        /// <summary>
        /// Year, month and day are sent as separate integers and not validated here, so a month of
        /// 13 is passed on as is.
        /// </summary>
        public async Task<IList<AgendaEventSummary>> GetAgendaEventsByDayAsync(int year, int month, int day, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Agenda/Day?year={0}&month={1}&day={2}", year, month, day), language);
            return JsonConvert.DeserializeObject<IList<AgendaEventSummary>>(result);
        }

        public async Task<IList<AgendaEventSummary>> GetAgendaEventsFromDayAsync(int year, int month, int day, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Agenda/Days?year={0}&month={1}&day={2}", year, month, day), language);

            // Sorts by the start date of each event's first schedule entry; an event with an empty
            // schedule gets a null key, which the default comparer puts before every date, and
            // OrderBy keeps the server's order among equal keys.
            return JsonConvert.DeserializeObject<IList<AgendaEventSummary>>(result).OrderBy(a => a.EventSchedule.FirstOrDefault()?.StartDate).ToList();
        }

        public async Task<AgendaEventDetail> GetAgendaEventAsync(int agendaEventId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Agenda/Event/{0}", agendaEventId), language);
            return JsonConvert.DeserializeObject<AgendaEventDetail>(result);
        }

        /// <summary>
        /// Data here is a bare array of integers, deserialized directly as a list of int.
        /// </summary>
        public async Task<IList<int>> GetAgendaEventsDaysByMonthAsync(int year, int month, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Agenda/Month/Days?year={0}&month={1}", year, month), language);
            return JsonConvert.DeserializeObject<IList<int>>(result);
        }
        #endregion

        #region Map
        public async Task<IList<MapFilter>> GetMapFiltersAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Map/Filters", language);
            return JsonConvert.DeserializeObject<IList<MapFilter>>(result);
        }
        public async Task<IList<Landmark>> GetLandmarksAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Map/Landmarks", language);
            return JsonConvert.DeserializeObject<IList<Landmark>>(result);
        }
        #endregion

        #region InterestPoint
        public async Task<InterestPoint> GetInterestPointAsync(int interestPointId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/InterestPoint/{0}", interestPointId), language);
            return JsonConvert.DeserializeObject<InterestPoint>(result);
        }
        #endregion

        #region Search
        public async Task<IList<SearchResultItem>> SearchAsync(string query, string language = "pt")
        {
            // A null query is sent as an empty string, and EscapeDataString percent-encodes the
            // rest, e.g. "café & bar" becomes caf%C3%A9%20%26%20bar, so spaces and ampersands
            // cannot break the query string.
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Search?q={0}", Uri.EscapeDataString(query ?? string.Empty)), language);
            // Search results sit one level deeper than other resources: the Data text is parsed
            // again and only its SearchResults property is deserialized; if that property is
            // absent the indexer returns null and ToString throws. The three search methods below
            // repeat this pattern.
            return JsonConvert.DeserializeObject<IList<SearchResultItem>>(JObject.Parse(result)["SearchResults"].ToString());
        }

        public async Task<IList<SearchResultItem>> SearchParishesAsync(string query, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/Search?q={0}", Uri.EscapeDataString(query ?? string.Empty)), language);
            return JsonConvert.DeserializeObject<IList<SearchResultItem>>(JObject.Parse(result)["SearchResults"].ToString());
        }

        public async Task<IList<SearchResultItem>> SearchParishEateriesAsync(int parishId, string query, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Eateries/Search?q={1}", parishId, Uri.EscapeDataString(query ?? string.Empty)), language);
            return JsonConvert.DeserializeObject<IList<SearchResultItem>>(JObject.Parse(result)["SearchResults"].ToString());
        }

        public async Task<IList<SearchResultItem>> SearchParishInnsAsync(int parishId, string query, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Parishes/{0}/Inns/Search?q={1}", parishId, Uri.EscapeDataString(query ?? string.Empty)), language);
            return JsonConvert.DeserializeObject<IList<SearchResultItem>>(JObject.Parse(result)["SearchResults"].ToString());
        }
        #endregion

        #region Highligth
        public async Task<IList<string>> GetSponsorsAsync(string language = "pt")
        {
            // Sponsors arrive as a plain array of strings.
            var result = await GetAsync("http://content-api.example/api/v1/Sponsors", language);
            return JsonConvert.DeserializeObject<IList<string>>(result);
        }

        public async Task<IList<Highlight>> GetHighlightsAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Highlight", language);
            return JsonConvert.DeserializeObject<IList<Highlight>>(result);
        }

        public async Task<HighlightDetail> GetHighlightAsync(int highlightId, string language = "pt")
        {
            var result = await GetAsync(string.Format("http://content-api.example/api/v1/Highlight/{0}", highlightId), language);
            return JsonConvert.DeserializeObject<HighlightDetail>(result);
        }
        #endregion

        #region SocialNetwork
        public async Task<IList<SocialNetwork>> GetSocialNetworksAsync()
        {
            // No language argument is passed, so this request always carries GetAsync's default
            // "pt".
            var result = await GetAsync("http://content-api.example/api/v1/SocialNetwork");
            return JsonConvert.DeserializeObject<IList<SocialNetwork>>(result);
        }
        #endregion

        #region Settings
        public async Task<IList<MenuItemServiceModel>> GetMenuAsync(string language = "pt")
        {
            var result = await GetAsync("http://content-api.example/api/v1/Settings/Menu", language);
            return JsonConvert.DeserializeObject<IList<MenuItemServiceModel>>(result);
        }
        #endregion
    }
}
