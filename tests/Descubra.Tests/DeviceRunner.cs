// Runs the app on the device stand-in, in a process of its own (the app's managers are process-wide), with a data
// folder of its own, and gives back what the device printed: the screen at start, then the screen after each line.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ContentApi;
using Xunit;

namespace Descubra.Tests
{
	public class DeviceRunner : TestEnvironment
	{
		/// <summary>The device's data folder, kept across the runs of one test (preferences, offline copy).</summary>
		public string DataDir => Path.Combine(Home, "device");

		/// <summary>The content server the device reaches, when not the tests' own (HTTP_PROXY).</summary>
		string _proxy;

		/// <summary>Starts the app, types the lines and returns the screens: [0] at start, [i] after line i.</summary>
		public string[] Run(params string[] lines) => RunWith("", lines);

		/// <summary>As Run, with the device's options (--locale en, --no-wait).</summary>
		public string[] RunWith(string options, params string[] lines)
		{
			var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Device.dll"), "--data", DataDir }.Concat(options.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				start.ArgumentList.Add(a);
			if (_proxy != null)
				start.Environment["HTTP_PROXY"] = _proxy;
			using (var device = Process.Start(start))
			{
				var errors = device.StandardError.ReadToEndAsync();
				foreach (var line in lines)
					device.StandardInput.WriteLine(line);
				device.StandardInput.WriteLine("quit");
				var output = device.StandardOutput.ReadToEndAsync();
				Assert.True(device.WaitForExit(300000), "the device did not stop");
				Assert.DoesNotContain("app error", errors.Result);
				var screens = Regex.Split(output.Result, @"^---- .*\n", RegexOptions.Multiline);
				Assert.Equal(lines.Length + 1, screens.Length);
				return screens;
			}
		}

		/// <summary>Runs the lines with the content server on a closed port, so that every content request is refused
		/// while the device still reports a network connection.</summary>
		public string[] RunRefused(params string[] lines)
		{
			_proxy = ClosedPortUrl();
			try { return Run(lines); }
			finally { _proxy = null; }
		}

		/// <summary>Runs the lines with a slow content server, so that each back leaves a screen that is still loading,
		/// and checks that it was loading then and that nothing is loading once the waits let the loads end.</summary>
		public string[] RunLeavingWhileLoading(params string[] lines)
		{
			ContentApiServer.DelayMs = 300;
			string[] s;
			try { s = RunWith("--idle-timeout 50", lines); }
			finally { ContentApiServer.DelayMs = 0; }
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i] == "back")
					Assert.Contains("loading_layout", s[i]);
				if (lines[i].StartsWith("wait"))
					Assert.DoesNotContain("loading_layout", s[i + 1]);
			}
			return s;
		}
	}
}
