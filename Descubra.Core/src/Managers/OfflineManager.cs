/*
 * Keeps an offline copy of the app's content. It walks the content service, saves each response as
 * JSON in a new timestamped folder under local storage, queues every file URL it finds, and
 * downloads those files. It then points a small "offline" file at the new folder and deletes the
 * older ones. Readers later call GetObjectAsync with the same key a response was saved under, and
 * GetPathToFileDownloaded to map a remote URL to its local copy; both load the current folder from
 * the pointer file when it is not yet known. Progress is published through change-notifying
 * properties at two levels, major and minor steps with percentage strings. A shared cancel flag,
 * set by CancelUpdate or by turning OfflineMode off, is checked between items, and SetupAsync
 * restores the saved mode, last update time and filename map at startup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Descubra.Core.Services;
using PCLStorage;
using FileAccess = PCLStorage.FileAccess;
using Lorvolia.SD.PCL.Core.Management;

namespace Descubra.Core.Managers
{
    using Data = Descubra.Data;

    /// <summary>
    /// Implements INotifyPropertyChanged so listeners see each progress and state change as it is
    /// set.
    /// </summary>
    public class OfflineManager : INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Set by CancelUpdate and cleared at the start of each UpdateContentAsync. The update
        /// loops read it between items, so a cancel takes effect only after the current request
        /// finishes.
        /// </summary>
        private bool isCanceled;
        /// <summary>
        /// Volatile so the double-checked lock in Instance sees a fully built object when it is
        /// read from another thread.
        /// </summary>
        private static volatile OfflineManager instance;
        private static object syncRoot = new object();
        /// <summary>
        /// URLs found while walking content, in discovery order and without duplicates; filled by
        /// the Get*Downloadable helpers and drained by GetDownloadablesAsync.
        /// </summary>
        private Queue<string> _downloadables;
        private int _currentMajorStep;
        private bool _updating;
        private int _minorSteps;
        private int _currentMinorStep;
        /// <summary>
        /// Null means no usable offline copy was found at startup.
        /// </summary>
        private DateTime? _lastUpdate;
        private bool _offlineMode;
        private string _minorPercentage;
        private string _majorPercentage;

        #endregion Private fields

        #region Properties

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock on every read, and
        /// the inner one stops two threads that both saw null from creating two instances.
        /// </summary>
        public static OfflineManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new OfflineManager();
                    }
                }
                return instance;
            }
        }
        public Queue<string> Downloadables
        {
            get { return _downloadables; }
            set { _downloadables = value; }
        }
        public ContentService ContentService { get; set; }
        /// <summary>
        /// The folder holding the current offline copy, set by SetupAsync, GetObjectAsync or a
        /// successful update.
        /// </summary>
        public IFolder OfflineFolder { get; set; }

        /// <summary>
        /// [fileFromService, filenameDownloaded]
        /// </summary>
        public Dictionary<string, string> Filenames { get; set; }
        /// <summary>
        /// Fixed at five, while UpdateContentAsync only reaches step 4, so MajorPercentage tops out
        /// at "80%".
        /// </summary>
        public int MajorSteps
        {
            get { return 5; }
        }

        public int CurrentMajorStep
        {
            get { return _currentMajorStep; }
            set
            {
                SetProperty(ref _currentMajorStep, value);
                // Truncates rather than rounds: step 1 gives 1 / 5 * 100 = 20, so "20%", and step
                // 4 gives "80%".
                MajorPercentage = MajorSteps == 0 ? "0%" : ((int) ((double) CurrentMajorStep/MajorSteps*100)) + "%";
            }
        }
        public bool Updating
        {
            get { return _updating; }
            set { SetProperty(ref _updating, value); }
        }

        public int MinorSteps
        {
            get { return _minorSteps; }
            set { SetProperty(ref _minorSteps, value); }
        }

        public int CurrentMinorStep
        {
            get { return _currentMinorStep; }
            set
            {
                SetProperty(ref _currentMinorStep, value);
                // Step 3400 of 8000 gives 42.5, truncated to "42%". The guard yields "0%" while
                // MinorSteps is still zero, before any update has set it.
                MinorPercentage = MinorSteps == 0 ? "0%" : ((int)((double)CurrentMinorStep / MinorSteps * 100)) + "%";
            }
        }

        public DateTime? LastUpdate
        {
            get { return _lastUpdate; }
            set { SetProperty(ref _lastUpdate, value); }
        }
        public bool OfflineMode
        {
            get { return _offlineMode; }
            set
            {
                // Turning offline mode off also cancels a running update. The file write below is
                // started but not awaited, so the setter returns before the value is on disk and
                // any write error is not seen here.
                SetProperty(ref _offlineMode, value);
                if (!_offlineMode)
                    CancelUpdate();
                SetOfflineModePropertyAsync(_offlineMode);
            }
        }

        public string MinorPercentage
        {
            get { return _minorPercentage; }
            set { SetProperty(ref _minorPercentage, value); }
        }

        public string MajorPercentage
        {
            get { return _majorPercentage; }
            set { SetProperty(ref _majorPercentage, value); }
        }

        #endregion Properties

        /// <summary>
        /// Each instance gets its own content service from the factory and an empty download queue.
        /// </summary>
        public OfflineManager()
        {
            ContentService = ServiceFactory.Create<ContentService>();
            Downloadables = new Queue<string>();
        }

        /// <summary>
        /// Restores state saved by earlier runs. Each part fails quietly, so a first run with
        /// nothing on disk leaves LastUpdate null and Filenames unset.
        /// </summary>
        public async System.Threading.Tasks.Task SetupAsync()
        {
            // gestão do estado da aplicação
            // The result goes straight into the field rather than through the setter, so startup
            // neither cancels anything nor rewrites the file.
            _offlineMode = await GetOfflineModePropertyAsync(); //fromFile

            // gestão dos downloadables
            try
            {
                // The "offline" pointer file holds the name of the current folder, "offline"
                // followed by a 16-digit timestamp; removing the prefix leaves the timestamp that
                // UpdateContentAsync used to name the folder.
                IFile offlineFile = await FileSystem.Current.LocalStorage.GetFileAsync("offline");
                string strDate = (await offlineFile.ReadAllTextAsync()).Replace("offline", "");
                LastUpdate = DateTime.ParseExact(strDate, "yyyyMMddHHmmssff", System.Globalization.CultureInfo.InvariantCulture);
                // The pointer text is read a second time, this time as the folder name.
                if (OfflineFolder == null)
                    OfflineFolder = await FileSystem.Current.LocalStorage.GetFolderAsync((await offlineFile.ReadAllTextAsync()));
            }
            catch (Exception)
            {
                // A missing pointer file, a timestamp that does not parse or a missing folder all
                // end here.
                LastUpdate = null;
            }

            try
            {
                // If OfflineFolder is still null, the call below throws and the catch swallows it,
                // leaving Filenames null until GetObjectAsync tries again.
                if (Filenames == null)
                {
                    IFile fileNamesFile = await OfflineFolder.GetFileAsync("filenames");
                    var content = (await fileNamesFile.ReadAllTextAsync());
                    Filenames = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                }
            }
            catch (Exception)
            {
                //didn't have offline?
            }
        }
        /// <summary>
        /// Runs one full refresh and returns true only when the new folder has become current.
        /// Content goes into a fresh timestamped folder, so the copy in use is untouched until the
        /// end; on cancel or a failed download the pointer file is not rewritten and the previous
        /// copy stays current.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> UpdateContentAsync()
        {
            isCanceled = false;
            Updating = true;
            // The same timestamp names the folder and becomes LastUpdate, which is how SetupAsync
            // later recovers LastUpdate by parsing the folder name.
            DateTime currentTime = DateTime.Now;            
            string updateFolderName = "offline" + currentTime.ToString("yyyyMMddHHmmssff");
            IFolder updateFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(updateFolderName, CreationCollisionOption.OpenIfExists);
            // Minor progress for the language pass runs on a fixed scale of 8000;
            // UpdateContentByLanguageAsync moves CurrentMinorStep through fixed bands of it.
            MinorSteps = 8000;
            CurrentMajorStep = 1;
            // The menu is fetched for "pt" only and saved under the key "GetMenuAsync_pt".
            var menu = await ContentService.GetMenuAsync("pt");
            await UpdateObjectAsync(menu, "GetMenuAsync_pt", updateFolder);          
            
            var socialNetworks = await ContentService.GetSocialNetworksAsync();
            await UpdateObjectAsync(socialNetworks, "GetSocialNetworksAsync", updateFolder);
            
            bool ptCompleted = await UpdateContentByLanguageAsync("pt", updateFolder);
            // The language pass returns false only after seeing a cancel, and CancelUpdate has
            // already cleared Updating by then.
            if (!ptCompleted) return false;
            // Steps 2 to 4 are set back to back, so downloads run while step 4 shows "80%".
            CurrentMajorStep = 2;

            CurrentMajorStep = 3;
            CurrentMajorStep = 4;

            // Downloads every queued URL into the same folder and writes the "filenames" map next
            // to the JSON files.
            bool downloaded = await GetDownloadablesAsync(updateFolder);
            if (!downloaded)
            {
                Updating = false;
                return false;
            }
            #region OK DataFiles -> Now Set Current

            // Rewriting the pointer is what makes the new copy current; it happens only after
            // every JSON file and download is on disk.
            IFile offlineNewDatesFile = await FileSystem.Current.LocalStorage.CreateFileAsync("offline",
                CreationCollisionOption.OpenIfExists);
            await offlineNewDatesFile.WriteAllTextAsync(updateFolderName);
            OfflineFolder = updateFolder;
            // Cleared so the next GetObjectAsync reloads the map from the new folder instead of
            // using names from the old one.
            Filenames = null;
            #region Delete old downloads

            // Every other folder in local storage is deleted, including partial folders left by
            // cancelled updates, not only the previous copy.
            IList<IFolder> folders = await FileSystem.Current.LocalStorage.GetFoldersAsync();
            foreach (var folder in folders.Where(f => f.Name != updateFolderName))
            {
                await folder.DeleteAsync();
            }

            #endregion

            #endregion

            Updating = false;
            LastUpdate = currentTime;
            return true;
        }

        /// <summary>
        /// Walks all content for one language, saving each response as JSON under a key built from
        /// the service method name and its arguments, and queuing file URLs from descriptions and
        /// image lists. Progress bands on the 8000 scale: 0 to 400 county, 800 to 3000 parishes and
        /// their places, 3200 information, 3400 to 4800 gallery, 5000 to 6000 agenda, 6000 to 8000
        /// highlights. Returns false only when a cancel is seen.
        /// </summary>
        private async Task<bool> UpdateContentByLanguageAsync(string language, IFolder updateFolder)
        {
            CurrentMinorStep = 0;

            
            var county = await ContentService.GetCountyAsync(language);
            if (county != null)
            {
                GetRichTextDownloadables(county.History);
                GetRichTextDownloadables(county.Characterization);
                CurrentMinorStep = 200;
                if (isCanceled) return false;
                // Saved under "GetCountAsync_" plus the language; readers must ask GetObjectAsync
                // for this exact key.
                await UpdateObjectAsync(county, "GetCountAsync_" + language, updateFolder);
            }
            CurrentMinorStep = 400;
            if (isCanceled) return false;
            
            var parishes = await ContentService.GetParishesAsync(language);
            if (isCanceled) return false;
            CurrentMinorStep = 800;
            // Upper end of the parish band; the loop below spreads 2200 steps between 800 and
            // 3000.
            int nextMinorStep = 3000;
            if (parishes != null)
            {
                int parishesStep = 0;
                // The division is done on integers before Math.Ceiling, so the share is already
                // truncated: 3 parishes give 2200 / 3 = 733.
                if (parishes.Count > 0)
                    parishesStep =
                        (int)
                            Math.Ceiling((double) ((nextMinorStep - CurrentMinorStep)/(parishes.Count)));

                // Lists fetched with 0 as the first argument are saved once per language, under
                // keys containing "_0_", before the per-parish lists.
                var eateries = await ContentService.GetEateriesAsync(0, language);
                await UpdateObjectAsync(eateries, "GetEateriesAsync_0_" + language, updateFolder);
                var inns = await ContentService.GetInnsAsync(0, language);
                await UpdateObjectAsync(inns, "GetInnsAsync_0_" + language, updateFolder);
                var activities = await ContentService.GetActivitiesAsync(0, language);
                await UpdateObjectAsync(activities, "GetActivitiesAsync_0_" + language, updateFolder);
                var shopping = await ContentService.GetShoppingAsync(0, language);
                await UpdateObjectAsync(shopping, "GetShoppingAsync_0_" + language, updateFolder);
    
                // For each parish, its detail is saved first. Then for each of four categories,
                // every item's detail is saved with its files queued, and the category list itself
                // is saved last.
                foreach (var parish in parishes)
                {
                    var parishDetail = await ContentService.GetParishAsync(parish.Id, language);
                    if (parishDetail != null)
                    {
                        GetRichTextDownloadables(parishDetail.Description);
                        await UpdateObjectAsync(parishDetail, "GetParishAsync_" + parish.Id + "_" + language,
                            updateFolder);
                    }
                   
                    eateries = await ContentService.GetEateriesAsync(parish.Id, language);
                    if (eateries != null)
                    {
                        int eateriesStep = 0;
                        // Each of the four categories gets a quarter of the parish share, split across its
                        // items. With a 550 share and 5 eateries: 137 / 5 = 27 per eatery.
                        if (eateries.Count > 0)
                            eateriesStep =
                                (int)
                                    Math.Ceiling((double) ((parishesStep/4)/(eateries.Count)));
                        foreach (var eatery in eateries)
                        {
                            var eateryDetail = await ContentService.GetEateryAsync(parish.Id, eatery.Id, language);
                            if (eateryDetail != null)
                            {
                                GetRichTextDownloadables(eateryDetail.Description);
                                GetImagesDownloadables(eateryDetail.Images);
                                await UpdateObjectAsync(eateryDetail,
                                    "GetEateryAsync_" + parish.Id + "_" + eatery.Id + "_" + language, updateFolder);
                            }
                            // Added even when the detail call returned null, so progress still
                            // advances once per item.
                            CurrentMinorStep += eateriesStep;
                            if (isCanceled) return false;
                        }
                        // The per-parish list is written after its details, so a cancel partway
                        // through a category leaves no list file for that parish in the new
                        // folder.
                        await UpdateObjectAsync(eateries, "GetEateriesAsync_" + parish.Id + "_" + language, updateFolder);
                    }

                    inns = await ContentService.GetInnsAsync(parish.Id, language);
                    if (inns != null)
                    {
                        int innsStep = 0;
                        // Same quarter share as the eateries: with the 733 share above and 2 inns,
                        // 183 / 2 = 91 per inn.
                        if (inns.Count > 0)
                            innsStep =
                                (int) Math.Ceiling((double) ((parishesStep/4)/inns.Count));
                        foreach (var inn in inns)
                        {
                            var innDetail = await ContentService.GetInnAsync(parish.Id, inn.Id, language);
                            if (innDetail != null)
                            {
                                GetRichTextDownloadables(innDetail.Description);
                                GetImagesDownloadables(innDetail.Images);
                                await UpdateObjectAsync(innDetail, "GetInnAsync_" + parish.Id + "_" + inn.Id + "_" + language,
                                    updateFolder);
                            }
                            CurrentMinorStep += innsStep;
                            if (isCanceled) return false;
                        }
                        await UpdateObjectAsync(inns, "GetInnsAsync_" + parish.Id + "_" + language, updateFolder);
                    }
                    activities = await ContentService.GetActivitiesAsync(parish.Id, language);
                    if (activities != null)
                    {
                        int activitiesStep = 0;
                        if (activities.Count > 0)
                            activitiesStep =
                                (int) Math.Ceiling((double) ((parishesStep/4)/activities.Count));
                        foreach (var activity in activities)
                        {
                            var activityDetail = await ContentService.GetActivityAsync(parish.Id, activity.Id, language);
                            if (activityDetail != null)
                            {
                                GetRichTextDownloadables(activityDetail.Description);
                                GetImagesDownloadables(activityDetail.Images);
                                await UpdateObjectAsync(activityDetail,
                                    "GetActivityAsync_" + parish.Id + "_" + activity.Id + "_" + language, updateFolder);
                            }
                            CurrentMinorStep += activitiesStep;
                            if (isCanceled) return false;
                        }
                        await UpdateObjectAsync(activities, "GetActivitiesAsync_" + parish.Id + "_" + language,
                            updateFolder);
                    }
                    shopping = await ContentService.GetShoppingAsync(parish.Id, language);
                    if (shopping != null)
                    {
                        int shoppingStep = 0;
                        if (shopping.Count > 0)
                            shoppingStep =
                                (int) Math.Ceiling((double) ((parishesStep/4)/shopping.Count));
                        foreach (var shop in shopping)
                        {
                            var shopDetail = await ContentService.GetShopAsync(parish.Id, shop.Id, language);
                            if (shopDetail != null)
                            {
                                GetRichTextDownloadables(shopDetail.Description);
                                GetImagesDownloadables(shopDetail.Images);
                                await UpdateObjectAsync(shopDetail,
                                    "GetShopAsync_" + parish.Id + "_" + shop.Id + "_" + language, updateFolder);
                            }
                            CurrentMinorStep += shoppingStep;
                            if (isCanceled) return false;
                        }
                        await UpdateObjectAsync(shopping, "GetShoppingAsync_" + parish.Id + "_" + language, updateFolder);
                    }
                }
                // The parish list is saved only after every parish has finished, under
                // "GetParishesAsync_" plus the language.
                await UpdateObjectAsync(parishes, "GetParishesAsync_" + language, updateFolder);
            }
            // Snaps to 3000 to absorb the steps lost to truncation, and also covers the case where
            // parishes was null.
            CurrentMinorStep = nextMinorStep;
            if (isCanceled) return false;
            
            var information = await ContentService.GetInformationAsync(language);
            if (information != null)
            {
                // Only reached when information was returned; otherwise progress jumps from 3000
                // to 3400 below.
                CurrentMinorStep = 3200;
                if (isCanceled) return false;
                GetRichTextDownloadables(information.Description);
                await UpdateObjectAsync(information, "GetInformationAsync_" + language, updateFolder);
            }
            if (isCanceled) return false;
            CurrentMinorStep = 3400;
            nextMinorStep = 4800;
            // Only page 1 of the gallery is fetched and saved, under "GetGalleryAsync_" plus the
            // language plus "_1".
            var gallery = await ContentService.GetGalleryAsync(language, 1);
            if (gallery != null)
            {
                if (gallery.Images != null)
                {
                    int imagesStep = 0;
                    // 1400 steps are spread over the images: 10 images give 140 each, ending at
                    // 4800.
                    if (gallery.Images.Count > 0)
                        imagesStep =
                            (int)
                                Math.Ceiling((double) ((nextMinorStep - CurrentMinorStep)/(gallery.Images.Count)));
                    foreach (var image in gallery.Images)
                    {
                        // The thumbnail URL from the list is queued, along with the detail's
                        // image, extra images, audio file and description files;
                        // GetFileDownloadable drops duplicates.
                        GetFileDownloadable(image.Image);
                        var imageDetail = await ContentService.GetImageAsync(image.Id, language);
                        if (imageDetail != null)
                        {
                            GetRichTextDownloadables(imageDetail.Description);
                            GetImagesDownloadables(imageDetail.Images);
                            GetFileDownloadable(imageDetail.Image);
                            GetFileDownloadable(imageDetail.AudioFile);
                            await UpdateObjectAsync(imageDetail, "GetImageAsync_" + imageDetail.Id + "_" + language,
                                updateFolder);
                        }
                        CurrentMinorStep += imagesStep;
                        if (isCanceled) return false;
                    }
                }
                CurrentMinorStep = nextMinorStep;
                if (isCanceled) return false;
                await UpdateObjectAsync(gallery, "GetGalleryAsync_" + language + "_1", updateFolder);
            }
            CurrentMinorStep = 5000;
            nextMinorStep = 6000;
            // The agenda is fetched from today's date, so its key carries the day the update ran.
            // Readers must build the key from the same values without zero padding: month 3
            // appears as "_3_", not "_03_".
            DateTime now = DateTime.Now;
            int selectedMonth = now.Month;
            int selectedYear = now.Year;
            int selectedDay = now.Day;
            var agendaEvents =
                await
                    ContentService.GetAgendaEventsFromDayAsync(selectedYear, selectedMonth, selectedDay,
                        language);
            if (agendaEvents != null)
            {
                int agendaEventsStep = 0;
                // 1000 steps are spread over the events: 3 events give 333 each and reach 5999,
                // then the value is set to 6000 after the loop.
                if (agendaEvents.Count > 0)
                    agendaEventsStep =
                        (int) Math.Ceiling((double) ((nextMinorStep - CurrentMinorStep)/(agendaEvents.Count)));

                foreach (var agendaEvent in agendaEvents)
                {
                    var agendaEventDetail = await ContentService.GetAgendaEventAsync(agendaEvent.Id, language);
                    if (agendaEventDetail != null)
                    {
                        GetRichTextDownloadables(agendaEventDetail.Description);
                        GetImagesDownloadables(agendaEventDetail.Images);
                        await UpdateObjectAsync(agendaEventDetail,
                            "GetAgendaEventAsync_" + agendaEventDetail.Id + "_" + language, updateFolder);
                    }
                    CurrentMinorStep += agendaEventsStep;
                    if (isCanceled) return false;
                }
                CurrentMinorStep = nextMinorStep;
                await UpdateObjectAsync(agendaEvents,
                    "GetAgendaEventsFromDayAsync_" + selectedYear + "_" + selectedMonth + "_" +
                    selectedDay + "_" +
                    language, updateFolder);
            }
            CurrentMinorStep = 6000;
            nextMinorStep = 8000;
            var highlights = await ContentService.GetHighlightsAsync(language);
            if (highlights != null)
            {
                int highlightsStep = 0;
                // 2000 steps are spread over the highlights: 7 give 285 each, so 1995 are added
                // and the jump to 8000 after the loop fills in the rest.
                if (highlights.Count > 0)
                    highlightsStep =
                        (int) Math.Ceiling((double) ((nextMinorStep - CurrentMinorStep)/(highlights.Count)));
                foreach (var highlight in highlights)
                {
                    var highlightDetail = await ContentService.GetHighlightAsync(highlight.Id, language);
                    if (highlightDetail != null)
                    {
                        GetFileDownloadable(highlightDetail.Image);
                        GetRichTextDownloadables(highlightDetail.Description);
                        await UpdateObjectAsync(highlightDetail, "GetHighlightAsync_" + highlight.Id + "_" + language,
                            updateFolder);
                    }
                    CurrentMinorStep += highlightsStep;
                    if (isCanceled) return false;
                }
                CurrentMinorStep = nextMinorStep;
                await UpdateObjectAsync(highlights, "GetHighlightsAsync_" + language, updateFolder);
            }

            // Ends the language pass at the full scale even when highlights was null.
            CurrentMinorStep = 8000;
            return true;
        }

        /// <summary>
        /// Serializes any value with Json.NET, null included as the text null, and replaces any
        /// file of the same name, so a key written twice in one update keeps the last write.
        /// </summary>
        private async Task UpdateObjectAsync<T>(T obj, string filename, IFolder updateFolder)
        {
            IFile newFile = await updateFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            await newFile.WriteAllTextAsync(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }

        /// <summary>
        /// Reads a saved response back by the key it was written under. The current folder and the
        /// filename map are loaded on first use from the pointer file. Any failure along the way,
        /// including a missing key file or no offline copy at all, returns default(T), which is
        /// null for reference types.
        /// </summary>
        public async Task<T> GetObjectAsync<T>(string filename)
        {
            try
            {
                if (OfflineFolder == null)
                {
                    IFile offlineFile = await FileSystem.Current.LocalStorage.GetFileAsync("offline");
                    OfflineFolder = await (FileSystem.Current.LocalStorage.GetFolderAsync((await offlineFile.ReadAllTextAsync())));
                }
                if (Filenames == null)
                {
                    IFile fileNamesFile = await OfflineFolder.GetFileAsync("filenames");
                    var content = (await fileNamesFile.ReadAllTextAsync());
                    Filenames = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                }
                IFile objectFile = await OfflineFolder.GetFileAsync(filename);
                var objectJson = await objectFile.ReadAllTextAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(objectJson);
            }
            catch (Exception)
            { 
                return default(T);
            }
        }

        /// <summary>
        /// Only image nodes directly under a Paragraph or Title node are collected, and
        /// deeper nesting is not walked. An image node's Value is expected to be a JObject with a
        /// "Source" entry.
        /// </summary>
        private void GetRichTextDownloadables(List<Data.Domain.RichTextNode> richTextNodes)
        {
            if (richTextNodes != null)
            {
                foreach (var node in richTextNodes)
                {
                    if (node.NodeType == Data.Domain.RichTextNodeType.Paragraph ||
                        node.NodeType == Data.Domain.RichTextNodeType.Title)
                    {
                        foreach (var child in node.Children)
                        {
                            if (child.NodeType == Data.Domain.RichTextNodeType.Image)
                            {
                                var image = child.Value as Newtonsoft.Json.Linq.JObject;
                                var fileToDownload = image["Source"].ToString();
                                GetFileDownloadable(fileToDownload);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues each entry of an image URL list; a null list is ignored.
        /// </summary>
        private void GetImagesDownloadables(List<string> images)
        {
            if (images != null)
            {
                foreach (var file in images)
                {
                    GetFileDownloadable(file);
                }
            }
        }

        /// <summary>
        /// Every queued URL passes through here. Blank strings are skipped, and the Contains check
        /// scans the queue, so each URL is queued once per update.
        /// </summary>
        private void GetFileDownloadable(string file)
        {
            if (!string.IsNullOrWhiteSpace(file) && !Downloadables.Contains(file))
            {
                Downloadables.Enqueue(file);
            }
        }

        /// <summary>
        /// Drains the queue into the update folder, naming each local file "file" plus a counter,
        /// and records each remote URL against its local name in a map saved as "filenames".
        /// Returns false on a cancel or on the first failed download, and the queue then keeps any
        /// URLs not yet taken.
        /// </summary>
        private async Task<bool> GetDownloadablesAsync(IFolder updateFolder)
        {
            int downloadablesCounter = 0;
            var filenames = new Dictionary<string, string>();

            using (var httpClient = new System.Net.Http.HttpClient())
            {
                try
                {
                    // Progress is rescaled to the file count: 3 files give MinorSteps 4 and
                    // CurrentMinorStep 1, then 2, 3 and 4 as each file starts, so the last file
                    // shows 100%. With an empty queue the values left by the language pass stay as
                    // they are.
                    if (Downloadables.Count > 0)
                    {
                        MinorSteps = Downloadables.Count + 1;
                        CurrentMinorStep = 1;
                    }

                    while (Downloadables.Count > 0)
                    {
                        CurrentMinorStep++;
                        if (isCanceled)
                        {
                            return false;
                        }
                        var filename = (Downloadables.Dequeue());
                        var filenameWithQueryString = filename;
                        // Only these lowercase extensions get the width query. The map key is the
                        // URL without it, so lookups use the URL as it appeared in the content.
                        if (filename.EndsWith(".jpg") || filename.EndsWith(".jpeg") || filename.EndsWith(".png"))
                        {
                            filenameWithQueryString += "?width=" + Data.Constants.IMAGES_WIDTH;
                        }
                        // HttpClient.GetStreamAsync throws for a non-success status, and that
                        // lands in the catch below.
                        using (var response = await httpClient.GetStreamAsync(filenameWithQueryString))
                        {
                            // GenerateUniqueName may change the name if it already exists, so the
                            // name actually created is what goes into the map.
                            var newFile = await updateFolder.CreateFileAsync("file" + downloadablesCounter++,
                                CreationCollisionOption.GenerateUniqueName);
                            using (var destiny = await newFile.OpenAsync(FileAccess.ReadAndWrite))
                            {
                                await response.CopyToAsync(destiny);
                            }
                            filenames[filename] = newFile.Name;
                        }
                    }
                }
                catch (Exception)
                {
                    // A file that fails stops the update, so the previous copy stays in use.
                    return false;
                }
            }

            // With nothing downloaded, no "filenames" file is written in the new folder.
            if (filenames.Count > 0)
            {
                var newJsonFile = await updateFolder.CreateFileAsync("filenames", CreationCollisionOption.ReplaceExisting);
                await newJsonFile.WriteAllTextAsync(Newtonsoft.Json.JsonConvert.SerializeObject(filenames));
            }

            return true;
        }

        /// <summary>
        /// Maps a remote URL to its downloaded copy as a path relative to local storage: the folder
        /// name, a slash, then the local name, such as the current folder followed by "/file3".
        /// Returns an empty string for blank input or a URL not in the map, which is also the
        /// result before the map has been loaded.
        /// </summary>
        public string GetPathToFileDownloaded(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                return string.Empty;
            }
            if (Filenames == null || !Filenames.ContainsKey(file))
            {
                return string.Empty;
            }
            return OfflineFolder.Name + "/" + Filenames[file];
        }

        #region INotifyPropertyChanged Implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by object.Equals, and
        /// returns whether it changed. CallerMemberName supplies the calling property's name.
        /// </summary>
        public bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);

            return true;
        }

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copied to a local first, so a handler removed on another thread between the check
            // and the call cannot turn into a null call.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Implementation

        /// <summary>
        /// Only sets the flag; the running update notices it at its next check and returns false,
        /// leaving the previous offline copy current.
        /// </summary>
        public void CancelUpdate()
        {
            isCanceled = true;
            Updating = false;
        }

        /// <summary>
        /// Stores the flag as its bool.ToString text, "True" or "False", in the "offlineMode" file
        /// in local storage.
        /// </summary>
        public async System.Threading.Tasks.Task SetOfflineModePropertyAsync(bool value)
        {
            IFile newFile = await PCLStorage.FileSystem.Current.LocalStorage.CreateFileAsync("offlineMode",
                CreationCollisionOption.OpenIfExists);
            await newFile.WriteAllTextAsync(value.ToString());
        }

        /// <summary>
        /// Creates the file on first run and seeds it with "False"; after that, only the exact text
        /// "True" reads as true.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GetOfflineModePropertyAsync()
        {
            IFile offlineModeFile = await PCLStorage.FileSystem.Current.LocalStorage.CreateFileAsync("offlineMode",
                CreationCollisionOption.OpenIfExists);
            var content = await offlineModeFile.ReadAllTextAsync();
            if (string.IsNullOrWhiteSpace(content))
            {
                await offlineModeFile.WriteAllTextAsync(false.ToString());
                return false;
            }
            else
            {
                return content == "True" ? true : false;
            }
        }
    }
}
