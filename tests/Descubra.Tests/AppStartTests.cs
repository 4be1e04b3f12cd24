// The app's start and its drawer menu (jobs 1 and 2), run on the device stand-in.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Descubra.Tests
{
	public class AppStartTests : DeviceRunner
	{
		[Fact]
		public void LaunchShowsEachSponsorThenTheMainScreen()
		{
			// "--no-wait" and fourteen one-second waits capture each sponsor screen before the
			// final "screen" dump.
			var screens = RunWith("--no-wait", Enumerable.Repeat("wait 1000", 14).Append("screen").ToArray());
			// Distinct keeps the order of first appearance, so the assertion also checks that
			// sponsor1 comes before sponsor2.
			var sponsors = screens.Select(s => Regex.Match(s, @"sponsorImage: \[image\] (\S+)").Groups[1].Value).Where(s => s != "").Distinct();
			Assert.Equal(new[] { "http://content-api.example/files/sponsor1.png", "http://content-api.example/files/sponsor2.png" }, sponsors);
			Assert.Contains("toolbar: title \"Menu\"", screens.Last());
			Assert.Contains("fragment_main_text", screens.Last());
		}

		[Fact]
		public void DrawerMenuOpensSubmenusAndLeafScreens()
		{
			// s[1] is the main drawer and s[2] the county submenu. s[3] is the main drawer again
			// with 13 rows, s[4] the eateries submenu, s[5] one parish's list and s[6] the main
			// screen after back.
			var screens = Run("tap Abrir menu", "tap Concelho", "tap Voltar", "tap Restauração", "item left_drawer 3", "back");
			Assert.Contains("[8] Comércio", screens[1]);
			Assert.Contains("[9] Atividades", screens[1]);
			Assert.Contains("[3] Caracterização", screens[2]);
			Assert.Contains("left_drawer: list (13)", screens[3]);
			Assert.Contains("[2] Todas", screens[4]);
			Assert.Contains("[5] Ribeira Clara", screens[4]);
			Assert.Contains("toolbar: title \"Restauração\"", screens[5]);
			Assert.Contains("eateryListView: list (1)", screens[5]);
			Assert.Contains("Tasca do Moinho", screens[5]);
			Assert.Contains("toolbar: title \"Menu\"", screens[6]);
		}

		[Fact]
		public void RestoredActivityPushesNoSponsorScreen()
		{
			// s[0] is the main screen. After recreate and five seconds, s[2] shows neither a
			// sponsor image nor the main text.
			var screens = Run("recreate", "wait 5000");
			Assert.Contains("fragment_main_text", screens[0]);
			Assert.DoesNotContain("sponsorImage", screens[2]);
			Assert.DoesNotContain("fragment_main_text", screens[2]);
		}

		[Fact]
		public void OnlineOnlyRowIsRefusedInOfflineMode()
		{
			Directory.CreateDirectory(Path.Combine(DataDir, "files"));
			// The offline-mode file is written into the data folder before the run, so the app
			// starts in offline mode.
			File.WriteAllText(Path.Combine(DataDir, "files", "offlineMode"), "True");
			var screens = Run("tap Abrir menu", "tap Pesquisa", "tap OK");
			Assert.Contains("dialog:", screens[2]);
			Assert.Contains("toolbar: title \"Menu\"", screens[3]);
			// After OK, the drawer stays open on the main screen.
			Assert.Contains("drawer_layout: drawer open", screens[3]);
			Assert.DoesNotContain("dialog:", screens[3]);
		}
	}
}
