/*
 * Stores the player's passes keyed by entry Id and saves them through SaveManager under the key
 * "Passes". ToJson writes an object with a "passes" array, and FromJson rebuilds the map from one.
 * Expired passes are left out when writing, so they vanish after a save and load.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

namespace Leaderboards
{
    public class PlayerPasses : JsonSerializable
    {

        // Private
        private Dictionary<string, PlayerPass> passMap = new Dictionary<string, PlayerPass>();


        // Public
        public static string SaveKey = "Passes";


        // Methods

        public void Save()
        {
            Singleton<SaveManager>.Instance.Save(SaveKey, this);
        }

        public void Load()
        {
            Singleton<SaveManager>.Instance.Load(SaveKey, this);
        }

        public void Reset()
        {
            passMap.Clear();
            Save();
        }

        public bool HasPassed(LeaderboardEntry entry)
        {
            return passMap.ContainsKey(entry.Id);
        }

        public void Pass(LeaderboardEntry entry)
        {
            // A repeat pass keeps the first record and its original PassTime.
            if (HasPassed(entry))
            {
                return;
            }

            Add(PlayerPass.CreateFromEntry(entry));
        }

        void Add(PlayerPass pass)
        {
            passMap[pass.Id] = pass;
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter writer = new JsonWriter(sb);

            writer.WriteObjectStart();

            writer.WritePropertyName("passes");
            writer.WriteArrayStart();
            foreach (PlayerPass pass in passMap.Values)
            {
                // Expired passes stay in memory but are not written out.
                if (pass.Expired)
                {
                    continue;
                }
                pass.ToJson(writer);
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();

            return sb.ToString();
        }

        public void FromJson(string json)
        {
            // Any existing passes are dropped. If two records share an Id, the later one replaces
            // the earlier.
            passMap = new Dictionary<string, PlayerPass>();

            JsonData root = JsonMapper.ToObject(json);

            JsonData passes = root["passes"];
            if (passes != null && passes.IsArray)
            {
                for (int i = 0; i < passes.Count; ++i)
                {
                    JsonData passData = passes[i];

                    PlayerPass pass = new PlayerPass();
                    pass.FromJson(passData);
                    Add(pass);
                }
            }
        }

    }
}
