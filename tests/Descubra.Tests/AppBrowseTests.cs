// Gallery, agenda, agenda calendar, map and search (jobs 17 to 21), run on the device stand-in.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Descubra.Tests
{
	public class AppBrowseTests : DeviceRunner
	{
		static readonly DateTime Today = DateTime.Today;
		/// <summary>
		/// Formats a day relative to today the way the app lists dates. For example, D(2) on 10/03
		/// gives "12/03/" plus the year, and the invariant culture keeps the slashes whatever the
		/// machine's locale.
		/// </summary>
		static string D(int days) => Today.AddDays(days).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		/// <summary>
		/// The DateTimeOffset takes the local offset of the DateTime, so this gives the same
		/// milliseconds as a local time converted to Unix time, which is what the calendar intent
		/// is checked against.
		/// </summary>
		static long Ms(DateTime t) => new DateTimeOffset(t).ToUnixTimeMilliseconds();
		/// <summary>The calendar grid's cell of a day of the month shown: seven weekday names, blanks, then the days.</summary>
		static int Cell(DateTime d) => 6 + (int)new DateTime(d.Year, d.Month, 1).DayOfWeek + d.Day;
		/// <summary>
		/// Yesterday, or tomorrow on the 1st, so the day always lies in the month the calendar
		/// opens on. The test treats it as a day without events, unlike today.
		/// </summary>
		static readonly DateTime NoEventDay = Today.AddDays(Today.Day > 1 ? -1 : 1);
		const string Files = "http://content-api.example/files/";

		[Fact]
		public void GalleryLoadsTheNextPageAndShowsAnImage()
		{
			// s[2] is the gallery and s[3] the grid after one scroll. s[4] is item 0 opened, s[5]
			// and s[6] are Audio tapped twice, s[7] and s[8] are Percurso tapped twice, s[9] is Ir
			// para..., and s[10] is Mapa.
			var s = Run("tap Abrir menu", "item left_drawer 3", "scroll galleryGridView", "item galleryGridView 0", "tap Audio", "tap Audio",
				"tap Percurso", "tap Percurso", "tap Ir para...", "tap Mapa");
			Assert.Contains("galleryGridView: list (4)\n  [0] [image] " + Files + "g51.jpg?width=600", s[2]);
			Assert.Contains("list (8)", s[3]);
			Assert.Contains("[7] [image] " + Files + "g58.jpg", s[3]);
			foreach (var line in new[] { "[image] " + Files + "g51.jpg", "name: Castelo ao pôr do sol", "local: Vale Sereno", "[button] Audio",
				"[button] Percurso", "[button] Mapa", "[button] Ir para...", "A torre de menagem vista do rio." })
				Assert.Contains(line, s[4]);
			Assert.Contains("audio playing: " + Files + "g51.mp3", s[5]);
			// A second tap on Audio stops what the first one started.
			Assert.DoesNotContain("audio playing", s[6]);
			var pdf = Path.Combine(DataDir, "files", "tmp51.pdf");
			Assert.Contains("intent: android.intent.action.VIEW file://" + pdf + " type=application/pdf", s[7]);
			// Tapping Percurso again opens the same temporary file under the data folder rather
			// than a new name. Its contents are then checked to begin like a PDF.
			Assert.Contains("intent: android.intent.action.VIEW file://" + pdf + " type=application/pdf", s[8]);
			Assert.StartsWith("%PDF", File.ReadAllText(pdf));
			Assert.Contains("intent: android.intent.action.VIEW geo:0,0?q=40.7729,-7.0792", s[9]);
			Assert.Contains("toolbar: title \"Mapa\"", s[10]);
		}

		[Fact]
		public void GalleryStopsAfterItsLastPage()
		{
			// Each page adds up to four items: 4, then 8, then 9 after the second scroll. The
			// third scroll must change nothing, which is why s[5] equals s[4].
			var s = Run("tap Abrir menu", "item left_drawer 3", "scroll galleryGridView", "scroll galleryGridView", "scroll galleryGridView", "item galleryGridView 8");
			Assert.Contains("list (9)", s[4]);
			Assert.Contains("[8] [image] " + Files + "g59.jpg", s[4]);
			Assert.Equal(s[4], s[5]);
			Assert.Contains("name: Feira do queijo", s[6]);
			// An item without audio or a route shows neither button.
			Assert.DoesNotContain("[button] Audio", s[6]);
			Assert.DoesNotContain("[button] Percurso", s[6]);
		}

		[Fact]
		public void GalleryAudioPlaysOfflineFromTheDownloadedCopy()
		{
			// The offline switch is tapped from the screen opened by drawer items 12 and 3, and
			// s[4] shows it checked. The gallery is then reopened and its item 0 played.
			var s = Run("tap Abrir menu", "item left_drawer 12", "item left_drawer 3", "tap offlineModeSwitch", "tap Abrir menu", "item left_drawer 0",
				"item left_drawer 3", "item galleryGridView 0", "tap Audio");
			Assert.Contains("[x] Modo offline", s[4]);
			// With offline mode on, audio comes from a file inside a numbered offline folder in
			// the data folder instead of the server URL.
			Assert.Matches("audio playing: " + Path.Combine(DataDir, "files", "offline") + @"\d+/file\d+\n", s[9]);
		}

		[Fact]
		public void AgendaShowsEventsFromTodayAndAddsAScheduleToTheCalendar()
		{
			var s = Run("tap Abrir menu", "item left_drawer 10", "item agendaList 1", "tap Ir para...", "tap Horários", "item eventScheduleList 0");
			// The list starts at today's event. A span of days is shown as "first - last", and a
			// timed event adds its start time after the date.
			Assert.Contains("agendaList: list (4)\n  [0] Feira do Queijo | " + D(0) + "\n  [1] Festival de Música da Lira | " + D(2) + " - " + D(4), s[2]);
			Assert.Contains("[3] Caminhada das Levadas | " + D(20) + " 09:00", s[2]);
			foreach (var line in new[] { "[image] " + Files + "ev62.jpg", "agendaTitle: Festival de Música da Lira", "agendaDate: " + D(2) + " - " + D(4),
				"agendaLocation: Largo dos Moinhos, Monte Lira", "[button] Ligar\n[button] Mapa\n[button] Ir para...", "Três noites de concertos ao ar livre.", "Horários" })
				Assert.Contains(line, s[3]);
			Assert.Contains("intent: android.intent.action.VIEW geo:0,0?q=40.7902,-7.0611", s[4]);
			// A schedule entry without times shows only its date.
			Assert.Contains("eventScheduleList: list (3)\n  [0] " + D(2) + " 21:00 - 23:30\n  [1] " + D(3) + " 21:00 - 23:30\n  [2] " + D(4) + "\n", s[5]);
			// The first schedule entry, on today+2 from 21:00 to 23:30, becomes a calendar insert
			// intent whose begin and end are those local times in Unix milliseconds.
			Assert.Contains("intent: android.intent.action.INSERT type=vnd.android.cursor.item/event title=Festival de Música da Lira eventLocation=Largo dos Moinhos, Monte Lira allDay=False beginTime="
				+ Ms(Today.AddDays(2).AddHours(21)) + " endTime=" + Ms(Today.AddDays(2).AddHours(23.5)), s[6]);
		}

		[Fact]
		public void AgendaCalendarOpensADayWithEventsAndIsRefusedOffline()
		{
			var walk = Today.AddDays(20);
			// The year spinner holds six years with the current one at index 3, so a walk that
			// falls in the next year selects index 4. Months are 0-based. Cell counts the seven
			// weekday headers and the blanks: a month starting on a Wednesday puts day 15 at 6 + 3
			// + 15 = 24.
			var s = Run("tap Abrir menu", "item left_drawer 10", "option button_agenda", "select yearSpinner " + (walk.Year - Today.Year + 3),
				"select monthSpinner " + (walk.Month - 1), "item calendarGridView " + Cell(walk),
				"tap Abrir menu", "item left_drawer 12", "item left_drawer 3", "tap offlineModeSwitch", "tap Abrir menu", "item left_drawer 0", "item left_drawer 10", "option button_agenda");
			Assert.Contains("monthSpinner: spinner [" + (Today.Month - 1) + "] " + new CultureInfo("pt-PT").DateTimeFormat.MonthNames[Today.Month - 1] + " of 12", s[3]);
			Assert.Contains("yearSpinner: spinner [3] " + Today.Year + " of 6", s[3]);
			// A "*" after a day number marks a day with events, such as today's Feira do Queijo.
			// The day chosen as NoEventDay must lack it.
			Assert.Contains("[" + Cell(Today) + "] " + Today.Day + "*", s[3]);
			Assert.DoesNotContain("] " + NoEventDay.Day + "*", s[3]);
			Assert.Contains("yearSpinner: spinner [" + (walk.Year - Today.Year + 3) + "] " + walk.Year, s[5]);
			Assert.Contains("monthSpinner: spinner [" + (walk.Month - 1) + "]", s[5]);
			Assert.Contains("[" + Cell(walk) + "] " + walk.Day + "*", s[5]);
			// Opening the walk's day lists only that day's event.
			Assert.Contains("agendaList: list (1)\n  [0] Caminhada das Levadas", s[6]);
			Assert.Contains("[x] Modo offline", s[10]);
			// With offline mode on, the calendar option gives a dialog instead of the grid.
			Assert.Contains("dialog: A secção não necessita de conexão a internet", s[14]);
			Assert.DoesNotContain("calendarGridView", s[14]);
		}

		[Fact]
		public void AgendaCalendarStaysOnADayWithoutEvents()
		{
			// s[4] is after tapping the day without events.
			var s = Run("tap Abrir menu", "item left_drawer 10", "option button_agenda", "item calendarGridView " + Cell(NoEventDay));
			Assert.Contains("calendarGridView: grid", s[4]);
			// Tapping that day leaves the grid on screen and opens no list. No "! " appears
			// either.
			Assert.DoesNotContain("agendaList", s[4]);
			Assert.DoesNotContain("! ", s[4]);
		}

		[Fact]
		public void BrowseScreensLeftWhileLoadingLeaveNoLoadingIndicator()
		{
			// Besides these checks, RunLeavingWhileLoading asserts that each "back" leaves a
			// screen still loading and that each "wait" lets every load end. The month selected is
			// the next one as a 0-based index: Today.Month % 12 wraps December (12) around to
			// January (0).
			var s = RunLeavingWhileLoading("tap Abrir menu", "item left_drawer 2", "back", "wait 2000", "tap Abrir menu", "item left_drawer 3", "wait 1500", "item galleryGridView 0", "back", "wait 1500",
				"tap Abrir menu", "item left_drawer 10", "back", "wait 1500", "tap Abrir menu", "item left_drawer 0", "type fragmentContentSearch_editText castelo", "back", "wait 1500",
				"tap Abrir menu", "item left_drawer 10", "wait 1500", "item agendaList 1", "back", "wait 1500", "option button_agenda", "back", "wait 1500",
				"option button_agenda", "wait 1500", "select monthSpinner " + Today.Month % 12, "back", "wait 1500",
				"option button_agenda", "wait 1500", "item calendarGridView " + Cell(Today), "back", "wait 1500");
			// After backing out of the map while it loads, the menu is shown.
			Assert.Contains("toolbar: title \"Menu\"", s[4]);
			// Back from a gallery item that is still loading returns to the gallery grid.
			Assert.Contains("galleryGridView", s[10]);
			// Back from a day being opened leaves the agenda as it was.
			Assert.Contains("agendaList: list (4)", s.Last());
		}

		[Fact]
		public void AgendaEventNotStoredShowsNothingWithoutANetwork()
		{
			// A first run with the network reaches the agenda. The data folder kept for the second
			// run is what lets the list appear without a network there.
			Run("tap Abrir menu", "item left_drawer 10");
			// In this run the OK taps answer the dialogs the device shows without a network. s[5]
			// follows the OK after opening the agenda, and s[7] follows the OK after opening event
			// 1.
			var s = RunWith("--offline-network", "tap OK", "tap OK", "tap Abrir menu", "item left_drawer 10", "tap OK", "item agendaList 1", "tap OK");
			Assert.Contains("agendaList: list (4)", s[5]);
			Assert.Contains("toolbar: title \"Agenda\"", s[7]);
			Assert.DoesNotContain("loading_layout", s[7]);
			Assert.Contains("Horários", s[7]);
			// Without a network, an event that was not kept shows the schedule heading but none of
			// its details, and nothing is left loading.
			Assert.DoesNotContain("agendaTitle", s[7]);
		}

		[Fact]
		public void MapShowsPinsFiltersAndOpensEachLandmarkByItsType()
		{
			// Each pair is a marker index and a text its own screen must show. The kinds differ,
			// so each marker opens a different screen.
			var opened = new[] { ("0", "tituloLabel: Castelo de Teldalia"), ("2", "name: Castelo ao pôr do sol"), ("3", "titleTextView: Casa da Lira"),
				("4", "eateryNameText: Tasca do Moinho"), ("5", ": Passeios a cavalo\n"), ("6", ": Olaria Clara\n") };
			// s[2] is the map, s[3] the filter list, s[4] after enabling the third filter, s[5]
			// after closing the filters, and s[6] after tapping marker 1, which leaves the map
			// shown. The marker taps then alternate with backs from s[7] on.
			var s = Run(new[] { "tap Abrir menu", "item left_drawer 2", "option button_filters_map", "tap Atividades e comércio", "tap Filtros", "marker 1" }
				.Concat(opened.SelectMany(o => new[] { "marker " + o.Item1, "back" })).ToArray());
			// Only the first two categories start enabled, so five of the seven markers show.
			Assert.Contains("map (5 of 7 markers shown)\n  marker 0 \"Castelo de Teldalia\" (pin 40x52)", s[2]);
			Assert.Contains("marker 4 \"Tasca do Moinho\" (pin 40x52)", s[2]);
			Assert.DoesNotContain("Olaria Clara", s[2]);
			Assert.Contains("txtFilters: Filtros\nlistMapFilters: list (3)\n  [0] [x] | Património\n  [1] [x] | Alojamento e restauração\n  [2] [ ] | Atividades e comércio", s[3]);
			Assert.Contains("map (7 of 7 markers shown)", s[4]);
			Assert.Contains("[2] [x] | Atividades e comércio", s[4]);
			Assert.DoesNotContain("listMapFilters", s[5]);
			Assert.Contains("map (7 of 7", s[6]);
			for (int i = 0; i < opened.Length; i++)
			{
				Assert.Contains(opened[i].Item2, s[7 + 2 * i]);
				// An opened landmark replaces the map rather than drawing over it.
				Assert.DoesNotContain("map (", s[7 + 2 * i]);
			}
		}

		[Fact]
		public void MapFilterSwitchedOffAndOnAgain()
		{
			// The checkbox tapped is that of the first filter, Património. Switching it off leaves
			// two markers, and switching it back on restores five.
			var s = Run("tap Abrir menu", "item left_drawer 2", "option button_filters_map", "tap checkBox", "tap checkBox");
			Assert.Contains("map (2 of 7 markers shown)\n  marker 3 \"Casa da Lira\"", s[4]);
			Assert.Contains("[0] [ ] | Património", s[4]);
			Assert.Contains("map (5 of 7 markers shown)\n  marker 0 \"Castelo de Teldalia\"", s[5]);
			Assert.Contains("[0] [x] | Património", s[5]);
		}

		[Fact]
		public void SearchListsResultsOpensOneAndIgnoresAnEmptyQuery()
		{
			var s = Run("tap Abrir menu", "item left_drawer 0", "tap fragmentContentSearch_searchButton", "type fragmentContentSearch_editText castelo",
				"item fragmentSearch_list 0", "back", "type fragmentContentSearch_editText ");
			// Searching with the field still empty lists nothing.
			Assert.Contains("fragmentSearch_list: list (0)", s[3]);
			Assert.Contains("fragmentSearch_list: list (8)\n  [0] Castelo de Teldalia\n  [1] Castelo ao pôr do sol\n  [2] O castelo", s[4]);
			Assert.Contains("toolbar: title \"Ponto de interesse\"", s[5]);
			Assert.Contains("tituloLabel: Castelo de Teldalia", s[5]);
			// Back from a result keeps the query typed.
			Assert.Contains("[edit] \"castelo\"", s[6]);
			// Emptying the query leaves the previous eight results in place instead of clearing or
			// searching.
			Assert.Contains("[edit] \"\"\nfragmentContentSearch_searchButton: [button] Pesquisar\nfragmentSearch_list: list (8)", s[7]);
		}

		[Fact]
		public void SearchResultOfEachKindOpensItsScreen()
		{
			// Each pair is the result title to tap and a text its screen must show, one pair per
			// kind of content the search returns.
			var kinds = new[] { ("Teldalia", "title \"História\""), ("Vale Sereno", "title \"Freguesia\""), ("Tasca do Moinho", "eateryNameText: Tasca do Moinho"),
				("Casa da Lira", "titleTextView: Casa da Lira"), ("Passeios a cavalo", "title \"Atividades\""), ("Mercearia Sereno", ": Mercearia Sereno\n"),
				("Castelo de Teldalia", "title \"Ponto de interesse\""), ("Feira do Queijo", "agendaTitle: Feira do Queijo"),
				("Castelo ao pôr do sol", "name: Castelo ao pôr do sol"), ("Informações úteis", "title \"Informações\""), ("Bem-vindo a Teldalia", "title \"Destaques\"") };
			// The single letter matches 33 results. After the three setup steps, every tap is
			// followed by a back, so the tap's screen is s[4 + 2i] and the back's is s[5 + 2i].
			var s = Run(new[] { "tap Abrir menu", "item left_drawer 0", "type fragmentContentSearch_editText a" }
				.Concat(kinds.SelectMany(k => new[] { "tap " + k.Item1, "back" })).ToArray());
			Assert.Contains("fragmentSearch_list: list (33)", s[3]);
			for (int i = 0; i < kinds.Length; i++)
			{
				Assert.Contains(kinds[i].Item2, s[4 + 2 * i]);
				Assert.DoesNotContain("fragmentSearch_list", s[4 + 2 * i]);
				// Returning from any result shows the same full list again.
				Assert.Contains("fragmentSearch_list: list (33)", s[5 + 2 * i]);
			}
		}
	}
}
