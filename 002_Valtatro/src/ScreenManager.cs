/*
 * Controls which orientations the screen may auto-rotate to, and locks rotation while the GUI is
 * in its Game state. Start switches Screen.orientation to AutoRotation, which the autorotateTo
 * flags need in order to apply, then applies the stored preference and subscribes to GUIController
 * state changes.
 */
using UnityEngine;

public class ScreenManager : Singleton<ScreenManager>
{
    bool allowAutoRotation;


    public bool AllowAutoRotation
    {
        get
        {
            return allowAutoRotation;
        }

        set
        {
            // The new value is applied immediately, even during the Game state, and it stays in
            // effect until the next GUI state change.
            allowAutoRotation = value;
            EnableAutoRotation(allowAutoRotation);
        }
    }


    void Start()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;

        EnableAutoRotation(allowAutoRotation);

        GUIController.Instance.OnStateChanged += OnGUIStateChanged;
    }

    void OnGUIStateChanged(GUIController controller)
    {
            if (controller.CurrentState == GUIController.GUIState.Game)
             {
                 EnableAutoRotation( false );
             }
             else
             {
                 EnableAutoRotation(allowAutoRotation);
             }
    }


    void EnableAutoRotation(bool enable)
    {
        Screen.autorotateToLandscapeLeft = enable;
        Screen.autorotateToLandscapeRight = enable;
        Screen.autorotateToPortrait = enable;
        Screen.autorotateToPortraitUpsideDown = enable;
    }
}
