using System.Collections;
using UnityEngine;

// WARNING - It looks like this also affects sub-button activation
// Thus this should not be used for actions which expect something to appear that is disabled
//
public class ButtonClickSpamFilter : MonoBehaviour
{
    public float Delay = 1;

    private bool useTouch = false;
    private bool useMouse = false;
    private float enableTime = 0;
    private bool isFiltering = false;

    private void Start()
    {
        // Cache the platform...
        RuntimePlatform platform = Application.platform;
        // Input is later restored from this platform check, not from the handler's earlier
        // settings. Only Android and iPhone count as touch.
        bool isTouch = (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer);
        useMouse = !isTouch;
        useTouch = isTouch;
    }

    public void OnClick()
    {
        // Clicks during an active filter are ignored. A coroutine cannot start on an inactive
        // object.
        if (!isFiltering && gameObject.activeInHierarchy)
        {
            StartCoroutine(SpamFilterCoroutine());
        }
    }

    /* This fixes things if the game is made inactive when the spam is being filtered
**/
    public void OnDisable()
    {
        // Once the object is deactivated the coroutine stops, so input is restored here to avoid
        // leaving it off for good.
        if (isFiltering)
        {
            EnableInput();
        }
    }

    private IEnumerator SpamFilterCoroutine()
    {
        enableTime = Time.realtimeSinceStartup + Delay;

        // This switches off mouse and touch on the shared UICamera handler, so all UI input is
        // blocked, not just this button.
        DisableInput();

        // Wait for the appointed time.
        while (isFiltering && Time.realtimeSinceStartup < enableTime)
        {
            // The loop also ends early if EnableInput has already cleared isFiltering.
            yield return null;
        }

        EnableInput();
    }

    private void DisableInput()
    {
        if (isFiltering)
        {
            return;
        }

        if (UICamera.eventHandler)
        {
            UICamera.eventHandler.useMouse = false;
            UICamera.eventHandler.useTouch = false;
        }
        isFiltering = true;
    }

    private void EnableInput()
    {

        if (!isFiltering)
        {
            return;
        }

        if (UICamera.eventHandler)
        {
            UICamera.eventHandler.useMouse = useMouse;
            UICamera.eventHandler.useTouch = useTouch;
        }
        isFiltering = false;
    }
}
