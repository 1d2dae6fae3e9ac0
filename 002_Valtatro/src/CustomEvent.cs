/*
 * Describes an event by name, string parameters and a checkpoint flag.
 */
using UnityEngine;
using System.Collections.Generic;

public interface CustomEvent
{
    string Name { get; }
    Dictionary<string, string> Parameters { get; }

    bool IsCheckpoint { get; }
}
