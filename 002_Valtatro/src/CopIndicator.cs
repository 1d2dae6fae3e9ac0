/*
 * Draws a marker for the active cop along the bottom edge of the UI, updating each frame in a
 * fixed order: visibility, attack animation, placement, then colour. Only the horizontal position
 * follows the cop's projected screen point, the roll points toward it, and the tint flashes
 * through a gradient with an alpha that rises when the cop is behind the player at a moderate
 * distance.
 */
using UnityEngine;

public class CopIndicator : MonoBehaviour
{
	public Vector2 Margin;
	public float UpdateSpeed = 2.0f;
	public float FlashSpeed = 15.0f;
	public float NearDistance = 4.0f;
	public float MidDistance = 6.0f;
	public float FarDistance = 40.0f;
	public float Alpha = 0.5f;
	public float AttackAlpha;
	public Gradient Colors;
	public GameObject Indicator;
	public UIRoot uiRoot;

	private Vector3 targetPosition;
	/// <summary>
	/// Smoothed alpha kept across frames so the marker fades instead of popping.
	/// </summary>
	private float targetAlpha;
	
	private void Awake()
	{
		// Starts fully transparent so nothing shows before the first colour update.
		SetColor(Color.clear);
		UpdateVisibility();
		
		uiRoot = transform.root.GetComponentInChildren<UIRoot>();
	}

	private void Update()
	{
		UpdateVisibility();
		UpdateAnimation();
		UpdateTransform();
		UpdateColor();
	}

	private void UpdateVisibility()
	{
		Indicator.renderer.enabled = Singleton<CopManager>.Instance.CopActive;
	}

	private void UpdateAnimation()
	{
		if (!Singleton<CopManager>.Instance.CopActive)
			return;
		
		CopController cop = Singleton<CopManager>.Instance.ActiveCop;
		// Checking isPlaying means the animation is started or stopped once per change of
		// AboutToAttack, not restarted every frame.
		if (cop.AboutToAttack && !animation.isPlaying)
		{
			animation.Play();
		}
		else if (!cop.AboutToAttack && animation.isPlaying)
		{
			animation.Stop();
			// Resets to the resting scale and removes the attack term from the alpha sum in
			// UpdateColor.
			transform.localScale = Vector3.one;
			AttackAlpha = 0.0f;
		}
	}

	private void UpdateTransform()
	{
		if (!Singleton<CopManager>.Instance.CopActive)
			return;
		
		CopController cop = Singleton<CopManager>.Instance.ActiveCop;
		Camera camera = Singleton<CameraController>.Instance.camera;
		// Converts screen pixels to UI units; manualHeight 720 on a 1080-pixel screen gives scale
		// 0.667.
		float scale = (float)uiRoot.manualHeight / Screen.height;
		float width = Screen.width * scale * 0.5f;
		float height = uiRoot.manualHeight * 0.5f;
		
		Vector3 position = camera.WorldToScreenPoint(cop.transform.position);
		position.x *= scale;
		position.x -= width;
		position.y -= height;
		position.x = Mathf.Clamp(position.x, -width + Margin.x, width - Margin.x);
		// Replaces y, so the marker stays pinned Margin.y above the bottom edge and only x tracks
		// the cop.
		position.y = -height + Margin.y;
		targetPosition = Vector3.Lerp(targetPosition, position, Time.deltaTime * UpdateSpeed);
		transform.localPosition = targetPosition;

		Vector3 direction = position.normalized;
		// Vector3.Angle is unsigned (0 to 180), so the roll lies between -90 and 90 degrees.
		float angle = Vector3.Angle(direction, Vector3.left) - 90.0f;
		
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);		
	}

	private void UpdateColor()
	{
		if (!Singleton<CopManager>.Instance.CopActive)
			return;
		
		CopController cop = Singleton<CopManager>.Instance.ActiveCop;
		
		float distance = cop.DistanceToPlayer;
		// rampUp climbs from 0 at NearDistance to 1 at MidDistance, and rampDown falls from 1 at
		// MidDistance to 0 at FarDistance; with the defaults, distance 5 gives 0.5 * 1, times
		// Alpha 0.5, for 0.25.
		float rampUp = Mathf.Clamp01(Mathf.Lerp(0.0f, 1.0f, (distance - NearDistance) / (MidDistance - NearDistance)));
		float rampDown = Mathf.Clamp01(Mathf.Lerp(0.0f, 1.0f, (FarDistance - distance) / (FarDistance - MidDistance)));
		// Zero when the player is dead or the cop is not behind, hiding the marker whatever the
		// distance.
		float behind = Singleton<GameManager>.Instance.Player.Dead || !cop.IsBehind ? 0 : 1;
		float alpha = (rampUp * rampDown + AttackAlpha) * behind * Alpha;
		// An idle cop snaps alpha to 0 rather than fading.
		targetAlpha = cop.IsIdle ? 0.0f : Mathf.Lerp(targetAlpha, alpha, Time.deltaTime * UpdateSpeed);
		
		Color color = Colors.Evaluate(Mathf.Sin(Time.time * FlashSpeed));
		color.a = targetAlpha;
		SetColor(color);
	}
	
	private void SetColor(Color c)
	{
		Indicator.renderer.material.SetColor("_TintColor", c);
	}
}
