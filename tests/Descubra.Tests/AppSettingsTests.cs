// Back, share and the settings (jobs 3 to 7), run on the device stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using ContentApi;
using Xunit;

namespace Descubra.Tests
{
	public class AppSettingsTests : DeviceRunner
	{
		/// <summary>
		/// Menu is the main screen's toolbar line. Settings opens the settings submenu at drawer
		/// row 12. NoContent is the last-update text before any download.
		/// </summary>
		const string Menu = "toolbar: title \"Menu\" (nav: Abrir menu)\n", Settings = "item left_drawer 12", NoContent = "Última transferência: Sem conteúdos";
		/// <summary>
		/// Opens the drawer, the settings submenu and its row 3, the offline-mode screen.
		/// </summary>
		static readonly string[] OpenOffline = { "tap Abrir menu", Settings, "item left_drawer 3" };

		/// <summary>
		/// Gives the last-update text only when it starts with a digit. With NoContent the match
		/// fails and the result is "".
		/// </summary>
		static string LastUpdate(string screen) => Regex.Match(screen, @"lastUpdateTextView: Última transferência: (\d.*)").Groups[1].Value;

		// Runs with a slow content server and a device that shows the screen while a download runs.
		string[] RunDownload(params string[] lines)
		{
			// DelayMs is static and shared with other tests, so it is reset in finally even when
			// the run throws.
			ContentApiServer.DelayMs = 10;
			try { return RunWith("--idle-timeout 100", lines); }
			finally { ContentApiServer.DelayMs = 0; }
		}

		[Fact]
		public void BackClosesTheDrawerThenTheFilterPanelThenPopsScreens()
		{
			// s[6] has the drawer open over the map and its filter panel. Each back closes one
			// thing: first the drawer (s[7]), then the panel (s[8]). After the panel is reopened
			// and closed by txtFilters (s[10]), backs pop the map (s[11]), pop Informações (s[12])
			// and close the app (s[13]).
			var s = Run("tap Abrir menu", "item left_drawer 11", "tap Abrir menu", "item left_drawer 2", "option button_filters_map", "tap Abrir menu", "back", "back",
				"option button_filters_map", "tap txtFilters", "back", "back", "back");
			Assert.Contains("drawer open", s[6]);
			Assert.DoesNotContain("drawer open", s[7]);
			Assert.Contains("listMapFilters", s[7]);
			Assert.DoesNotContain("listMapFilters", s[8]);
			Assert.Contains("toolbar: title \"Mapa\"", s[8]);
			// The panel closed by its title leaves nothing for back to close.
			Assert.DoesNotContain("listMapFilters", s[10]);
			Assert.Contains("toolbar: title \"Informações\" (nav: Abrir menu) [share: Partilhar]\n", s[11]);
			// Popping Informações returns to the main screen, whose dump starts with the activity
			// header and the menu toolbar.
			Assert.StartsWith("== MainActivity ==\n" + Menu + "fragment_main_text", s[12]);
			Assert.Contains("(the app is closed)", s[13]);
		}

		[Fact]
		public void ShareSendsTheScreensUrlThroughAChooser()
		{
			// Row 11 is Informações, shared at s[3]. Row 1 of the settings submenu is the language
			// screen at s[6].
			var s = Run("tap Abrir menu", "item left_drawer 11", "option share", "tap Abrir menu", Settings, "item left_drawer 1");
			// The chooser wraps a plain-text SEND whose text is the same address, titled
			// Partilhar.
			Assert.Contains("intent: android.intent.action.CHOOSER INTENT={android.intent.action.SEND http://teldalia.example/info type=text/plain TEXT=http://teldalia.example/info} TITLE=Partilhar", s[3]);
			// A screen with no share URL shows no share item.
			Assert.Contains("toolbar: title \"Idioma\" (nav: Abrir menu)\n", s[6]);
		}

