/*
 * Keeps its GameObject alive for one rendered frame, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class PrewarmShaders : MonoBehaviour 
{
    void Start()
    {
        StartCoroutine(PrewarmComplete());
    }

    IEnumerator PrewarmComplete()
    {
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
}
