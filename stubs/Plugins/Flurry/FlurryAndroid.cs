// Stand-in for the Flurry Android analytics plugin (FlurryAndroid); the plugin is not available
// here. Every call is kept in FlurryAndroid.Events and written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	public class Entry
	{
		// "onStartSession", "onEndSession", "logEvent" or "endTimedEvent".
		public string Method;
		// The event name, or the API key for onStartSession; null for onEndSession.
		public string Name;
		// A copy of the event's parameters; empty when none were sent.
		public Dictionary<string, string> Parameters;
		public bool IsTimed;
	}

	public static readonly List<Entry> Events = new List<Entry>();

	public static void onStartSession(string apiKey, bool initializeAds, bool initializeWallet, bool enableTestAds)
	{
		Record("onStartSession", apiKey, null, false);
	}

	public static void onEndSession()
	{
		Record("onEndSession", null, null, false);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Record("logEvent", eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Record("logEvent", eventName, parameters, isTimed);
	}

	public static void endTimedEvent(string eventName)
	{
		Record("endTimedEvent", eventName, null, false);
	}

	private static void Record(string method, string name, Dictionary<string, string> parameters, bool isTimed)
	{
		Entry entry = new Entry();
		entry.Method = method;
		entry.Name = name;
		entry.Parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
		entry.IsTimed = isTimed;
		Events.Add(entry);
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in entry.Parameters)
		{
			pairs.Add(p.Key + "=" + p.Value);
		}
		Debug.Log("Flurry " + method + (name == null ? "" : " " + name) + (pairs.Count > 0 ? " {" + string.Join(", ", pairs) + "}" : "") + (isTimed ? " (timed)" : ""));
	}
}
