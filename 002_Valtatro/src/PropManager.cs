/*
 * Maps prop names to their index in Props so that serialized layouts can refer to prefabs by
 * number. Initialize must run before any lookup, since the dictionary is created there.
 * Replacements redirect one name to another prop's index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropManager : MonoBehaviour
{
	public Prop[] Props;

	Dictionary<string, int> propIndices;

	public void Initialize() {
		propIndices = new Dictionary<string, int>();
		for (int i=0; i<Props.Length;++i) {
			Prop prop = Props[i];
			if (prop == null) continue;
			
			// If two props share a name, the later index wins; null slots are skipped but keep
			// their positions.
			propIndices[prop.name] = i;
		}	
	}

	public void AddReplacement(GameObject toReplace, GameObject replaceWith) {
		if (toReplace == null || replaceWith == null) return;
		// If replaceWith is not a known name, toReplace is mapped to -1 and then looks unknown to
		// GetPropIndex.
		propIndices[toReplace.name] = GetPropIndex(replaceWith.name);
	}

	public int GetPropIndex(string name) {
		if (!propIndices.ContainsKey(name)) {
			return -1;
		}
		return propIndices[name];
	}

	public GameObject GetPropObject(string name) {
		if (!propIndices.ContainsKey(name)) {
			return null;
		}
		int i = propIndices[name];
		return Props[i].gameObject;
	}
}
