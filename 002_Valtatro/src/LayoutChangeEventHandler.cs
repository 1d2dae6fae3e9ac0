/*
 * Void callback signature receiving a layout name and integer difficulty.
 */
using UnityEngine;

public delegate void LayoutChangeEventHandler(string name, int difficulty);
