/*
 * Runs a small HTTP server on a free loopback port and records the form bodies posted to its
 * events path, refusing a set number of posts first when a test asks for that. Each test builds an
 * AnalyticsApi pointed at this server and steps frames until the expected events arrive. The
 * Google Analytics test does not use the server: it reads the plug-in's calls from the host log.
 * The constructor starts the serving thread, and Dispose closes the listener, which ends that
 * thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// <summary>Analytics: events posted to a listener on a loopback port, and the Google Analytics plug-in.</summary>
	public class AnalyticsTests : WorldTest
	{
		readonly HttpListener listener = new HttpListener();
		readonly ConcurrentQueue<Dictionary<string, string>> received = new ConcurrentQueue<Dictionary<string, string>>();
		readonly string url;
		/// <summary>How many of the next posts the listener refuses with 500.</summary>
		int refuse;

		public AnalyticsTests()
		{
			// Port 0 makes the OS pick a free port, and stopping the probe frees it so
			// HttpListener can take it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(serve) { IsBackground = true }.Start();
		}

		void serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); } catch (Exception) { return; }
				// The body is read as a URL-encoded form, so each field becomes one dictionary
				// entry.
				var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
				// Decrement before the check: with refuse = 2, the first post sees 1 and the
				// second sees 0, and both get 500. The third sees -1 and is accepted. From then on
				// the counter keeps going down, so every later post is accepted.
				if (Interlocked.Decrement(ref refuse) >= 0) context.Response.StatusCode = 500;
				else if (context.Request.Url.AbsolutePath == "/api/1/analytics/events")
					received.Enqueue(form.AllKeys.ToDictionary(k => k, k => form[k]));
				else context.Response.StatusCode = 404;
				// Closing the response sends its status, which is 200 unless set above, and frees
				// the connection.
				context.Response.Close();
			}
		}

		public override void Dispose()
		{
			// Closing the listener makes the blocked GetContext throw, and serve returns on that.
			listener.Close();
			base.Dispose();
		}

		AnalyticsApi Analytics()
		{
			return Build.Add<AnalyticsApi>("Analytics", a => a.GetComponent<ServerApi>().ApiPath = url + "api/1", typeof(ServerApi));
		}

		/// <summary>Steps frames in real time too, since the posts go over HTTP.</summary>
		void RunUntilReceived(int count, float dt = 1f / 60f)
		{
			var clock = Stopwatch.StartNew();
			// The 20-second wall-clock cap stops a missing event from hanging the test. The
			// assertions after the call then fail instead.
			while (received.Count < count && clock.Elapsed.TotalSeconds < 20)
			{
				Host.Step(1, dt);
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// The form's data field holds JSON, and its event property names the event.
		/// </summary>
		static string Event(Dictionary<string, string> form) { return (string)JsonNode.Parse(form["data"])["event"]; }

		[Fact]
		public void Events_are_posted_as_forms_one_at_a_time_to_the_events_path()
		{
			Host.RegisterScene("Arena", () => { });
			Host.LoadScene("Arena");
			Analytics();
			Host.Step();
			var rate = Build.Add<MissionRateButton>("Rate", b => { b.Question = "fun"; b.Answer = "yes"; }, typeof(Image));
			var mission = MissionCompleteParams.Create();
			mission.Level = "Tutor2-07";
			mission.Time = 65;
			rate.Click();
			Host.Quit();
			RunUntilReceived(3);

			var forms = received.ToArray();
			Assert.Equal(new[] { "app.start", "level.rate", "app.quit" }, forms.Select(Event));
			var start = forms[0];
			Assert.Equal("prod", start["env"]);
			Assert.Equal("None", start["type"]);
			Assert.Equal("LinuxPlayer", start["platform"]);
			Assert.Equal("com.oblerio.jmpr2", start["bundle"]);
			Assert.Equal("1.0", start["version"]);
			Assert.Equal(PlayerPrefs.GetString("app.install.key"), start["install"]);
			Assert.True(Guid.TryParse(start["install"], out _));
			var data = JsonNode.Parse(start["data"]);
			Assert.Equal("Arena", (string)data["level"]);
			Assert.Equal(SystemInfo.deviceModel, (string)data["data"]["deviceModel"]);
			var rated = JsonNode.Parse(forms[1]["data"])["data"];
			// A Time of 65 seconds is expected to arrive as 1:05, that is, one minute and five
			// seconds.
			Assert.Equal("Tutor2-07 1:05 fun yes", rated["name"] + " " + rated["time"] + " " + rated["question"] + " " + rated["answer"]);
		}

		[Fact]
		public void A_failed_post_is_retried_every_5_seconds_and_the_later_events_wait_behind_it()
		{
			// The first two posts, app.start and then its first retry, get 500. At 0.5 s per
			// frame, the two 5-second waits put game time at 10 s or later before "second" can go
			// out.
			refuse = 2;
			Analytics();
			Host.Step();
			AnalyticsApi.LogEvent("Test", "second");
			RunUntilReceived(2, 0.5f);

			Assert.Equal(new[] { "app.start", "second" }, received.Select(Event));
			Assert.True(Time.time >= 10, "two refusals wait 5 s each");
		}

		[Fact]
		public void Only_the_first_instance_lives_and_events_before_it_are_dropped()
		{
			// No AnalyticsApi exists yet, so this event is expected never to be posted.
			AnalyticsApi.LogEvent("Test", "too.early");
			Host.RegisterScene("Menu", () => Analytics());
			Host.LoadScene("Menu");
			var first = UnityEngine.Object.FindObjectOfType<AnalyticsApi>();
			Host.Step();
			// Reloading Menu runs the scene callback again and builds a second AnalyticsApi. The
			// asserts below expect only the first one to remain.
			Host.LoadScene("Menu");
			Host.Step(2);
			Assert.Same(first, UnityEngine.Object.FindObjectOfType<AnalyticsApi>());
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AnalyticsApi>());
			AnalyticsApi.LogEvent("Test", "after");
			RunUntilReceived(2);
			Assert.Equal(new[] { "app.start", "after" }, received.Select(Event));
		}

		[Fact]
		public void Screens_events_and_sessions_reach_the_plugin()
		{
			Host.RegisterScene("Menu", () => { });
			Host.RegisterScene("Level", () => { });
			Host.LoadScene("Menu");
			var plugin = Host.Prefab("GAv4", typeof(GoogleAnalyticsV4));
			Build.Add<GASpawner>("GA", s => s.Prefab = plugin);
			Build.Add<Analytics>("Screens");
			Build.Add<LogSessionStart>("Session");
			var exit = Build.Add<ExitMenuItem>("Exit", e => e.SceneName = "Level", typeof(Image));
			var store = Build.Add<OpenGooglePlayMenuItem>("Store", s => s.BundleID = "com.oblerio.jmpr", typeof(Image));
			Host.Step();
			// The plug-in is expected to carry the app's own bundle, not the store item's
			// BundleID.
			Assert.Equal("com.oblerio.jmpr2", GASpawner.ga.bundleIdentifier);
			Host.Run(2.5f);
			store.Click();
			exit.Click();
			Host.Step(2);

			Assert.Contains("[GoogleAnalyticsV4] LogScreen Menu", Host.Log);
			Assert.Contains("[GoogleAnalyticsV4] StartSession", Host.Log);
			Assert.Contains("[GoogleAnalyticsV4] LogEvent MenuItem/OpenGooglePlay/com.oblerio.jmpr/1", Host.Log);
			Assert.Contains("[Application] OpenURL market://details?q=pname:com.oblerio.jmpr/", Host.Log);
			Assert.Contains("[GoogleAnalyticsV4] StopSession", Host.Log);
			Assert.Contains("[GoogleAnalyticsV4] LogEvent MenuItem/Exit/Menu/2", Host.Log);
			Assert.Contains("[GoogleAnalyticsV4] LogEvent MenuItem.OpenScene/Exit: Level/label/1", Host.Log);
			Assert.Equal("Level", Application.loadedLevelName);
		}
	}
}
