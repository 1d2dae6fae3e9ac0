/*
 * Declares a void callback signature that receives a GUIController.
 */
using UnityEngine;

public delegate void GUIControllerEventHandler(GUIController controller);
