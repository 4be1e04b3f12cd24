/*
 * Retrieves content through one getter per item or list: the county, parishes and their eateries,
 * inns, activities and shops, gallery pages and images, agenda events, map data, highlights,
 * social networks and the menu. Most getters first read the shared
 * OfflineManager.Instance.OfflineMode flag. When it is set, they return the stored object under a
 * Portuguese-suffixed key and go no further. Otherwise they pass a string key, a deferred
 * ContentService call and the caller's policy to the inherited GetGenericItemAsync or
 * GetGenericCollectionAsync. The class has no fields of its own, so the getters can be called in
 * any order.
 */
using Descubra.Core.Managers;
using Descubra.Core.Services;
using Descubra.Data.Domain;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using System;
using System.Collections.Generic;

namespace Descubra.Core.Data
{
    /// <summary>
    /// Each getter builds one string key for the offline read and the cached online fetch. The
    /// online key ends in the language it is given; the offline read keeps "_pt", because the
    /// offline copy is downloaded in Portuguese only. Changing a key's format therefore means
    /// stored copies written under the old key are no longer found.
    /// </summary>
    public class ContentDataManager : AbstractDataManager
    {
        /// <summary>
        /// When OfflineMode is set, the language argument has no effect: a call with "en" still
        /// reads "GetCountAsync_pt". The prefix "GetCountAsync" differs from the method name, and
        /// both the offline and the online key use it, so the two must stay identical.
        /// </summary>
        public async System.Threading.Tasks.Task<County> GetCountyAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // The offline check runs before any service call, so no request is attempted while
            // OfflineMode is set. In that mode the stored copy is returned directly and the policy
            // argument plays no part.
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<County>("GetCountAsync_pt");

            // The lambda is only a delegate at this point. Create<ContentService>() and the
            // service call run only if GetGenericItemAsync invokes it, and they run again on each
            // invocation.
            return await GetGenericItemAsync<County>(
                "GetCountAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetCountyAsync(language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<Parish>> GetParishesAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // Every list getter with an offline branch turns a null stored result into a new empty
            // list. Offline callers therefore never receive null from this branch and can
            // enumerate the result directly.
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Parish>>("GetParishesAsync_pt") ?? new List<Parish>();

            // The list key "GetParishesAsync_<language>" and the detail key
            // "GetParishAsync_<id>_<language>" differ in prefix, so the parish list and a single
            // parish never share a stored entry.
            return await GetGenericCollectionAsync(
                "GetParishesAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetParishesAsync(language),
                policy: policy
            );
        }

        /// <summary>
        /// The single-item offline reads have no empty-object fallback, so the result of
        /// GetObjectAsync reaches the caller unchanged. For example, parishId 7 with language "en"
        /// reads "GetParishAsync_7_en" online but "GetParishAsync_7_pt" offline.
        /// </summary>
        public async System.Threading.Tasks.Task<ParishDetail> GetParishAsync(int parishId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<ParishDetail>("GetParishAsync_" + parishId + "_pt");

            return await  GetGenericItemAsync(
                "GetParishAsync_" + parishId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetParishAsync(parishId, language),
                policy: policy
            );
        }

        /// <summary>
        /// Eatery lists are stored per parish. For example, parishId 3 with "en" gives
        /// "GetEateriesAsync_3_en", so the list of each parish is kept under its own key.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Eatery>> GetEateriesAsync(int parishId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Eatery>>("GetEateriesAsync_" + parishId + "_pt") ?? new List<Eatery>();

            return await GetGenericCollectionAsync(
                "GetEateriesAsync_" + parishId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetEateriesAsync(parishId, language),
                policy: policy
            );
        }

        /// <summary>
        /// The key carries both ids with an underscore between them. parishId 12 and eateryId 3
        /// give "GetEateryAsync_12_3_en", while parishId 1 and eateryId 23 give
        /// "GetEateryAsync_1_23_en". Without the separator both would end in "123en" and collide.
        /// </summary>
        public async System.Threading.Tasks.Task<EateryDetail> GetEateryAsync(int parishId, int eateryId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<EateryDetail>("GetEateryAsync_" + parishId + "_" + eateryId + "_pt");

            return await GetGenericItemAsync(
                "GetEateryAsync_" + parishId + "_" + eateryId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetEateryAsync(parishId, eateryId, language),
                policy: policy
            );
        }

        /// <summary>
        /// For the same parish, the inn list and the eatery list stay apart only through their
        /// prefixes, because both keys otherwise end in &lt;parishId&gt;_&lt;language&gt;.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Inn>> GetInnsAsync(int parishId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Inn>>("GetInnsAsync_" + parishId + "_pt") ?? new List<Inn>();

