// Stand-in for the game's web account service (login, user, logout, forgotten password, reward redemption), served on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace AltaLorServer
{
	/// <summary>
	/// A small HTTP/1.1 server (one request per connection). It answers auth/login, user/me,
	/// auth/logout, auth/forgotpassword and reward/redeem under any path prefix such as /api.
	/// Failures are HTTP 200 with { "success": false, "code", "message" }, as the game reads them.
	/// The users file is a JSON array of { "id": int, "email": string, "password": string, "name": string,
	/// "rewards": [string] }; rewards, which may be left out, are the codes the user may redeem, each once.
	/// </summary>
	public class Server : IDisposable
	{
		const string CookieName = "session";
		const string RewardSecret = "REWARD_SIGNATURE_SECRET";

		readonly TcpListener listener;
		readonly List<JsonElement> users = new List<JsonElement>();
		readonly Dictionary<string, JsonElement> sessions = new Dictionary<string, JsonElement>();
		readonly HashSet<string> redeemed = new HashSet<string>();

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		Server(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>Starts serving on 127.0.0.1:port; port 0 takes a free port (read it from Port).</summary>
		public static Server Start(int port, string usersFile)
		{
			Server server = new Server(port);
			foreach (JsonElement user in JsonDocument.Parse(File.ReadAllText(usersFile)).RootElement.EnumerateArray())
				server.users.Add(user);
			server.listener.Start();
			new Thread(server.Serve) { IsBackground = true }.Start();
			return server;
		}

		public void Stop()
		{
			listener.Stop();
		}

		public void Dispose()
		{
			Stop();
		}

		static void Main(string[] args)
		{
			Server server = Start(int.Parse(args[0]), args[1]);
			Console.WriteLine("Listening on http://127.0.0.1:" + server.Port + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(delegate { Answer(client); });
			}
		}

		void Answer(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					string[] head = ReadHead(stream).Split("\r\n");
					string[] requestLine = head[0].Split(' ');
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (int i = 1; i < head.Length; i++)
					{
						int colon = head[i].IndexOf(':');
						if (colon > 0)
							headers[head[i].Substring(0, colon).Trim()] = head[i].Substring(colon + 1).Trim();
					}
					string length;
					byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
					for (int read = 0; read < body.Length; )
						read += Math.Max(1, stream.Read(body, read, body.Length - read));
					string path = requestLine[1].Split('?')[0].TrimEnd('/');
					string cookie;
					string setCookie = null;
					string json;
					lock (sessions)
						json = Handle(requestLine[0], path, Encoding.UTF8.GetString(body), headers.TryGetValue("Cookie", out cookie) ? SessionToken(cookie) : null, ref setCookie);
					byte[] content = Encoding.UTF8.GetBytes(json ?? "");
					string response = (json == null ? "HTTP/1.1 404 Not Found\r\n" : "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\n")
						+ (setCookie == null ? "" : "Set-Cookie: " + setCookie + "\r\n")
						+ "Content-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
					stream.Write(Encoding.ASCII.GetBytes(response));
					stream.Write(content);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}

		/// <summary>The answer's JSON, or null for an unknown path (404).</summary>
		string Handle(string method, string path, string body, string token, ref string setCookie)
		{
			JsonElement input = body.Length > 0 ? JsonDocument.Parse(body).RootElement : default(JsonElement);
			JsonElement user = default(JsonElement);
			bool signedIn = token != null && sessions.TryGetValue(token, out user);

			if (method == "POST" && path.EndsWith("/auth/login"))
			{
				JsonElement found = FindUser(Text(input, "email"));
				if (found.ValueKind == JsonValueKind.Undefined)
					return Error(301, "Email not found.");
				if (Text(found, "password") != Text(input, "password"))
					return Error(303, "Invalid password.");
				token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
				sessions[token] = found;
				setCookie = CookieName + "=" + token + "; Path=/";
				return UserJson(found);
			}
			if (method == "GET" && path.EndsWith("/user/me"))
				return signedIn ? UserJson(user) : Error(2, "Session expired.");
			if (method == "POST" && path.EndsWith("/auth/logout"))
			{
				if (token != null)
					sessions.Remove(token);
				setCookie = CookieName + "=; Path=/; Max-Age=0";
				return "{\"success\":true}";
			}
			if (method == "POST" && path.EndsWith("/auth/forgotpassword"))
				return FindUser(Text(input, "value")).ValueKind == JsonValueKind.Undefined ? Error(400, "Email not found.") : "{\"success\":true}";
			if (method == "POST" && path.EndsWith("/reward/redeem"))
			{
				if (!signedIn)
					return Error(2, "Session expired.");
				string code = Text(input, "token");
				if (Text(input, "sig") != Md5(user.GetProperty("id").GetInt32() + code + RewardSecret) || !Listed(user, code)
					|| !redeemed.Add(user.GetProperty("id").GetInt32() + ":" + code))
					return Error(100, "Invalid parameter.");
				return "{\"success\":true}";
			}
			return null;
		}

		static string ReadHead(NetworkStream stream)
		{
			StringBuilder head = new StringBuilder();
			while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
			{
				int b = stream.ReadByte();
				if (b < 0)
					throw new IOException("Connection closed before the request ended.");
				head.Append((char)b);
			}
			return head.ToString(0, head.Length - 4);
		}

		static string SessionToken(string cookieHeader)
		{
			foreach (string pair in cookieHeader.Split(';'))
			{
				string[] nameValue = pair.Trim().Split('=', 2);
				if (nameValue.Length == 2 && nameValue[0] == CookieName && nameValue[1].Length > 0)
					return nameValue[1];
			}
			return null;
		}

		JsonElement FindUser(string email)
		{
			foreach (JsonElement user in users)
			{
				if (email != null && string.Equals(Text(user, "email"), email, StringComparison.OrdinalIgnoreCase))
					return user;
			}
			return default(JsonElement);
		}

		static bool Listed(JsonElement user, string code)
		{
			JsonElement rewards;
			if (user.TryGetProperty("rewards", out rewards) && rewards.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement reward in rewards.EnumerateArray())
				{
					if (reward.ValueKind == JsonValueKind.String && reward.GetString() == code)
						return true;
				}
			}
			return false;
		}

		static string Text(JsonElement element, string name)
		{
			JsonElement value;
			if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String)
				return value.GetString();
			return null;
		}

		static string UserJson(JsonElement user)
		{
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "success", true },
				{ "id", user.GetProperty("id").GetInt32() },
				{ "email", Text(user, "email") },
				{ "name", Text(user, "name") },
			});
		}

		static string Error(int code, string message)
		{
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "success", false },
				{ "code", code },
				{ "message", message },
			});
		}

		static string Md5(string s)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
		}
	}
}
