// The app's start and its drawer menu (jobs 1 and 2), run on the device stand-in.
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
			var screens = RunWith("--no-wait", Enumerable.Repeat("wait 1000", 14).Append("screen").ToArray());
			var sponsors = screens.Select(s => Regex.Match(s, @"sponsorImage: \[image\] (\S+)").Groups[1].Value).Where(s => s != "").Distinct();
			Assert.Equal(new[] { "http://content-api.example/files/sponsor1.png", "http://content-api.example/files/sponsor2.png" }, sponsors);
			Assert.Contains("toolbar: title \"Menu\"", screens.Last());
			Assert.Contains("fragment_main_text", screens.Last());
		}
	}
}
