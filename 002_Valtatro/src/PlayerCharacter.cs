/*
 * Holds one character's saved unlock and reward flags, writes them as a JSON object into a shared
 * writer, and resolves the full character through CharacterManager.
 */
using UnityEngine;
using LitJson;

public class PlayerCharacter
{
    public string CharacterId;
    public bool Unlocked;
    public bool RewardRedeemed;
    
    public Character GetCharacter()
    {
        return Singleton<CharacterManager>.Instance.GetCharacter(CharacterId);
    }
    
    public void ToJson(JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("CharacterId");
        writer.Write(CharacterId);
        writer.WritePropertyName("Unlocked");
        writer.Write(Unlocked);
        writer.WritePropertyName("RewardRedeemed");
        writer.Write(RewardRedeemed);
        writer.WriteObjectEnd();
    }
    
    public void FromJson(JsonData data)
    {
        // CharacterId is read without a check; the two flags are optional and keep their current
        // values when their entry is null.
        CharacterId = (string)data["CharacterId"];
        if (data["Unlocked"] != null)
        	Unlocked = (bool)data["Unlocked"];
        if (data["RewardRedeemed"] != null)
        	RewardRedeemed = (bool)data["RewardRedeemed"];
    }
}
