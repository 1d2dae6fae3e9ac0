/*
 * Records a passed leaderboard entry and when it was passed. It reads and writes the record as
 * JSON through LitJson, and it counts a pass as expired two weeks after PassTime.
 */
using System;
using LitJson;
using UnityEngine;

namespace Leaderboards
{
    public class PlayerPass
    {

        // Public
        public const int TimeToExpire = 14 * 24 * 60 * 60; // Two weeks in seconds


        // Public
        public string Id;
        public string Name;
        public int Score;
        public int Rank;
        public long PassTime;


        // Public accessors

        public int TimeSincePass
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                // PassTime holds UTC ticks of 100 ns, so the difference is turned into whole
                // seconds and rounded down.
                TimeSpan delta = new TimeSpan(now.Ticks - PassTime);

                return Mathf.FloorToInt((float)delta.TotalSeconds);
            }
        }

        public bool Expired
        {
            get
            {
                // A pass expires only after more than 1,209,600 seconds.
                return TimeSincePass > TimeToExpire;
            }
        }


        // Methods

        public static PlayerPass CreateFromEntry(LeaderboardEntry entry)
        {
            PlayerPass p = new PlayerPass();

            p.Id = entry.Id;
            p.Name = entry.Name;
            p.Score = entry.Score;
            p.Rank = entry.Rank;

            // Stores UTC ticks, which TimeSincePass compares against the current UTC ticks.
            p.PassTime = DateTime.UtcNow.Ticks;

            return p;
        }

        public void ToJson(JsonWriter writer)
        {
            writer.WriteObjectStart();

            writer.WritePropertyName("Id");
            writer.Write(Id);

            writer.WritePropertyName("Name");
            writer.Write(Name);

            writer.WritePropertyName("Score");
            writer.Write(Score);

            writer.WritePropertyName("Rank");
            writer.Write(Rank);

            writer.WritePropertyName("PassTime");
            writer.Write(PassTime);

            writer.WriteObjectEnd();
        }

        public void FromJson(JsonData data)
        {
            // This field is required
            Id = (string)data["Id"];

            // A property holding null leaves its field at the default.
            if (data["Name"] != null)
            {
                Name = (string)data["Name"];
            }

            if (data["Score"] != null)
            {
                Score = (int)data["Score"];
            }

            if (data["Rank"] != null)
            {
                Rank = (int)data["Rank"];
            }

            if (data["PassTime"] != null)
            {
                PassTime = (long)data["PassTime"];
            }
        }

    }
}
