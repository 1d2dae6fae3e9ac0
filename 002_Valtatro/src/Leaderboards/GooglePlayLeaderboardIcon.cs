/*
 * Leaderboard icon for Google Play avatars. Construction asks GooglePlayManager to load the image
 * and listens for the result, leaving Url null until then. Once the saved file matching this
 * avatar arrives, Url points at the local file and DeletePath marks that file for deletion after
 * Load reads it.
 */
using System;
using UnityEngine;

namespace Leaderboards
{
	public class GooglePlayLeaderboardIcon : LeaderboardIcon
	{
		private const float LoadTimeout = 30f;

		private string Id;

		protected GooglePlayLeaderboardIcon(string url)
		{
			Id = GenerateIdFromUrl(url);

			Singleton<GooglePlayManager>.Instance.LoadProfileImage(url);
			Singleton<GooglePlayManager>.Instance.ProfileImageLoaded += OnProfileImageLoaded;
		}

		public static new LeaderboardIcon Get(string url)
		{
			if (url == null)
			{
				LeaderboardIcon icon = new LeaderboardIcon();
				icon.Loaded = true;
				return icon;
			}
			else if (!cached.ContainsKey(url))
			{
				cached.Add(url, new GooglePlayLeaderboardIcon(url));
			}

			return cached[url];
		}

		private void OnProfileImageLoaded(string path)
		{
			string fileId = GenerateIdFromPath(path);
			if (fileId != Id)
				return;
			
			Singleton<GooglePlayManager>.Instance.ProfileImageLoaded -= OnProfileImageLoaded;

			Url = "file://" + path;
			DeletePath = path;
		}

		private string GenerateIdFromUrl(string url)
		{
			int lastSlash = url.LastIndexOf("/");
			string afterLastSlash = url.Substring(lastSlash + 1);
			string beforeLastSlash = url.Substring(0, lastSlash);

			int next = beforeLastSlash.LastIndexOf("/");
			string id = beforeLastSlash.Substring(next + 1);

			// Joins the last two URL segments: ".../x/y" gives "x-y". GenerateIdFromPath must
			// produce the same text from the saved file name, as "/dir/x-y.png" gives "x-y".
			return id + "-" + afterLastSlash;
		}

		private string GenerateIdFromPath(string path)
		{
			int lastSlash = path.LastIndexOf("/");
			int extensionPeriod = path.LastIndexOf(".");
			return path.Substring(lastSlash + 1, extensionPeriod - lastSlash - 1);
		}
	}
}
