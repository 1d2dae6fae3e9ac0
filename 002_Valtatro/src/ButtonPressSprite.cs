/*
 * Shows Sprite only while the button is held: OnPress records the state and Update copies it to
 * the sprite, writing only when it differs.
 */
using UnityEngine;

public class ButtonPressSprite : MonoBehaviour
{
    public UISprite Sprite;
    private bool isPressed;

    private void Update()
    {
        if (Sprite.enabled != isPressed)
        {
            Sprite.enabled = isPressed;
        }
    }

    public void OnPress(bool isPressed)
    {
        this.isPressed = isPressed;
    }
}