            return await GetGenericCollectionAsync(
                "GetInnsAsync_" + parishId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetInnsAsync(parishId, language),
                policy: policy
            );
        }

        /// <summary>
        /// Both parishId and innId go into the key and into the service call. The same innId under
        /// a different parishId is therefore a separate stored entry.
        /// </summary>
        public async System.Threading.Tasks.Task<InnDetail> GetInnAsync(int parishId, int innId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<InnDetail>("GetInnAsync_" + parishId + "_" + innId + "_pt");

            return await GetGenericItemAsync(
                "GetInnAsync_" + parishId + "_" + innId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetInnAsync(parishId, innId, language),
                policy: policy
            );
        }

        /// <summary>
        /// The offline and online keys are built in two separate expressions that differ only in
        /// their final segment ("_pt" versus "_" + language). For language "pt" they produce the
        /// same string, for example "GetActivitiesAsync_4_pt".
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Activity>> GetActivitiesAsync(int parishId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Activity>>("GetActivitiesAsync_" + parishId + "_pt") ?? new List<Activity>();

            return await GetGenericCollectionAsync(
                "GetActivitiesAsync_" + parishId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetActivitiesAsync(parishId, language),
                policy: policy
            );
        }

        /// <summary>
        /// For example, parishId 4, activityId 9 and language "es" give "GetActivityAsync_4_9_es"
        /// online and "GetActivityAsync_4_9_pt" offline.
        /// </summary>
        public async System.Threading.Tasks.Task<ActivityDetail> GetActivityAsync(int parishId, int activityId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<ActivityDetail>("GetActivityAsync_" + parishId + "_" + activityId + "_pt");

            return await GetGenericItemAsync(
                "GetActivityAsync_" + parishId + "_" + activityId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetActivityAsync(parishId, activityId, language),
                policy: policy
            );
        }

        /// <summary>
        /// The shop list uses the prefix "GetShoppingAsync" and the shop detail getter uses
        /// "GetShopAsync". Because the prefixes differ, a list entry and a detail entry never
        /// overlap.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<Shop>> GetShoppingAsync(int parishId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Shop>>("GetShoppingAsync_" + parishId + "_pt") ?? new List<Shop>();

            return await GetGenericCollectionAsync(
                "GetShoppingAsync_" + parishId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetShoppingAsync(parishId, language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<ShopDetail> GetShopAsync(int parishId, int shopId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<ShopDetail>("GetShopAsync_" + parishId + "_" + shopId + "_pt");

            return await GetGenericItemAsync(
                "GetShopAsync_" + parishId + "_" + shopId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetShopAsync(parishId, shopId, language),
                policy: policy
            );
        }

        /// <summary>
        /// Information has no id in its key, so there is one entry per language online, and the
        /// offline read is always "GetInformationAsync_pt".
        /// </summary>
        public async System.Threading.Tasks.Task<Information> GetInformationAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<Information>("GetInformationAsync_pt");

            return await GetGenericItemAsync(
                "GetInformationAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetInformationAsync(language),
                policy: policy
            );
        }

        /// <summary>
        /// Here language comes before pageNumber, both in the parameters and in the keys, and
        /// pageNumber defaults to 1. GetGalleryAsync() and GetGalleryAsync("pt", 1) therefore share
        /// the key "GetGalleryAsync_pt_1".
        /// </summary>
        public async System.Threading.Tasks.Task<Gallery> GetGalleryAsync(string language = "pt", int pageNumber = 1, DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // The offline key puts "pt" before the page number, matching the online layout: page 2
            // offline is "GetGalleryAsync_pt_2", not "GetGalleryAsync_2_pt".
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<Gallery>("GetGalleryAsync_pt_" + pageNumber);

            return await GetGenericItemAsync(
                "GetGalleryAsync_" + language + "_" + pageNumber,
                () => ServiceFactory.Create<ContentService>().GetGalleryAsync(language, pageNumber),
                policy: policy
            );
        }

        /// <summary>
        /// Image details are keyed by imageId and language only, so the same image gives one entry
        /// whichever gallery page listed it.
        /// </summary>
        public async System.Threading.Tasks.Task<GalleryImageDetail> GetImageAsync(int imageId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<GalleryImageDetail>("GetImageAsync_" + imageId + "_pt");

            return await GetGenericItemAsync(
                "GetImageAsync_" + imageId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetImageAsync(imageId, language),
                policy: policy
            );
        }

        /// <summary>
        /// The date numbers are joined without zero padding, and the underscores keep dates
        /// distinct. For example, 2021/1/11 gives "_2021_1_11_" and 2021/11/1 gives "_2021_11_1_".
        /// </summary>
        public async System.Threading.Tasks.Task<IList<AgendaEventSummary>> GetAgendaEventsByDayAsync(int year, int month, int day, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // This method has no OfflineMode branch, so it always goes through
            // GetGenericCollectionAsync with the given policy, even when the device is marked
            // offline.
            return await GetGenericCollectionAsync(
                "GetAgendaEventsByDayAsync_" + year + "_" + month + "_" + day + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetAgendaEventsByDayAsync(year, month, day, language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<AgendaEventSummary>> GetAgendaEventsFromDayAsync(int year, int month, int day, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // The offline branch uses the key built from the same year, month and day as the
            // online path. A stored result is therefore only found for exactly the starting day
            // that was requested.
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<AgendaEventSummary>>("GetAgendaEventsFromDayAsync_" + year + "_" + month + "_" + day + "_pt") ?? new List<AgendaEventSummary>();

            // The from-day and by-day keys differ only in prefix, so the same date keeps separate
            // stored lists for the two queries.
            return await GetGenericCollectionAsync(
                "GetAgendaEventsFromDayAsync_" + year + "_" + month + "_" + day + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetAgendaEventsFromDayAsync(year, month, day, language),
                policy: policy
            );
        }

        /// <summary>
        /// Event details are keyed by agendaEventId and language, with no date. An event reached
        /// from any day's list therefore maps to the same entry.
        /// </summary>
        public async System.Threading.Tasks.Task<AgendaEventDetail> GetAgendaEventAsync(int agendaEventId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<AgendaEventDetail>("GetAgendaEventAsync_" + agendaEventId + "_pt");

            return await GetGenericItemAsync(
                "GetAgendaEventAsync_" + agendaEventId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetAgendaEventAsync(agendaEventId, language),
                policy: policy
            );
        }

        /// <summary>
        /// For example, year 2024, month 2 and language "en" give the key
        /// "GetAgendaEventsDaysByMonthAsync_2024_2_en", which is one stored list of day numbers for
        /// that month.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<int>> GetAgendaEventsDaysByMonthAsync(int year, int month, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // This method does not consult OfflineManager. The result is a list of day numbers,
            // and its key holds only the year and month.
            return await GetGenericCollectionAsync(
                "GetAgendaEventsDaysByMonthAsync_" + year + "_" + month + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetAgendaEventsDaysByMonthAsync(year, month, language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<MapFilter>> GetMapFiltersAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // This method does not consult OfflineManager and always delegates to
            // GetGenericCollectionAsync with the given policy.
            return await GetGenericCollectionAsync(
                "GetMapFiltersAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetMapFiltersAsync(language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<Landmark>> GetLandmarksAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // This method does not consult OfflineManager. There is one key for the whole landmark
            // list.
            return await GetGenericCollectionAsync(
                "GetLandmarksAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetLandmarksAsync(language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<InterestPoint> GetInterestPointAsync(int interestPointId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // This is a single-item getter without an OfflineMode branch, keyed per
            // interestPointId and language as "GetInterestPointAsync_<id>_<language>".
            return await GetGenericItemAsync(
                "GetInterestPointAsync_" + interestPointId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetInterestPointAsync(interestPointId, language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<Highlight>> GetHighlightsAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<Highlight>>("GetHighlightsAsync_pt") ?? new List<Highlight>();

            return await GetGenericCollectionAsync(
                "GetHighlightsAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetHighlightsAsync(language),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<HighlightDetail> GetHighlightAsync(int highlightId, string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<HighlightDetail>("GetHighlightAsync_" + highlightId + "_pt");

            return await GetGenericItemAsync(
                "GetHighlightAsync_" + highlightId + "_" + language,
                () => ServiceFactory.Create<ContentService>().GetHighlightAsync(highlightId, language),
                policy: policy
            );
        }

        /// <summary>
        /// This getter takes no language parameter, and its key carries no suffix, so one stored
        /// list serves every call.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<SocialNetwork>> GetSocialNetworksAsync(DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // The offline and online paths use the identical key "GetSocialNetworksAsync". Unlike
            // the other getters, a stored copy found offline is therefore under the same key the
            // online path uses.
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<SocialNetwork>>("GetSocialNetworksAsync") ?? new List<SocialNetwork>();

            // The service call takes no arguments, matching the fixed key: nothing in the request
            // varies between calls.
            return await GetGenericCollectionAsync(
                "GetSocialNetworksAsync",
                () => ServiceFactory.Create<ContentService>().GetSocialNetworksAsync(),
                policy: policy
            );
        }

        public async System.Threading.Tasks.Task<IList<MenuItemServiceModel>> GetMenuAsync(string language = "pt", DataSourcePolicy policy = DataSourcePolicy.OnlineIfFails)
        {
            // With language "fr", the online path uses the key "GetMenuAsync_fr" while the offline
            // path reads "GetMenuAsync_pt". Offline callers get the Portuguese-keyed menu whatever
            // language they pass, or an empty list if none is stored.
            if (OfflineManager.Instance.OfflineMode)
                return await OfflineManager.Instance.GetObjectAsync<IList<MenuItemServiceModel>>("GetMenuAsync_pt") ?? new List<MenuItemServiceModel>();

            return await GetGenericCollectionAsync(
                "GetMenuAsync_" + language,
                () => ServiceFactory.Create<ContentService>().GetMenuAsync(language),
                policy: policy
            );
        }

    }
}
