/*
 * Keeps a scene-surviving copy of the game's JSON configuration and lets other code pull named
 * sections out of it. Load first restores the locally saved copy through SaveManager. It then
 * starts a coroutine that fetches the remote file over HTTP. A successful response replaces the
 * data, raises OnConfigChanged and is saved locally. Loading and Complete gate the calls, so a
 * second Load is ignored while a fetch is under way or after one has finished.
 */
using UnityEngine;
using System.Collections;
using LitJson;


public class Config : Singleton<Config>, JsonSerializable 
{
    private const string SaveKey = "Config";

    private const string ConfigURL = "https://content.example/game/config_android.json";

    private JsonData data;

    public event ConfigEventHandler OnConfigChanged;

    public bool Online { get; private set; }

    public bool Loading { get; private set; }

    public bool Complete { get; private set; }

    public static void Initialize()
    {
        if (!InstanceExists())
            Create();
    }

    private static bool InstanceExists()
    {
        if (Singleton<Config>.instance != null)
            return true;

        Singleton<Config>.instance = (Config)UnityEngine.Object.FindObjectOfType(typeof(Config));
        return Singleton<Config>.instance != null;
    }

    private static void Create()
    {
        GameObject obj = new GameObject(SaveKey);
        // Adds the component by type name, so SaveKey must stay equal to the class name Config for
        // this to create a Config.
        obj.AddComponent(SaveKey);
    }

    void Awake()
    {
        Online = false;
        Loading = false;
        Complete = false;
        DontDestroyOnLoad(transform.gameObject);
    }

    public void Load()
    {
        if (Loading || Complete)
            return;

        LoadLocal();
        LoadRemote();
    }

    public void LoadRemote()
    {
        if (Loading)
            return;

        Loading = true;
        Complete = false;
        StartCoroutine(RequestRemoteConfig());
    }

    public bool LoadSection(string key, JsonSerializable obj)
    {
        // Returns false and leaves obj unchanged when nothing is loaded yet or the section is
        // null; a parse error is logged and also returns false.
        if (data == null || data[key] == null)
        {
            return false;
        }

        string json = data[key].ToJson();
        if (json == null)
        {
            return false;
        }

        try
        {
            obj.FromJson(json);
        }
        catch (System.Exception exc)
        {
            Debug.LogWarning("Error parsing json data. " + exc.Message);
            return false;
        }

        return true;
    }

    private IEnumerator RequestRemoteConfig()
    {
        HTTP.Request request = new HTTP.Request("GET", Config.ConfigURL);
        request.useCache = false;
        request.enableCookies = false;
        request.Send();

        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // Complete is set even when the request failed, so later Load calls return early and only
        // a direct LoadRemote call fetches again.
        Loading = false;
        Complete = true;

        if (request.exception != null)
        {
            Debug.Log("Network communication error: " + request.exception);
            yield break;
        }

        if (request.response.IsOK)
        {
            // Online is set before parsing, so it stays true even if the body is not valid JSON;
            // the local copy is only overwritten after a successful parse.
            Online = true;
            try
            {
                FromJson(request.response.Text);
            }
            catch (System.Exception exc)
            {
                Debug.LogWarning("Error parsing json data. " + exc.Message);
                yield break;
            }

            SaveLocal();
        }
        else
        { 
            Debug.LogError(request.response.message);
        }
    }

    private void SaveLocal()
    {
        Singleton<SaveManager>.Instance.Save(Config.SaveKey, this);
    }

    private void LoadLocal()
    {
        Singleton<SaveManager>.Instance.Load(Config.SaveKey, this);
    }

    public string ToJson()
    {
        return data.ToJson();
    }

    public void FromJson(string json)
    {
        data = JsonMapper.ToObject(json);

        if (OnConfigChanged != null)
        {
            OnConfigChanged();
        }
    }
}
