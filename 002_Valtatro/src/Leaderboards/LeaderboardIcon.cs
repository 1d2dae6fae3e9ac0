/*
 * Avatar image for leaderboard entries, cached per URL in a dictionary shared with subclasses, so
 * the first Get for a URL decides which class serves it. Load is a coroutine that downloads the
 * texture once. A failure sets Error, after which CanLoad stays false and no retry is made.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace Leaderboards
{
	public class LeaderboardIcon
	{
		protected static Dictionary<string, LeaderboardIcon> cached = new Dictionary<string, LeaderboardIcon>();

		public string Url { get; protected set;}
		public Texture2D Texture { get; protected set; }

		public bool Loading { get; protected set; }
		public bool Loaded;
		public bool Error { get; protected set; }

		protected string DeletePath;

		public LeaderboardIcon()
		{
			Texture = null;
		}

		public LeaderboardIcon(Texture2D texture)
		{
			Texture = texture;
		}

		protected LeaderboardIcon(string url)
		{
			Url = url;
		}

		public bool CanLoad
		{
			get
			{
				return !Loaded && !Error && !Loading && Url != null;
			}
		}

		public static LeaderboardIcon Get(string url)
		{
			// A null URL gets a fresh, uncached icon that is already marked Loaded and has no
			// texture.
			if (url == null)
			{
				LeaderboardIcon icon = new LeaderboardIcon();
				icon.Loaded = true;
				return icon;
			}
			else if (!cached.ContainsKey(url))
			{
				cached.Add(url, new LeaderboardIcon(url));
			}

			return cached[url];
		}

		public virtual IEnumerator Load()
		{
			// Concurrent Load calls wait frame by frame for the running one, then return without
			// downloading again because Loaded or Error is set.
			while (Loading)
			{
				yield return new WaitForEndOfFrame();
			}

			if (Loaded || Error)
			{
				yield return null;
			}
			else if (Url == null || Url.Length == 0)
			{
				yield return null;
			}
			else
			{
				Loading = true;

				WWW request = new WWW(Url);
				yield return request;
				if (request.error != null)
				{
					Debug.Log("Failed to load icon: " + Url + ", error: " + request.error);
					Error = true;
				}
				else
				{
					Texture = request.textureNonReadable;
					Loaded = true;

					if (DeletePath != null && DeletePath.Length > 0)
					{
						File.Delete(DeletePath);
					}
				}

				Loading = false;
			}
		}
	}
}
