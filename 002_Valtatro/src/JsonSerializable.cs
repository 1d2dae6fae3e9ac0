/*
 * Contract for objects that convert to and from a JSON string.
 */
using UnityEngine;

public interface JsonSerializable
{
    string ToJson();

    void FromJson(string json);
}
