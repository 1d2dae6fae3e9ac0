/*
 * Persists JSON-serializable state in PlayerPrefs under keys chosen by the caller, passing the
 * JSON through StringCipher with a fixed passphrase. LatestData holds the last JSON string that
 * was saved or successfully decrypted. Load leaves the state untouched when decryption fails or
 * yields empty text, and it logs parse errors instead of throwing.
 */
using System;
using UnityEngine;

public class SaveManager : Singleton<SaveManager>
{
    private const string PASSPHRASE = "PASSPHRASE_PLACEHOLDER";

    public string LatestData;


    public void Save(string key, JsonSerializable state)
    {
        string data = state.ToJson();
        LatestData = data;
        PlayerPrefs.SetString(key, StringCipher.Encrypt(data, PASSPHRASE));
    }


    public void Load(string key, JsonSerializable state)
    {
        // A missing key gives an empty string, which goes to Decrypt like any other value. An
        // exception there ends Load with only a warning.
        string data = PlayerPrefs.GetString(key);

        try
        {
            data = StringCipher.Decrypt(data, PASSPHRASE);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error decrypting save data. " + e.Message);
            return;
        }

        if (string.IsNullOrEmpty(data))
            return;

        LatestData = data;

        try
        {
            state.FromJson(data);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing json data. " + e.Message);
        }
    }


    public void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }


    public void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
