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
		const string First = "{\"account\":{\"StartingLives\":9},\"powerUps\":{\"Boost\":{\"0\":{\"Cost\":250}}},\"characters\":{\"Fox\":{\"Name\":\"Foxy\"}},\"gui\":{\"ShowAltaLorButton\":true}}";
		const string Second = "{\"account\":{\"StartingLives\":4},\"powerUps\":{\"Boost\":{\"0\":{\"Cost\":900}}},\"characters\":{\"Fox\":{\"Name\":\"Vixen\"}},\"gui\":{\"ShowAltaLorButton\":false}}";

		HttpListener listener;
		volatile string content;
		volatile int status = 200;
		readonly ManualResetEventSlim open = new ManualResetEventSlim(true);
		AltaLorServer.Server server;

		void IDisposable.Dispose()
		{
			Environment.SetEnvironmentVariable("VALTATRO_HOSTS", null);
			open.Set();
			if (listener != null)
				listener.Close();
			if (server != null)
				server.Dispose();
			Dispose();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Serves `content` with `status` at the config's path (404 for other paths), once `open` is set.
		/// </summary>
		string ContentHost()
		{
			string url = "http://127.0.0.1:" + FreePort() + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(delegate ()
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = listener.GetContext();
						open.Wait();
						string json = content;
						if (context.Request.Url.AbsolutePath != "/game/config_android.json")
							context.Response.StatusCode = 404;
						else
						{
							context.Response.StatusCode = status;
							context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
						}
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
			File.WriteAllText(users, "[{\"id\":7,\"email\":\"ann@example.com\",\"password\":\"secret\",\"name\":\"Ann\"}]");
			server = AltaLorServer.Server.Start(0, users);
			return "http://127.0.0.1:" + server.Port;
		}

		static void Hosts(string map)
		{
			Environment.SetEnvironmentVariable("VALTATRO_HOSTS", map);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>
		/// A fresh run on the same data folder with the managers the config and the service feed, then its first frame.
		/// </summary>
		void Boot()
		{
			Engine.Reset(Data, Data);
			new GameObject("SaveManager").AddComponent<SaveManager>();
			new GameObject("SettingsManager").AddComponent<SettingsManager>();
			new GameObject("ConfigManager").AddComponent<ConfigManager>();
			new GameObject("AccountManager").AddComponent<AccountManager>();
			GameObject powerUps = new GameObject("PowerUpManager");
			GameObject boost = Child(powerUps, "Boost");
			boost.AddComponent<PowerUp>().Id = "Boost";
			Child(boost, "Level0").AddComponent<PowerUpLevel>();
			powerUps.AddComponent<PowerUpManager>();
			GameObject characters = new GameObject("CharacterManager");
			Character fox = Child(characters, "Fox").AddComponent<Character>();
			fox.Id = "Fox";
			fox.Name = "Fox";
			characters.AddComponent<CharacterManager>();
			new GameObject("GUIController").AddComponent<GUIController>();
			new GameObject("AltaLorManager").AddComponent<AltaLorManager>();
			Engine.Frame();
		}

		static void Until(Func<bool> done, double seconds = 10)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < seconds)
			{
				Engine.Frame();
				Thread.Sleep(5);
			}
			Assert.True(done());
		}

		/// <summary>
		/// What the sections set: starting lives, Boost level 0 cost, Fox's name, the GUI's AltaLor button.
		/// </summary>
		static string Applied()
		{
			return AccountManager.Instance.Account.Lives + " " + PowerUpManager.Instance.GetPowerUp("Boost").Levels[0].Cost + " "
				+ CharacterManager.Instance.GetCharacter("Fox").Name + " " + GUIController.Instance.GUIConfig.ShowAltaLorButton;
		}

		/// <summary>
		/// The service's answer: the result on success, the ErrorResult on error.
		/// </summary>
		static object Answer<T>(Responder<T> responder)
		{
			object answer = null;
			responder.Success += delegate (T result) { answer = result; };
			responder.Error += delegate (ErrorResult error) { answer = error; };
			Until(() => answer != null);
			return answer;
		}

		static int Code(object answer)
		{
			return Assert.IsType<ErrorResult>(answer).Code;
		}

		[Fact]
		public void TheSavedConfigAppliesAtOnceAndTheDownloadReplacesAndIsSavedOfflineItStays()
		{
			Hosts("content.example=" + ContentHost());
			content = First;
			Boot();
			Until(() => Config.Instance.Complete);
			Assert.Equal("9 250 Foxy True", Applied());

			content = Second;
			open.Reset();
			Boot();
			int changes = 0;
			Config.Instance.OnConfigChanged += delegate { changes++; };
			Assert.Equal("9 250 Foxy True", Applied());
			open.Set();
			Until(() => Config.Instance.Complete);
			Assert.Equal(1, changes);
			Assert.Equal("4 900 Vixen False", Applied());

			Hosts(null);
			Boot();
			Until(() => Config.Instance.Complete);
			Assert.False(Config.Instance.Online);
			Assert.Equal("4 900 Vixen False", Applied());
		}

		[Fact]
		public void AnHttpErrorAnswerIsNotAppliedAndTheSavedConfigStays()
		{
			Hosts("content.example=" + ContentHost());
			content = First;
			Boot();
			Until(() => Config.Instance.Complete);

			content = Second;
			status = 500;
			Boot();
			Until(() => Config.Instance.Complete);
			Assert.Equal("9 250 Foxy True", Applied());
		}

		[Fact]
		public void TheServiceSectionMovesTheServiceCallsToItsHost()
		{
			Hosts("content.example=" + ContentHost() + " api.example=" + Service());
			content = "{\"altalor\":{\"Url\":\"api.example/v2\"}}";
			Boot();
			Until(() => Config.Instance.Complete);
			UserJson user = Assert.IsType<UserJson>(Answer(AltaLorManager.Instance.Login(new LoginJson { Email = "ann@example.com", Password = "secret" })));
			Assert.Equal(7, user.Id);
		}

		[Fact]
		public void LoginMeRedeemForgotPasswordAndLogoutDoWhatTheServiceAnswers()
		{
			Hosts("www.altalor.com=" + Service());
			Boot();
			AltaLorManager altaLor = AltaLorManager.Instance;
			int loggedIn = 0, loggedOut = 0, expired = 0;
			altaLor.LoggedIn += delegate { loggedIn++; };
			altaLor.LoggedOut += delegate { loggedOut++; };
			altaLor.SessionExpired += delegate { expired++; };

			Answer(altaLor.Login(new LoginJson { Email = "ann@example.com", Password = "secret" }));
			Assert.Equal(1, loggedIn);
			Assert.True(AltaLorSession.Instance.LoggedIn);
			Assert.Equal(7, AltaLorSession.Instance.User.Id);

			UserJson me = Assert.IsType<UserJson>(Answer(altaLor.Me()));
			Assert.Same(me, AltaLorSession.Instance.User);
			Assert.True(Assert.IsType<ServiceResult>(Answer(altaLor.Redeem("GOLD"))).Success);
			Assert.True(Assert.IsType<ServiceResult>(Answer(altaLor.ForgotPassword("ann@example.com"))).Success);

			Answer(altaLor.Logout());
			Assert.Equal(1, loggedOut);
			Assert.False(AltaLorSession.Instance.LoggedIn);

			Assert.Equal(2, Code(Answer(altaLor.Me())));
			Assert.Equal(1, expired);
			Assert.Equal("Your session has expired.", altaLor.GetErrorMessage(2));
		}

		[Fact]
		public void AWrongPasswordGivesItsCodeAndMessageAndNoLogin()
		{
			Hosts("www.altalor.com=" + Service());
			Boot();
			int loggedIn = 0;
			AltaLorManager.Instance.LoggedIn += delegate { loggedIn++; };
			int code = Code(Answer(AltaLorManager.Instance.Login(new LoginJson { Email = "ann@example.com", Password = "wrong" })));
			Assert.Equal(303, code);
			Assert.Equal("Invalid password.", AltaLorManager.Instance.GetErrorMessage(code));
			Assert.Equal(0, loggedIn);
			Assert.False(AltaLorSession.Instance.LoggedIn);
		}

		[Fact]
		public void AServiceAnsweringAnHttpErrorGivesCode1()
		{
			Hosts("www.altalor.com=" + ContentHost());
			Boot();
			Assert.Equal(1, Code(Answer(AltaLorManager.Instance.Me())));
		}

		[Fact]
		public void WithoutTheServiceACallGivesTheNetworkError()
		{
			Hosts(null);
			Boot();
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				// Offline the error comes back inside the call, before a caller could subscribe; the log shows it.
				AltaLorManager.Instance.Login(new LoginJson { Email = "ann@example.com", Password = "secret" });
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("Service Error. Code: 4 Message:Network communication error", log.ToString());
			Assert.Equal("Service is taking too long to respond. You might be offline.", AltaLorManager.Instance.GetErrorMessage(4));
		}
	}
}
