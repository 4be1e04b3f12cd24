// The libraries as their callers use them (JOBS.md 22-25, 28), against the content server stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Descubra.Core;
using Descubra.Core.Data;
using Descubra.Core.Helpers;
using Descubra.Core.Managers;
using Descubra.Core.Services;
using Descubra.Data;
using Descubra.Data.Domain;
using Descubra.Data.Resources;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.PCL.Utils.Web;
using Lorvolia.SD.Win8.Data.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Descubra.Tests
{
	public class CoreTests : TestEnvironment
	{
		/// <summary>
		/// Builds the address of a file on the content server.
		/// </summary>
		static string F(string name) => "http://content-api.example/files/" + name;
		/// <summary>
		/// Today's date, read once; the served agenda dates are checked relative to it.
		/// </summary>
		static readonly DateTime T = DateTime.Today;

		/// <summary>
		/// Rewrites the stored JSON copy for a key, kept in Home as storage_ plus the key. A later
		/// read then shows whether the copy or the server answered.
		/// </summary>
		void Edit(string key, Action<JObject> edit)
		{
			var p = Path.Combine(Home, "storage_" + key);
			var j = JObject.Parse(File.ReadAllText(p));
			edit(j);
			File.WriteAllText(p, j.ToString());
		}

		[Fact]
		public async Task DataManagerStoresWhatItFetches()
		{
			var dm = DataManagerFactory.Create<ContentDataManager>();
			Assert.Equal("Teldalia", (await dm.GetCountyAsync()).Title);
			Assert.Equal(3, (await dm.GetParishesAsync()).Count);
			// Stored copies are named by the fetching method and a language suffix.
			Assert.True(File.Exists(Path.Combine(Home, "storage_GetParishesAsync_pt")));
			// The fetcher's result is stored under "k". The second call has no fetcher and reads
			// the stored list back.
			Assert.Equal(new[] { 1, 2 }, await dm.GetGenericCollectionAsync("k", () => Task.FromResult<IList<int>>(new[] { 1, 2 })));
			Assert.Equal(new[] { 1, 2 }, await dm.GetGenericCollectionAsync<int>("k"));
		}

		[Fact]
		public async Task FreshCopyIsReadStaleCopyIsFetchedAgainWhenOnline()
		{
			var dm = new ContentDataManager();
			await dm.GetCountyAsync();
			await dm.GetParishesAsync();
			// The county's key is written as the store names it, "GetCountAsync_pt".
			Edit("GetCountAsync_pt", j => j["Content"]["Title"] = "X");
			Edit("GetParishesAsync_pt", j => j["ListContent"][0]["Title"] = "X");
			// A fresh copy is read without fetching, so the edits show.
			Assert.Equal("X", (await dm.GetCountyAsync()).Title);
			Assert.Equal("X", (await dm.GetParishesAsync())[0].Title);
			// Dating both copies 16 minutes back makes them stale.
			Edit("GetCountAsync_pt", j => j["UpdateDateTime"] = DateTime.Now.AddMinutes(-16));
			Edit("GetParishesAsync_pt", j => j["UpdateDateTime"] = DateTime.Now.AddMinutes(-16));
			// While forced offline, the stale copy is still served.
			ConnectivityHelper.ConnectedToInternet = false;
			Assert.Equal("X", (await dm.GetCountyAsync()).Title);
			// Null lifts the override, and the stale copies are fetched again, replacing the
			// edited titles.
			ConnectivityHelper.ConnectedToInternet = null;
			Assert.Equal("Teldalia", (await dm.GetCountyAsync()).Title);
			Assert.Equal("Vale Sereno", (await dm.GetParishesAsync())[0].Title);
		}

		[Fact]
		public async Task DatabaseOnlyReadsStorageWebApiOnlyFetches()
		{
			var dm = new ContentDataManager();
			// With nothing stored, DatabaseOnly gives a county with a null title and an empty
			// list, and writes no file.
			Assert.Null((await dm.GetCountyAsync(policy: DataSourcePolicy.DatabaseOnly)).Title);
			Assert.Empty(await dm.GetParishesAsync(policy: DataSourcePolicy.DatabaseOnly));
			Assert.Empty(Directory.GetFiles(Home, "storage_*"));
			await dm.GetCountyAsync();
			Edit("GetCountAsync_pt", j => j["Content"]["Title"] = "X");
			Assert.Equal("X", (await dm.GetCountyAsync(policy: DataSourcePolicy.DatabaseOnly)).Title);
			// WebApiOnly ignores the edited copy.
			Assert.Equal("Teldalia", (await dm.GetCountyAsync(policy: DataSourcePolicy.WebApiOnly)).Title);
		}

		[Fact]
		public async Task CancellationGivesDefaults()
		{
			var dm = new ContentDataManager();
			await dm.GetGenericItemAsync("n", () => Task.FromResult(5));
			var cancelled = new CancellationToken(true);
			// A cancelled token gives the default 0: neither the stored 5 nor the fetched 6.
			Assert.Equal(0, await dm.GetGenericItemAsync("n", () => Task.FromResult(6), cancelled));
			Assert.Empty(await dm.GetGenericCollectionAsync("l", () => Task.FromResult<IList<int>>(new[] { 1 }), cancelled));
			// Even reading the stored "n" as a collection gives an empty result when cancelled.
			Assert.Empty(await dm.GetGenericCollectionAsync<int>("n", cancelled));
			var cts = new CancellationTokenSource();
			// A fetch that cancels itself yields null.
			Assert.Null(await dm.GetGenericItemAsync("m", () => { cts.Cancel(); return Task.FromCanceled<string>(cts.Token); }, cts.Token));
			// Only "n" was stored; none of the cancelled calls wrote a file.
			Assert.Equal(new[] { "storage_n" }, Directory.GetFiles(Home).Select(Path.GetFileName));
		}

		[Fact]
		public async Task ContentServiceAnswersEveryRouteInTheAskedLanguage()
		{
			var s = ServiceFactory.Create<ContentService>();
			// A call with no language gets Portuguese.
			Assert.Equal("Informações úteis", (await s.GetInformationAsync()).Title);
			Assert.Equal("Useful information", (await s.GetInformationAsync("en")).Title);
			Assert.Equal("Horse riding", (await s.GetActivityAsync(1, 31, "en")).Name);
			Assert.Equal("Teldalia", (await s.GetCountyAsync()).Title);
			Assert.Equal(3, (await s.GetParishesAsync()).Count);
			Assert.Equal("Vale Sereno", (await s.GetParishAsync(1)).Title);
			// Parish 0 stands for all parishes (three eateries), while parish 1 has only eatery
			// 11.
			Assert.Equal(3, (await s.GetEateriesAsync(0)).Count);
			Assert.Equal(new[] { 11 }, (await s.GetEateriesAsync(1)).Select(e => e.Id));
			var e13 = await s.GetEateryAsync(3, 13);
			// Eatery 13 has no phone, e-mail or site.
			Assert.Null(e13.Phone ?? e13.Email ?? e13.SiteUrl);
			Assert.NotEmpty(await s.GetInnsAsync(0));
			Assert.Equal(21, (await s.GetInnAsync(2, 21)).Id);
			Assert.NotEmpty(await s.GetActivitiesAsync(0));
			Assert.NotEmpty(await s.GetShoppingAsync(0));
			Assert.Equal(41, (await s.GetShopAsync(1, 41)).Id);
			Assert.Equal(4, (await s.GetGalleryAsync()).Images.Count);
			// With 3 as the second argument, the gallery holds a single image.
			Assert.Single((await s.GetGalleryAsync("pt", 3)).Images);
			Assert.Equal(F("g51.mp3"), (await s.GetImageAsync(51)).AudioFile);
			Assert.Contains(61, (await s.GetAgendaEventsByDayAsync(T.Year, T.Month, T.Day)).Select(e => e.Id));
			// From today on, the agenda holds events 61 to 64, in that order.
			Assert.Equal(new[] { 61, 62, 63, 64 }, (await s.GetAgendaEventsFromDayAsync(T.Year, T.Month, T.Day)).Select(e => e.Id));
			Assert.Equal(3, (await s.GetAgendaEventAsync(62)).EventSchedule.Count);
			Assert.Contains(T.Day, await s.GetAgendaEventsDaysByMonthAsync(T.Year, T.Month));
			Assert.Equal(3, (await s.GetMapFiltersAsync()).Count);
			Assert.NotEmpty(await s.GetLandmarksAsync());
			Assert.Equal(81, (await s.GetInterestPointAsync(81)).Id);
			Assert.Equal(3, (await s.GetSponsorsAsync()).Count);
			Assert.Equal(3, (await s.GetHighlightsAsync()).Count);
			Assert.Equal(62, (await s.GetHighlightAsync(72)).RelatedId);
			Assert.Equal(2, (await s.GetSocialNetworksAsync()).Count);
			Assert.Equal(MenuItemType.Shopping, (await s.GetMenuAsync())[0].Type);
			// A network failure reaches the caller as itself.
			var proxy = HttpClient.DefaultProxy;
			// A proxy on a closed port makes every request fail. DefaultProxy applies to the whole
			// process, so it is restored in finally.
			HttpClient.DefaultProxy = new WebProxy(ClosedPortUrl());
			try { await Assert.ThrowsAsync<HttpRequestException>(() => s.GetCountyAsync()); }
			finally { HttpClient.DefaultProxy = proxy; }
		}

		[Fact]
		public async Task SearchGivesResultsOfEachKind()
		{
			var s = new ContentService();
			// "castelo" matches more than three node types.
			Assert.True((await s.SearchAsync("castelo")).Select(r => r.NodeType).Distinct().Count() > 3);
			Assert.Contains(await s.SearchAsync("festival"), r => r.NodeType == NodeType.AgendaEvent && r.Id == 62);
			// An empty query gives no results.
			Assert.Empty(await s.SearchAsync(""));
			Assert.Equal(new[] { NodeType.Parish }, (await s.SearchParishesAsync("vale")).Select(r => r.NodeType).Distinct());
			Assert.Equal(new[] { 11 }, (await s.SearchParishEateriesAsync(1, "castelo")).Select(r => r.Id));
			Assert.All(await s.SearchParishInnsAsync(0, "quinta"), r => Assert.Equal(NodeType.Inn, r.NodeType));
		}

		[Fact]
		public async Task OfflineUpdateDownloadsMapsSwitchesAndServesReads()
		{
			var o = OfflineManager.Instance;
			var major = new List<string>();
			var minor = new List<string>();
			// Records each percentage as it changes.
			PropertyChangedEventHandler h = (_, e) =>
			{
				if (e.PropertyName == "MajorPercentage") major.Add(o.MajorPercentage);
				if (e.PropertyName == "MinorPercentage") minor.Add(o.MinorPercentage);
			};
			o.PropertyChanged += h;
			// OfflineManager.Instance is shared, so the handler is removed in finally.
			try { Assert.True(await o.UpdateContentAsync()); }
			finally { o.PropertyChanged -= h; }
			// The major percentage changes four times, by 20 each time, ending at 80%.
			Assert.Equal(new[] { "20%", "40%", "60%", "80%" }, major);
			// The minor percentage reaches 100% exactly twice.
			Assert.Equal(2, minor.Count(m => m == "100%"));
			Assert.False(o.Updating);
			Assert.NotNull(o.LastUpdate);
			// Home's "offline" file names the current copy's folder, which is the only folder in
			// Home.
			Assert.Equal(o.OfflineFolder.Name, File.ReadAllText(Path.Combine(Home, "offline")));
			Assert.Equal(new[] { o.OfflineFolder.Name }, Directory.GetDirectories(Home).Select(Path.GetFileName));
			o.OfflineMode = true;
			var dm = new ContentDataManager();
			Assert.Equal("Teldalia", (await dm.GetCountyAsync()).Title);
			Assert.Equal(2, (await dm.GetMenuAsync()).Count);
			Assert.Equal(3, (await dm.GetEateriesAsync(0)).Count);
			Assert.Equal(4, (await dm.GetGalleryAsync()).Images.Count);
			Assert.Equal(4, (await dm.GetAgendaEventsFromDayAsync(T.Year, T.Month, T.Day)).Count);
			Assert.Equal(62, (await dm.GetHighlightAsync(72)).RelatedId);
			// No storage_ file is written, so these reads were all served from the offline copy.
			Assert.Empty(Directory.GetFiles(Home, "storage_*"));
			// The first offline read loaded the file map.
			var path = o.GetPathToFileDownloaded(F("p1.jpg"));
			// A downloaded file is looked up by its address and given as a path relative to Home,
			// inside the copy's folder.
			Assert.StartsWith(o.OfflineFolder.Name + "/file", path);
			Assert.NotEmpty(File.ReadAllBytes(Path.Combine(Home, path)));
			// An address that was never downloaded gives "".
			Assert.Equal("", o.GetPathToFileDownloaded(F("none.jpg")));
		}

		[Fact]
		public async Task CancelledUpdateLeavesThePreviousCopyInUse()
		{
			var o = OfflineManager.Instance;
			Assert.True(await o.UpdateContentAsync());
			var folder = o.OfflineFolder.Name;
			// Cancels once the minor step passes 3000, partway through the update.
			PropertyChangedEventHandler h = (_, e) => { if (e.PropertyName == "CurrentMinorStep" && o.CurrentMinorStep > 3000) o.CancelUpdate(); };
			o.PropertyChanged += h;
			try { Assert.False(await o.UpdateContentAsync()); }
			finally { o.PropertyChanged -= h; }
			// The abandoned folder stays beside the previous copy, while the "offline" file and
			// OfflineFolder still name the previous one.
			Assert.Equal(2, Directory.GetDirectories(Home).Length);
			Assert.Equal(folder, File.ReadAllText(Path.Combine(Home, "offline")));
			Assert.Equal(folder, o.OfflineFolder.Name);
			// A file that cannot be downloaded fails the update the same way.
			h = (_, e) => { if (e.PropertyName == "CurrentMajorStep" && o.CurrentMajorStep == 4) o.Downloadables.Enqueue(F("none.jpg")); };
			o.PropertyChanged += h;
			try { Assert.False(await o.UpdateContentAsync()); }
			finally { o.PropertyChanged -= h; }
			Assert.False(o.Updating);
			Assert.Equal(folder, File.ReadAllText(Path.Combine(Home, "offline")));
			var started = new OfflineManager();
			// A new manager set up from the stored files finds the previous copy's downloads.
			await started.SetupAsync();
			var path = started.GetPathToFileDownloaded(F("p1.jpg"));
			Assert.StartsWith(folder + "/file", path);
			Assert.True(File.Exists(Path.Combine(Home, path)));
		}

		[Fact]
		public async Task OfflineModeIsKeptInItsFile()
		{
			var o = OfflineManager.Instance;
			var p = Path.Combine(Home, "offlineMode");
			// With no file yet, the mode reads as false and "False" is written.
			Assert.False(await o.GetOfflineModePropertyAsync());
			Assert.Equal("False", File.ReadAllText(p));
			o.OfflineMode = true;
			// The setter does not await its write.
			Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(p) == "True", 5000));
			// A new manager reads the mode back. LastUpdate stays null because nothing was
			// downloaded here.
			var started = new OfflineManager();
			await started.SetupAsync();
			Assert.True(started.OfflineMode);
			Assert.Null(started.LastUpdate);
		}

		[Fact]
		public async Task SponsorsDropBlankEntriesAndThumbUrlsGetAWidth()
		{
			var m = new SponsorsManager();
			await m.SetupAsync();
			// Setting up twice does not duplicate the queue. Of the three sponsors served, only
			// the two non-blank ones remain.
			await m.SetupAsync();
			Assert.Equal(new[] { F("sponsor1.png"), F("sponsor2.png") }, m.SponsorsQueue);
			// A width query is appended to an image address, a PDF address is left unchanged, and
			// null stays null.
			Assert.Equal(F("a.jpg?width=600"), F("a.jpg").TryToThumbUrl());
			Assert.Equal(F("r.pdf"), F("r.pdf").TryToThumbUrl());
			Assert.Null(((string)null).TryToThumbUrl());
		}

		[Fact]
		public async Task DateHelperTextsForOneDaySeveralDaysAndSeveralSchedules()
		{
			var s = new ContentService();
			// Formats the date that many days after today as dd/MM/yyyy, followed by the given
			// time text.
			string D(int days, string time = "") => T.AddDays(days).ToString("dd/MM/yyyy") + time;
			var e = new Dictionary<int, AgendaEventDetail>();
			foreach (var id in new[] { 61, 62, 63, 64 })
				e[id] = await s.GetAgendaEventAsync(id);
			// A one-day all-day event shows only its date; its schedule adds the hours.
			Assert.Equal(D(0), DateHelper.EventDatesToString(e[61]));
			Assert.Equal(D(0, " 10:00 - 18:00"), DateHelper.EventScheduleToString(e[61].EventSchedule[0]));
			Assert.Equal(D(2) + " - " + D(4), DateHelper.EventDatesToString(e[62]));
			Assert.Equal(D(7) + " - " + D(12), DateHelper.EventDatesToString(e[63]));
			// A multi-day all-day schedule shows dates only.
			Assert.Equal(D(7) + " - " + D(12), DateHelper.EventScheduleToString(e[63].EventSchedule[0]));
			// Event 64 shows its start date and time alone.
			Assert.Equal(D(20, " 09:00"), DateHelper.EventDatesToString(e[64]));
			// An unset all-day flag shows the times.
			var unset = new AgendaEventSchedule { StartDate = T.AddHours(9), EndDate = T.AddDays(2).AddHours(9) };
			Assert.Equal(D(0, " 09:00") + " - " + D(2, " 09:00"), DateHelper.EventScheduleToString(unset));
			// A schedule with only a start gives that date and time.
			Assert.Equal(D(0, " 09:00"), DateHelper.EventDatesToString(new AgendaEvent { EventSchedule = new List<AgendaEventSchedule> { new AgendaEventSchedule { StartDate = T.AddHours(9) } } }));
			// An event with no schedule gives "".
			Assert.Equal("", DateHelper.EventDatesToString(new AgendaEvent()));
		}

		[Fact]
		public void StringsFindTheirResourcesAndConstantsAgree()
		{
			const string semInternet = "É necessário estar ligado a internet para descarregar a informação da seção";
			Assert.Equal(semInternet, Strings.sem_internet);
			Assert.Equal(semInternet, Strings_pt_PT.sem_internet);
			foreach (var name in new[] { "Strings", "Strings_es", "Strings_pt_PT" })
			{
				// Reads every static string property of each resource class by reflection.
				var texts = typeof(Strings).Assembly.GetType("Descubra.Data.Resources." + name)
					.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(p => p.PropertyType == typeof(string)).Select(p => (string)p.GetValue(null)).ToList();
				// Each language holds 61 texts, none of them null.
				Assert.Equal(61, texts.Count);
				Assert.DoesNotContain(null, texts);
			}
			Assert.Equal("pt", Constants.DEFAULT_LANGUAGE);
			Assert.Contains(Constants.DEFAULT_LOCALE, Constants.SUPPORTED_LANGUAGES.Keys);
			// The hex colour after its first character, parsed in base 16, must equal the packed
			// parts: "#FF8000" would give 0xFF8000, which is 255<<16 | 128<<8 | 0.
			Assert.Equal(Convert.ToInt32(Constants.COUNTY_COLOR_HEX.Substring(1), 16), Constants.COUNTY_COLOR_R << 16 | Constants.COUNTY_COLOR_G << 8 | Constants.COUNTY_COLOR_B);
			Assert.Equal(Constants.CountyNameU, Constants.CountyNameP.ToUpperInvariant());
			// The thumb width comes from IMAGES_WIDTH, and PNG addresses get it too.
			Assert.Equal("x.png?width=" + Constants.IMAGES_WIDTH, "x.png".TryToThumbUrl());
		}
	}
}