		[Fact]
		public void LanguageReloadsTheMenusAndContentAndIsKept()
		{
			// História is read in Portuguese (s[3]) and English is chosen (s[8]). The drawer
			// reopens in English (s[9]), and two backs reach the main screen (s[11]). Row 0 of the
			// settings submenu returns to the main drawer (s[13]), then History is opened again
			// (s[15]).
			var s = Run("tap Abrir menu", "item left_drawer 4", "item left_drawer 2", "tap Abrir menu", "item left_drawer 0", Settings, "item left_drawer 1", "select languageSpinner 1", "tap Abrir menu", "back", "back",
				"tap Open menu", "item left_drawer 0", "item left_drawer 4", "item left_drawer 2");
			Assert.Contains("Uma vila antiga", s[3]);
			Assert.Contains("toolbar: title \"Language\"", s[8]);
			Assert.Contains("[0] Back\n    [1] Language\n    [2] Font size\n    [3] Offline mode\n", s[9]);
			Assert.Contains("toolbar: title \"Menu\" (nav: Open menu)\nfragment_main_text", s[11]);
			Assert.Contains("[0] Search\n    [1] Highlights\n    [2] Map\n", s[13]);
			// History was read in Portuguese before the switch; it is read again in English.
			Assert.Contains("toolbar: title \"History\"", s[15]);
			Assert.Contains("An old town", s[15]);
			// A new run starts in English, so the choice was saved.
			s = Run("tap Open menu", Settings, "item left_drawer 1");
			Assert.Contains("[12] Settings", s[1]);
			Assert.Contains("languageSpinner: spinner [1] English of 2", s[3]);
		}

		[Fact]
		public void FontSizeIsUsedByRichTextAndKept()
		{
			// Row 2 of the settings submenu is the font size: 11 choices, where index 0 is 15 and
			// index 5 is 20.
			var s = Run("tap Abrir menu", Settings, "item left_drawer 2", "select fontsizeSpinner 5", "tap Abrir menu", "item left_drawer 0", "item left_drawer 11");
			Assert.Contains("fontsizeSpinner: spinner [0] 15 of 11", s[3]);
			Assert.Contains("Praça do Mercado, aberto das 9h às 17h. (20sp)", s[7]);
			// A new run still draws at 20sp, and the spinner keeps index 5.
			s = Run("tap Abrir menu", "item left_drawer 11", "tap Abrir menu", Settings, "item left_drawer 2");
			Assert.Contains("Praça do Mercado, aberto das 9h às 17h. (20sp)", s[2]);
			Assert.Contains("fontsizeSpinner: spinner [5] 20 of 11", s[5]);
		}

