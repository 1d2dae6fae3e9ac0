using System.Collections.Generic;
using System.Text;
using LitJson;

/// <summary>
/// The player's counters, persisted as JSON under SaveKey. Ids are free strings; a stat is created
/// the first time it is added to or maximized.
/// </summary>
public class PlayerStats : JsonSerializable
{
	public static string SaveKey = "Stats";

	private List<PlayerStat> stats = new List<PlayerStat>();
	private Dictionary<string, PlayerStat> statMap = new Dictionary<string, PlayerStat>();

	public void Save()
	{
		Singleton<SaveManager>.Instance.Save(SaveKey, this);
	}

	public void Load()
	{
		Singleton<SaveManager>.Instance.Load(SaveKey, this);
	}

	/// <summary>
	/// Null for an id that has never been added.
	/// </summary>
	public PlayerStat GetPlayerStat(string id)
	{
		PlayerStat stat;
		statMap.TryGetValue(id, out stat);
		return stat;
	}

	public void Add(string id, double amount)
	{
		GetOrCreate(id).Value += amount;
	}

	/// <summary>
	/// Keeps the larger of the stored value and amount.
	/// </summary>
	public void Maximize(string id, double amount)
	{
		PlayerStat stat = GetOrCreate(id);
		stat.Value = System.Math.Max(stat.Value, amount);
	}

	/// <summary>
	/// Sets every stat back to 0. This does not save.
	/// </summary>
	public void Reset()
	{
		foreach (PlayerStat stat in stats)
		{
			stat.Value = 0;
		}
	}

	private PlayerStat GetOrCreate(string id)
	{
		PlayerStat stat = GetPlayerStat(id);
		if (stat == null)
		{
			stat = new PlayerStat();
			stat.Id = id;
			stats.Add(stat);
			statMap.Add(id, stat);
		}
		return stat;
	}

	public string ToJson()
	{
		StringBuilder builder = new StringBuilder();
		JsonWriter writer = new JsonWriter(builder);
		writer.WriteObjectStart();
		writer.WritePropertyName("Stats");
		writer.WriteArrayStart();
		foreach (PlayerStat stat in stats)
		{
			stat.ToJson(writer);
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		return builder.ToString();
	}

	public void FromJson(string json)
	{
		stats = new List<PlayerStat>();
		statMap = new Dictionary<string, PlayerStat>();
		JsonData data = JsonMapper.ToObject(json);
		JsonData statsData = data["Stats"];
		if (statsData != null && statsData.IsArray)
		{
			for (int i = 0; i < statsData.Count; i++)
			{
				PlayerStat stat = new PlayerStat();
				stat.FromJson(statsData[i]);
				stats.Add(stat);
				statMap.Add(stat.Id, stat);
			}
		}
	}
}
