// Stand-in for Unity's data and web access (PlayerPrefs, Resources, TextAsset, WWW) (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Kept as JSON in PlayerPrefs.json in the data folder, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath
		{
			get { return Application.persistentDataPath == null ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		internal static void Load()
		{
			string path = FilePath;
			values = path != null && File.Exists(path)
				? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
				: new Dictionary<string, string>();
		}

		static void Write()
		{
			string path = FilePath;
			if (path == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(values));
		}

		public static void SetString(string key, string value) { values[key] = value; Write(); }
		public static string GetString(string key) { string v; return values.TryGetValue(key, out v) ? v : ""; }
		public static void DeleteKey(string key) { if (values.Remove(key)) Write(); }
		public static void DeleteAll() { values.Clear(); Write(); }
	}

	public class TextAsset : Object
	{
		byte[] data;
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }

		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	public static class Resources
	{
		internal static string folder;

		// A TextAsset from <path>.bytes or <path>.txt in the Resources folder; null when missing.
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Only TextAsset or a base type of it loads in this stub; for any other type it gives
			// null, unlike Unity's Resources.Load, which also loads textures, audio and other
			// assets.
			if (folder == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			// Only .bytes and .txt files are found here, whereas Unity also imports .json, .csv
			// and .xml files as TextAsset.
			foreach (string ext in new[] { ".bytes", ".txt" })
			{
				string file = Path.Combine(folder, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}
	}

	// VALTATRO_HOSTS ("host=http://127.0.0.1:port ...") points named hosts at this machine.
	public static class HostMap
	{
		// The URL to fetch: rewritten for a mapped host, unchanged for loopback and file URLs,
		// null when the device would be offline.
		public static string Resolve(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return null;
			if (uri.IsFile) return url;
			string map = Environment.GetEnvironmentVariable("VALTATRO_HOSTS") ?? "";
			foreach (string entry in map.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = entry.IndexOf('=');
				if (eq > 0 && string.Equals(entry.Substring(0, eq), uri.Host, StringComparison.OrdinalIgnoreCase))
					return entry.Substring(eq + 1).TrimEnd('/') + uri.PathAndQuery;
			}
			return uri.IsLoopback ? url : null;
		}
	}

	// A real HTTP GET on a background task; file URLs read the file.
	public class WWW : YieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return done; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
		/// <summary>
		/// Same readable texture as texture in this stub, unlike Unity, which gives one whose
		/// pixels cannot be read back.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public WWW(string url)
		{
			this.url = url;
			string target = HostMap.Resolve(url);
			if (target == null)
			{
				Uri uri;
				error = "Could not resolve host: " + (Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url);
				done = true;
			}
			else if (new Uri(target).IsFile)
			{
				try { data = File.ReadAllBytes(new Uri(target).LocalPath); }
				catch (Exception e) { error = e.Message; }
				done = true;
			}
			else Task.Run(() => Fetch(target));
		}

		async Task Fetch(string target)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(target))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			done = true;
		}
	}
}