		[Fact]
		public void OfflineModeDownloadsAndScreensReadTheCopy()
		{
			// Fifty waits of 100 ms let the slowed download be watched step by step.
			var s = RunDownload(OpenOffline.Append("tap offlineModeSwitch").Concat(Enumerable.Repeat("wait 100", 50)).ToArray());
			// while it runs (the minor percentage shows from the first step on): percentages and bars agree and move forward, from major step 1 to the files (4 of 5)
			var m = s.Skip(4).TakeWhile(x => x.Contains("cancelButton")).Select(x => Regex.Match(x, @"minorTextView: (\d+)%\n.*progress (\d+)/(\d+)\n.*majorTextView: (\d+)%\n.*progress (\d)/5\n")).Where(x => x.Success).ToList();
			int N(Match x, int i) => int.Parse(x.Groups[i].Value);
			// The minor percentage is the minor bar's value over its maximum, using integer
			// division: 3/7 gives 42. The major percentage is 20 per step of 5, so step 4 gives
			// 80.
			Assert.All(m, x => Assert.Equal((N(x, 2) * 100 / N(x, 3), N(x, 5) * 20), (N(x, 1), N(x, 4))));
			// Packs each sample as major*1000 plus the minor percentage, so major 2 at 50% gives
			// 2050. Comparing with the sorted list checks that progress never moves backward.
			var steps = m.Select(x => N(x, 5) * 1000 + N(x, 1)).ToList();
			Assert.Equal(steps.OrderBy(x => x), steps);
			// More than two distinct values show that progress actually advanced.
			Assert.True(steps.Distinct().Count() > 2);
			Assert.Equal((1, 4), (steps[0] / 1000, steps.Last() / 1000));
			var last = LastUpdate(s.Last());
			Assert.NotEqual("", last);
			Assert.Contains("offlineModeSwitch: [x]", s.Last());
			// This run opens an eatery from the copy (s[4]) and tries three online-only actions:
			// its map (s[5]), a drawer row (s[8]) and the agenda's option button (s[12]). It then
			// reopens the offline screen (s[16]), downloads again (s[17]) and turns the switch off
			// (s[18]).
			s = Run("tap Abrir menu", "item left_drawer 6", "item left_drawer 2", "item eateryListView 0", "tap Mapa", "tap OK", "tap Abrir menu", "item left_drawer 1", "tap OK",
				"item left_drawer 0", "item left_drawer 10", "option button_agenda", "tap OK", "tap Abrir menu", Settings, "item left_drawer 3", "tap downloadContentButton", "tap offlineModeSwitch");
			Assert.Matches(@"\[image\] /\S+/files/offline\d+/file\d+\n\s*eateryNameText: Tasca do Moinho", s[4]);
			foreach (var i in new[] { 5, 8, 12 })
				Assert.Contains("dialog: A secção não necessita de conexão a internet", s[i]);
			Assert.Contains("toolbar: title \"Agenda\"", s[12]);
			// Opening the screen does not download again. The button does, which gives a new time.
			Assert.Equal(last, LastUpdate(s[16]));
			Assert.NotEqual(last, LastUpdate(s[17]));
			// Turning the switch off leaves the last-update line in place.
			Assert.Contains("offlineModeSwitch: [ ] Modo offline\nlastUpdateTextView", s[18]);
		}

		[Fact]
		public void CancelStopsTheDownloadWithOrWithoutAnEarlierOne()
		{
			// The switch starts a download (s[4]) that is cancelled (s[5]). The switch is turned
			// on again and the download allowed to finish (s[8]). A second download (s[9]) is then
			// cancelled (s[10]).
			var s = RunDownload(OpenOffline.Concat(new[] { "tap offlineModeSwitch", "tap cancelButton", "wait 1000", "tap offlineModeSwitch", "wait 6000", "tap downloadContentButton", "tap cancelButton", "wait 1000" }).ToArray());
			Assert.Contains("cancelButton", s[4]);
			// Cancelling the first download turns the switch back off and leaves no content.
			Assert.Contains("offlineModeSwitch: [ ] Modo offline\nlastUpdateTextView: " + NoContent, s[5]);
			Assert.Contains(NoContent, s[6]);
			var last = LastUpdate(s[8]);
			Assert.NotEqual("", last);
			Assert.Contains("cancelButton", s[9]);
			// Cancelling a later download keeps offline mode on, with the earlier copy and its
			// time.
			Assert.Contains("offlineModeSwitch: [x]", s[10]);
			Assert.Equal(last, LastUpdate(s[10]));
			Assert.Equal(last, LastUpdate(s[11]));
			Assert.DoesNotContain("cancelButton", s[11]);
		}

		[Fact]
		public void OfflineModeNeedsTheNetworkForItsFirstDownload()
		{
			var s = RunWith("--offline-network", new[] { "tap OK", "tap OK" }.Concat(OpenOffline).Concat(new[] { "tap OK", "tap offlineModeSwitch" }).ToArray());
			// The OK before the switch dismisses a dialog. Without a network, s[7] shows the
			// switch staying off and the no-network dialog.
			Assert.Contains("offlineModeSwitch: [ ] Modo offline\nlastUpdateTextView: " + NoContent + "\ndialog: É necessário estar ligado a internet", s[7]);
		}
	}
}
