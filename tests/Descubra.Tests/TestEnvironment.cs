// Shared test setup: the content server stand-in on the port HTTP_PROXY names, and a fresh local storage (HOME) per test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Descubra.Core.Managers;
using Lorvolia.SD.PCL.Utils.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Descubra.Tests
{
	/// <summary>Base class of test classes: each test runs with its own local storage, Home.</summary>
	public class TestEnvironment : IDisposable
	{
		public static readonly string ProxyUrl = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "http://127.0.0.1:5080";
		/// <summary>HOME between tests, so that no code under test reaches the user's real home.</summary>
		public static readonly string Root = Directory.CreateTempSubdirectory("descubra-tests-").FullName;
		public string Home { get; } = Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;

		// Runs before any code of this assembly, so HttpClient's default proxy is read after HTTP_PROXY is set.
		[ModuleInitializer]
		internal static void Init()
		{
			Environment.SetEnvironmentVariable("HTTP_PROXY", ProxyUrl);
			UseStorage(Root);
			var app = ContentApi.ContentApiServer.Start(ProxyUrl);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { app.StopAsync().Wait(); Directory.Delete(Root, true); };
		}

		public TestEnvironment()
		{
			UseStorage(Home);
		}

		/// <summary>A loopback URL on a port that nothing listens on, so that requests to it are refused.</summary>
		public static string ClosedPortUrl()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return url;
		}

		// PCLStorage's local storage is SpecialFolder.Personal: on Linux $XDG_DOCUMENTS_DIR, else $HOME/Documents.
		static void UseStorage(string dir)
		{
			Environment.SetEnvironmentVariable("HOME", dir);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dir);
		}

		public void Dispose()
		{
			var o = OfflineManager.Instance;
			if (o.OfflineMode)
				o.OfflineMode = false;
			o.OfflineFolder = null;
			o.Filenames = null;
			o.LastUpdate = null;
			o.Downloadables = new Queue<string>();
			o.CurrentMajorStep = o.CurrentMinorStep = 0;
			ConnectivityHelper.ConnectedToInternet = null;
			UseStorage(Root);
			try { Directory.Delete(Home, true); } catch (IOException) { }
		}
	}
}
