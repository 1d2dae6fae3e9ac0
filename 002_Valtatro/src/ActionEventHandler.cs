/*
 * Declares a void callback signature that receives an Action.
 */
using System;
using UnityEngine;

public delegate void ActionEventHandler(Action action);
