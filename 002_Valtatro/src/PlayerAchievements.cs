/*
 * Keeps one player's progress and completion record for each achievement known to
 * AchievementManager, and saves and loads it as JSON through SaveManager under SaveKey. Records
 * are held in the Achievements list and in achievementMap, which indexes the same objects by
 * AchievementId. Load must run before lookups succeed, because achievementMap is filled only
 * there. Progress and completion changes raise OnAchievementProgress and OnAchievementComplete.
 * Before each save, state that the achievement definition does not mark for saving is cleared.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class PlayerAchievements : JsonSerializable
{
	public static string SaveKey = "Achievements";
	
	/// <summary>
	/// Indexes the same PlayerAchievement objects as Achievements by AchievementId, so both must be
	/// updated together.
	/// </summary>
	private Dictionary<string, PlayerAchievement> achievementMap;
	
	public event PlayerAchievementEventHandler OnAchievementProgress;
	public event PlayerAchievementEventHandler OnAchievementComplete;

	public List<PlayerAchievement> Achievements { get; private set; }

	public PlayerAchievements()
	{
		Initialize();
	}

	/// <summary>
	/// ResetUnsaved runs first, so the in-memory records lose their unsaved state as well as the
	/// written copy.
	/// </summary>
	public void Save()
	{
		ResetUnsaved();
		Singleton<SaveManager>.Instance.Save(SaveKey, this);
	}

	public void Load()
	{
		Singleton<SaveManager>.Instance.Load(SaveKey, this);
		// Uses Dictionary.Add, so a loaded list holding the same AchievementId twice throws here.
		PopulateAchievementMap();
	}

	public PlayerAchievement GetPlayerAchievement(string id)
	{
		if (id == null || !achievementMap.ContainsKey(id))
		{
			return null;
		}
		return achievementMap[id];
	}

	public void CompleteAchievement(string id)
	{
		PlayerAchievement playerAchievement = GetPlayerAchievement(id);
		CompleteAchievement(playerAchievement);
	}

	/// <summary>
	/// Unknown or already complete achievements are ignored, so OnAchievementComplete fires at most
	/// once for each record.
	/// </summary>
	public void CompleteAchievement(PlayerAchievement playerAchievement)
	{
		if (playerAchievement == null || playerAchievement.Complete)
		{
			return;
		}

		playerAchievement.SetComplete();
		AchievementComplete(playerAchievement);
	}

	public void AddAchievementProgress(string id, int amount = 1)
	{
		Achievement achievement = Singleton<AchievementManager>.Instance.GetAchievement(id);
		PlayerAchievement playerAchievement = GetPlayerAchievement(id);
		if (playerAchievement == null || playerAchievement.Complete)
		{
			return;
		}

		playerAchievement.AddProgress(amount);
		// With Goal 5 and Progress 4, adding 1 gives 5, so the achievement completes, and then
		// OnAchievementProgress also fires, after OnAchievementComplete.
		if (playerAchievement.Progress >= achievement.Goal)
		{
			playerAchievement.SetComplete();
			AchievementComplete(playerAchievement);
		}
		AchievementProgress(playerAchievement);
	}

	/// <summary>
	/// Clears every record and saves right away, so the cleared state is written at once.
	/// </summary>
	public void Reset()
	{
		foreach (PlayerAchievement achievement in Achievements)
		{
			achievement.Reset();
		}
		Save();
	}

	private void Initialize()
	{
		Achievements = new List<PlayerAchievement>();
		achievementMap = new Dictionary<string, PlayerAchievement>();
	}

	private void PopulateAchievementMap()
	{
		foreach (PlayerAchievement achievement in Achievements)
		{
			achievementMap.Add(achievement.AchievementId, achievement);
		}
		// Creates blank records for definitions that have no saved entry, so every known
		// achievement has a record after Load.
		AddNewAchievements();
	}

	private void AddNewAchievements()
	{
		List<Achievement> achievements = Singleton<AchievementManager>.Instance.Achievements;
		foreach (Achievement achievement in achievements)
		{
			if (achievementMap.ContainsKey(achievement.Id))
			{
				continue;
			}
			
			PlayerAchievement playerAchievement = new PlayerAchievement();
			playerAchievement.AchievementId = achievement.Id;
			Achievements.Add(playerAchievement);
			achievementMap.Add(playerAchievement.AchievementId, playerAchievement);
		}
	}
	
	private void ResetUnsaved()
	{
		foreach (PlayerAchievement playerAchievement in Achievements)
		{
			Achievement achievement = Singleton<AchievementManager>.Instance.GetAchievement(playerAchievement.AchievementId);
			// Completion is cleared before the Complete check, so an achievement that loses its
			// completion here can also lose its progress below.
			if (!achievement.SaveComplete)
			{
				playerAchievement.ResetComplete();
			}

			if (playerAchievement.Complete)
			{
				continue;
			}

			// Progress is kept for completed achievements, even when SaveProgress is off.
			if (!achievement.SaveProgress)
			{
				playerAchievement.ResetProgress();
			}
		}
	}

	private void AchievementProgress(PlayerAchievement achievement)
	{
		if (OnAchievementProgress != null)
		{
			OnAchievementProgress(achievement);
		}
	}

	private void AchievementComplete(PlayerAchievement achievement)
	{
		if (OnAchievementComplete != null)
		{
			OnAchievementComplete(achievement);
		}
	}

	public string ToJson()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		JsonWriter jsonWriter = new JsonWriter(stringBuilder);
		jsonWriter.WriteObjectStart();
		jsonWriter.WritePropertyName("Achievements");
		jsonWriter.WriteArrayStart();
		// Each record writes its own object into the shared writer, producing an object whose
		// Achievements property is an array of entries.
		foreach (PlayerAchievement achievement in Achievements)
		{
			achievement.ToJson(jsonWriter);
		}
		jsonWriter.WriteArrayEnd();
		jsonWriter.WriteObjectEnd();
		return stringBuilder.ToString();
	}

	public void FromJson(string json)
	{
		Achievements = new List<PlayerAchievement>();
		JsonData jsonData = JsonMapper.ToObject(json);
		JsonData jsonDataAchievements = jsonData["Achievements"];
		if (jsonDataAchievements != null && jsonDataAchievements.IsArray)
		{
			for (int i = 0; i < jsonDataAchievements.Count; i++)
			{
				JsonData jsonDataAchievement = jsonDataAchievements[i];
				PlayerAchievement playerAchievement = new PlayerAchievement();
				playerAchievement.FromJson(jsonDataAchievement);
				// Entries whose id AchievementManager no longer knows are dropped.
				if (Singleton<AchievementManager>.Instance.HasAchievement(playerAchievement.AchievementId))
				{
					Achievements.Add(playerAchievement);
				}
			}
		}
	}
}
