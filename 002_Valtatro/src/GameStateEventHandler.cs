/*
 * Declares a void callback signature that receives a GameState.
 */
using UnityEngine;

public delegate void GameStateEventHandler(GameState state);
