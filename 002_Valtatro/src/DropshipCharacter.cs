/*
 * Keeps the character's ground shadow under its root, fading it as the root moves away from the
 * shadow's starting spot, and moves the hoverboard between a charging mount and a held mount
 * according to the game's cooldown state.
 */
using UnityEngine;

public class DropshipCharacter : MonoBehaviour
{
	public Transform Root;
	public Transform Shadow;
	public Transform Board;
	public Transform BoardHeldDummy;
	public Transform BoardChargingDummy;
	public GameObject BoardShadow;
	public GameObject Cable;
	public GameObject JumpEffect;
	
	public float JumpTime = 1.5f;
	public float ShadowFadeDistance = 2.0f;
	public float ShadowAlpha = 0.5f;
	public float[] StepShakes;

	/// <summary>
	/// Shadow's local position at Start; the fade is measured from here.
	/// </summary>
	private Vector3 shadowPosition;
	private LocalTransform boardTransform;
	
	private void Start()
	{
		Initialize();
		// Puts the board on the correct mount before the first frame.
		UpdateHoverboard();
	}
	
	private void Update()
	{
		UpdateShadow();
		UpdateHoverboard();
	}

	private void Initialize()
	{
		shadowPosition = Shadow.localPosition;
		boardTransform = new LocalTransform(Board);
	}
	
	private void UpdateShadow()
	{
		// Project into local space just on x and z, so the shadow's position does not
		// depend on its rotation.
		Vector3 position = Shadow.parent.InverseTransformPoint(Root.position);
		Shadow.localPosition = new Vector3(position.x, 0.0f, position.z);
		
		Vector3 delta = Shadow.localPosition - shadowPosition;
		// ShadowFadeDistance 2 and ShadowAlpha 0.5 with a 1-unit offset give alpha 0.5 * 0.5 =
		// 0.25; offsets of 2 or more give 0.
		float length = 1.0f - Mathf.Clamp01(delta.magnitude / ShadowFadeDistance);
		Color color = new Color(1.0f, 1.0f, 1.0f, length * ShadowAlpha);
		Shadow.renderer.material.SetColor("_TintColor", color);
	}
	
	private void UpdateHoverboard()
	{
		GameState state = Singleton<GameManager>.Instance.Game;
		// Comparing Board.parent makes each reparent happen once per change in CoolingDown.
		if (state.CoolingDown && Board.parent != BoardChargingDummy)
		{
			Cable.SetActive(true);
			BoardShadow.SetActive(true);
			Board.parent = BoardChargingDummy;
			boardTransform.SetOn(Board);
			// Zeroed after SetOn so the board sits exactly on the charging dummy.
			Board.localPosition = Vector3.zero;
			Board.localRotation = Quaternion.identity;
		}
		else if (!state.CoolingDown && Board.parent != BoardHeldDummy)
		{
			Cable.SetActive(false);
			BoardShadow.SetActive(false);
			Board.parent = BoardHeldDummy;
			boardTransform.SetOn(Board);
		}
	}
}
