/*
 * Makes sure the Config singleton exists on wake and starts loading it.
 */
using UnityEngine;

public class ConfigManager : Singleton<ConfigManager> 
{
    void Awake()
    {
        Config.Initialize();
        Singleton<Config>.Instance.Load();        
    }
}
