/*
 * Indexes the inspector-assigned Stat list by Id and owns the player's stat values, forwarding
 * adds, maxima, resets and saves to PlayerStats. Awake must run before any other member is used,
 * since it builds the map and loads PlayerStats.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class StatManager : Singleton<StatManager> 
{	
	public List<Stat> Stats = new List<Stat> ();
	public PlayerStats PlayerStats { get; private set; }
	
	private Dictionary<string,Stat> statMap;
	
	void Awake()
	{
		PopulateStatMap ();
		LoadPlayerStats ();
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public bool HasStat(string id)
	{
		return statMap.ContainsKey (id);
	}

	public Stat GetStat(string id)
	{
		if (HasStat (id) == false) return null;
		return statMap [id];
	}

	public PlayerStat GetPlayerStat(string id)
	{
		return PlayerStats.GetPlayerStat (id);
	}

	public void Add(string id, double amount = 1)
	{
		PlayerStats.Add (id, amount);
	}

	public void Maximize(string id, double amount)
	{
		PlayerStats.Maximize (id, amount);
	}

	public void ResetPlayerStats()
	{
		PlayerStats.Reset (); 
	}

	public void SavePlayerStats()
	{
		PlayerStats.Save ();
	}

	public string GetRange(string id, int rangeSize = 10, int max = 200)
	{
		PlayerStat s = GetPlayerStat (id);
		if (s != null)
		{
			// The value is truncated to int and bucketed, so with the defaults 37 gives "30-39"
			// and 250 gives "200+".
			return StringUtils.GetRange ((int)s.Value, rangeSize, max);
		}

		return string.Empty;
	}

	private void PopulateStatMap()
	{
		statMap = new Dictionary<string, Stat>();
		int sortIndex = 0;
		foreach(Stat s in Stats)
		{
			s.SortIndex = sortIndex++;
			// Each Stat's SortIndex is its position in Stats, and a repeated Id makes
			// Dictionary.Add throw.
			statMap.Add(s.Id, s);
		}
	}

	private void LoadPlayerStats()
	{
		PlayerStats = new PlayerStats ();
		PlayerStats.Load ();
	}
}
