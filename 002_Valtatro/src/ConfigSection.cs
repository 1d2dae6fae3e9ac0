/*
 * Wraps one parsed JSON object and returns its members by id, or null for an empty id or before
 * FromJson; ToJson always returns null.
 */
using UnityEngine;
using LitJson;

public class ConfigSection : JsonSerializable 
{
    private JsonData data;
    
    public JsonData GetData(string id)
    {
        if (data == null || id == null || id.Length <= 0)
            return null;

        return data[id];
    }

    public string ToJson ()
    {
        return null;
    }

    public void FromJson (string json)
    {
        data = JsonMapper.ToObject(json);
    }
}
