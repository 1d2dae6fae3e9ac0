/*
 * Finds the Music components under this object, keyed by GameObject name, and plays a track by
 * name, optionally stopping all others.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : Singleton<MusicManager>
{

    // Private

    Dictionary<string, Music> trackMap;


    // MonoBehaviour Methods

    void Awake()
    {
        // Hook up tracks
        PopulateTrackMap();
    }

    void Start()
    {
    }

    void Update()
    {
    }


    // Methods

    public void PlayTrack(string name, bool solo = true)
    {
        if (!trackMap.ContainsKey(name))
        {
            // An unknown name is ignored.
            return;
        }

        Music track = trackMap[name];
        track.SetPlaying(true);

        // Stop all other tracks if this is "solo"
        if (solo)
        {
            StopOtherTracks(track);
        }
    }

    void PopulateTrackMap()
    {
        trackMap = new Dictionary<string, Music>();

        Music[] tracks = GetComponentsInChildren<Music>();
        foreach (Music track in tracks)
        {
            // Two tracks with the same name make Add throw.
            trackMap.Add(track.name, track);
        }
    }

    void StopOtherTracks(Music track)
    {
        foreach (Music other in trackMap.Values)
        {
            if (other != track)
            {
                other.SetPlaying(false);
            }
        }
    }

}
