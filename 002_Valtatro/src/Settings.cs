/*
 * Holds the player's preferences and persists them through SaveManager under SaveKey: ToJson
 * writes every stored field into one JSON object and FromJson reads the same property names back.
 * Mute, MusicMute, IntroActive and TutorialActive each have an event; Quality and Site save on
 * change but raise none, so anything that depends on them has to read them again itself. Load is
 * meant to run once before the values are used, as SettingsManager does on first access.
 */
using System.Text;
using UnityEngine;
using LitJson;

/// <summary>
/// The player's preferences, persisted as JSON under SaveKey. A setter that changes its value saves
/// at once and then raises the matching *Changed event.
/// </summary>
public class Settings : JsonSerializable
{
	/// <summary>
	/// Static, so changing it moves the saved entry for every Settings instance at once.
	/// </summary>
	public static string SaveKey = "Settings";

	public event SettingsEventHandler MuteChanged;
	public event SettingsEventHandler MusicMuteChanged;
	public event SettingsEventHandler IntroActiveChanged;
	public event SettingsEventHandler TutorialActiveChanged;

	private bool mute;
	private bool musicMute;
	private bool introActive = true;
	private bool tutorialActive = true;
	private int quality = (int)global::Quality.Level.Auto;
	private string site = "altalor";

	public bool Mute
	{
		get { return mute; }
		set
		{
			// Setting the value it already holds returns here, so setting Mute to true twice saves
			// once and raises MuteChanged once.
			if (mute == value)
				return;
			mute = value;
			Save();
			Changed(MuteChanged);
		}
	}

	public bool MusicMute
	{
		get { return musicMute; }
		set
		{
			if (musicMute == value)
				return;
			musicMute = value;
			Save();
			Changed(MusicMuteChanged);
		}
	}

	public bool IntroActive
	{
		get { return introActive; }
		set
		{
			if (introActive == value)
				return;
			introActive = value;
			Save();
			Changed(IntroActiveChanged);
		}
	}

	public bool TutorialActive
	{
		get { return tutorialActive; }
		set
		{
			if (tutorialActive == value)
				return;
			tutorialActive = value;
			Save();
			Changed(TutorialActiveChanged);
		}
	}

	/// <summary>
	/// A Quality.Level stored as int; Auto (the default) asks QualityManager to detect the level.
	/// </summary>
	public int Quality
	{
		get { return quality; }
		set
		{
			if (quality == value)
				return;
			quality = value;
			Save();
		}
	}

	public string Site
	{
		get { return site; }
		set
		{
			if (site == value)
				return;
			site = value;
			Save();
		}
	}

	/// <summary>
	/// Not stored and not written by ToJson; it reports the device language whenever it is read.
	/// </summary>
	public SystemLanguage Language
	{
		get { return Application.systemLanguage; }
	}

	public void Save()
	{
		Singleton<SaveManager>.Instance.Save(SaveKey, this);
	}

	public void Load()
	{
		Singleton<SaveManager>.Instance.Load(SaveKey, this);
	}

	private void Changed(SettingsEventHandler handler)
	{
		// An event with no subscribers is null, so it is checked before being invoked.
		if (handler != null)
			handler(this);
	}

	public string ToJson()
	{
		// The property names written here must match those FromJson reads; renaming one on only
		// one side leaves that setting at its default after the next load.
		StringBuilder builder = new StringBuilder();
		JsonWriter writer = new JsonWriter(builder);
		writer.WriteObjectStart();
		writer.WritePropertyName("Mute");
		writer.Write(mute);
		writer.WritePropertyName("MusicMute");
		writer.Write(musicMute);
		writer.WritePropertyName("IntroActive");
		writer.Write(introActive);
		writer.WritePropertyName("TutorialActive");
		writer.Write(tutorialActive);
		writer.WritePropertyName("Quality");
		writer.Write(quality);
		writer.WritePropertyName("Site");
		writer.Write(site);
		writer.WriteObjectEnd();
		return builder.ToString();
	}

	/// <summary>
	/// Fills the fields directly, so loading neither saves nor raises events. A missing entry keeps
	/// its current value.
	/// </summary>
	public void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		if (data["Mute"] != null) { mute = (bool)data["Mute"]; }
		if (data["MusicMute"] != null) { musicMute = (bool)data["MusicMute"]; }
		if (data["IntroActive"] != null) { introActive = (bool)data["IntroActive"]; }
		if (data["TutorialActive"] != null) { tutorialActive = (bool)data["TutorialActive"]; }
		if (data["Quality"] != null) { quality = (int)data["Quality"]; }
		if (data["Site"] != null) { site = (string)data["Site"]; }
	}
}
