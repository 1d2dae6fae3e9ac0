/*
 * Runs the Game scene against local HTTP endpoints: a listener thread that serves a config body,
 * and a server started from a users file written into the test's data folder. The VALTATRO_HOSTS
 * variable maps host names to these local URLs. Tests then drive frames until background requests
 * finish and compare what was applied. The fields `content`, `status` and the `open` gate are
 * shared between the test thread and the listener thread, and Dispose tears all of it down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Valtatro.Tests
{
	/// <summary>
	/// The remote config (content host served here) and the account service (the AltaLorServer stand-in).
	/// </summary>
	public class WebTests : Play, IDisposable
	{
		/// <summary>
		/// The two bodies differ in every value Applied reads: First yields "9 300 Foxy True" and
		/// Second yields "4 900 Vixen False".
		/// </summary>
		const string First = "{\"account\":{\"StartingLives\":9},\"powerUps\":{\"Boost\":{\"1\":{\"Cost\":300}}},\"characters\":{\"Fox\":{\"Name\":\"Foxy\"}},\"gui\":{\"ShowAltaLorButton\":true}}";
		const string Second = "{\"account\":{\"StartingLives\":4},\"powerUps\":{\"Boost\":{\"1\":{\"Cost\":900}}},\"characters\":{\"Fox\":{\"Name\":\"Vixen\"}},\"gui\":{\"ShowAltaLorButton\":false}}";

		HttpListener listener;
		/// <summary>
		/// Volatile because the test thread writes content and status while the listener thread
		/// reads them for each request.
		/// </summary>
		volatile string content;
		volatile int status = 200;
		/// <summary>
		/// Starts set, so requests are answered at once; a test resets it to hold a download open
		/// while it checks the state before the answer arrives.
		/// </summary>
		readonly ManualResetEventSlim open = new ManualResetEventSlim(true);
		AltaLorServer.Server server;

		void IDisposable.Dispose()
		{
			Environment.SetEnvironmentVariable("VALTATRO_HOSTS", null);
			// Setting the gate releases a listener thread parked in open.Wait, so it can reach
			// GetContext again and end when the closed listener throws.
			open.Set();
			if (listener != null)
				listener.Close();
			if (server != null)
				server.Dispose();
			Dispose();
		}

		/// <summary>
		/// Serves `content` with `status` at the config's path (404 for other paths), once `open` is set.
		/// </summary>
		string ContentHost()
		{
			// Binding to port 0 lets the OS pick a free port; the probe is stopped only to free
			// that port for the HttpListener prefix.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(delegate ()
			{
				try
				{
					while (true)
					{
						// GetContext blocks until a request comes, and it throws once the listener
						// is closed, which ends the loop.
						HttpListenerContext context = listener.GetContext();
						open.Wait();
						// Only the config path gets the chosen status; any other path, such as a
						// service call, gets 404.
						context.Response.StatusCode = context.Request.Url.AbsolutePath == "/game/config_android.json" ? status : 404;
						// A null content writes an empty body.
						context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(content ?? ""));
						context.Response.Close();
					}
				}
				catch (Exception)
				{
					// closed at the test's end
				}
			}) { IsBackground = true }.Start();
			return url;
		}

		string Service()
		{
			string users = Path.Combine(Data, "users.json");
			// The file holds one user with id 7, whose password and single listed reward (GOLD)
			// the login and redeem steps rely on.
			File.WriteAllText(users, "[{\"id\":7,\"email\":\"ann@example.com\",\"password\":\"secret\",\"name\":\"Ann\",\"rewards\":[\"GOLD\"]}]");
			// Port 0 leaves the choice of port to the server; the returned URL uses the port it
			// reports.
			server = AltaLorServer.Server.Start(0, users);
			return "http://127.0.0.1:" + server.Port;
		}

		static void Hosts(string map)
		{
			// Passing null removes the variable, so no host is mapped.
			Environment.SetEnvironmentVariable("VALTATRO_HOSTS", map);
		}

		/// <summary>
		/// A fresh run of the Game scene on the same data folder, up to its first frame.
		/// </summary>
		void Boot()
		{
			Load("Game");
			Engine.Frame();
		}

		/// <summary>
		/// Runs frames until the condition holds, at most the given seconds of wall time (requests run on background tasks).
		/// </summary>
		static void WaitUntil(Func<bool> done, double seconds = 10)
		{
			// Each pass runs one frame so results from background requests can be handled. The
			// final assert evaluates the condition once more, so a timeout fails the test.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < seconds)
			{
				Engine.Frame();
				Thread.Sleep(5);
			}
			Assert.True(done());
		}

		/// <summary>
		/// What the sections set: starting lives, Boost level 1 cost, Fox's name, the GUI's AltaLor button.
		/// </summary>
		static string Applied()
		{
			return AccountManager.Instance.Account.Lives + " " + PowerUpManager.Instance.GetPowerUp("Boost").Levels[1].Cost + " "
				+ CharacterManager.Instance.GetCharacter("Fox").Name + " " + GUIController.Instance.GUIConfig.ShowAltaLorButton;
		}

		/// <summary>
		/// The service's answer: the result on success, the ErrorResult on error.
		/// </summary>
		static object Answer<T>(Responder<T> responder)
		{
			// Stays null until one of the two events fires; WaitUntil's frames let the callback
			// run.
			object answer = null;
			responder.Success += delegate (T result) { answer = result; };
			responder.Error += delegate (ErrorResult error) { answer = error; };
			WaitUntil(() => answer != null);
			return answer;
		}

		static int Code(object answer)
		{
			// IsType fails the test if the answer was a success result rather than an ErrorResult.
			return Assert.IsType<ErrorResult>(answer).Code;
		}

		[Fact]
		public void TheSavedConfigAppliesAtOnceAndTheDownloadReplacesAndIsSavedOfflineItStays()
		{
			Hosts("content.example=" + ContentHost());
			content = First;
			Boot();
			WaitUntil(() => Config.Instance.Complete);
			Assert.Equal("9 300 Foxy True", Applied());

			content = Second;
			open.Reset();
			// The gate is closed, so this boot cannot finish its download. The values saved from
			// the first run must already be applied.
			Boot();
			int changes = 0;
			// Subscribing after Boot counts only the change caused by the pending download.
			Config.Instance.OnConfigChanged += delegate { changes++; };
			Assert.Equal("9 300 Foxy True", Applied());
			open.Set();
			WaitUntil(() => Config.Instance.Complete);
			Assert.Equal(1, changes);
			Assert.Equal("4 900 Vixen False", Applied());

			Hosts(null);
			// With no host mapped the download cannot reach the server. Online is false, and the
			// config saved from the second run stays applied.
			Boot();
			WaitUntil(() => Config.Instance.Complete);
			Assert.False(Config.Instance.Online);
			Assert.Equal("4 900 Vixen False", Applied());
		}

		[Fact]
		public void AnHttpErrorAnswerIsNotAppliedAndTheSavedConfigStays()
		{
			Hosts("content.example=" + ContentHost());
			content = First;
			Boot();
			WaitUntil(() => Config.Instance.Complete);

			content = Second;
			// The 500 answer carries Second's body, which must not replace the saved First values.
			status = 500;
			Boot();
			WaitUntil(() => Config.Instance.Complete);
			Assert.Equal("9 300 Foxy True", Applied());
		}

		[Fact]
		public void TheServiceSectionMovesTheServiceCallsToItsHost()
		{
			Hosts("content.example=" + ContentHost() + " api.example=" + Service());
			// The altalor section points service calls at api.example, which the host map sends to
			// the local service.
			content = "{\"altalor\":{\"Url\":\"api.example/v2\"}}";
			Boot();
			WaitUntil(() => Config.Instance.Complete);
			UserJson user = Assert.IsType<UserJson>(Answer(AltaLorManager.Instance.Login(new LoginJson { Email = "ann@example.com", Password = "secret" })));
			Assert.Equal(7, user.Id);
		}

		// Issue 18: the account screen signs in, redeems (a listed code once, no other), asks for a new password and signs out,
		// showing each answer of the service.
		[Fact]
		public void TheAccountScreenShowsWhatTheServiceAnswers()
		{
			Hosts("www.altalor.com=" + Service());
			// The event counters below check that each event fires exactly once across the whole
			// flow.
			StartGame();
			AltaLorManager altaLor = AltaLorManager.Instance;
			int loggedIn = 0, loggedOut = 0, expired = 0;
			altaLor.LoggedIn += delegate { loggedIn++; };
			altaLor.LoggedOut += delegate { loggedOut++; };
			altaLor.SessionExpired += delegate { expired++; };
			Do("click ShowAchievements");
			Do("click ShowAltaLor");
			Valtatro.Dalsarex.GUI.AltaLorUI.Root screen = (Valtatro.Dalsarex.GUI.AltaLorUI.Root)Assert.Single(Host.Commands.Views(), v => v is Valtatro.Dalsarex.GUI.AltaLorUI.Root);

			Do("type Email ann@example.com");
			Do("type Password wrong");
			Do("click Login");
			WaitUntil(() => screen.Message != null);
			Assert.Equal("Invalid password.", screen.Message);
			Assert.False(screen.LoggedIn);

			Do("type Password secret");
			Do("click Login");
			WaitUntil(() => screen.LoggedIn);
			Assert.Equal("Signed in.", screen.Message);
			Assert.Equal(1, loggedIn);
			Assert.Equal(7, AltaLorSession.Instance.User.Id);
			// Me must hand back the same object the session holds, not just an equal one.
			UserJson me = Assert.IsType<UserJson>(Answer(altaLor.Me()));
			Assert.Same(me, AltaLorSession.Instance.User);

			// SPRING is not in the user's rewards and is refused. GOLD succeeds once, and the
			// repeat is refused.
			Do("type Code SPRING");
			Do("click Redeem");
			WaitUntil(() => screen.Message == "Invalid parameter.");
			Do("type Code GOLD");
			Do("click Redeem");
			WaitUntil(() => screen.Message == "Reward redeemed.");
			Do("click Redeem");
			WaitUntil(() => screen.Message == "Invalid parameter.");
			Do("click ForgotPassword");
			WaitUntil(() => screen.Message == "Password reset sent.");

			Do("click Logout");
			WaitUntil(() => !screen.LoggedIn);
			Assert.Equal(1, loggedOut);
			// After logout, Me answers with code 2, and the SessionExpired event fires once.
			Assert.Equal(2, Code(Answer(altaLor.Me())));
			Assert.Equal(1, expired);
			Assert.Equal("Your session has expired.", altaLor.GetErrorMessage(2));
		}

		[Fact]
		public void AServiceAnsweringAnHttpErrorGivesCode1()
		{
			// The content host answers 404 for every path except the config path, so the service
			// call gets an HTTP error.
			Hosts("www.altalor.com=" + ContentHost());
			Boot();
			Assert.Equal(1, Code(Answer(AltaLorManager.Instance.Me())));
		}

		[Fact]
		public void WithoutTheServiceACallGivesTheNetworkError()
		{
			// With no host mapped the call cannot reach any service, and the answer is code 4.
			Hosts(null);
			Boot();
			Assert.Equal(4, Code(Answer(AltaLorManager.Instance.Login(new LoginJson { Email = "ann@example.com", Password = "secret" }))));
			Assert.Equal("Service is taking too long to respond. You might be offline.", AltaLorManager.Instance.GetErrorMessage(4));
		}
	}
}
