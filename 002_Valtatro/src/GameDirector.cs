using UnityEngine;

/// <summary>
/// Sets the pace of a run: difficulty rises with the distance travelled, and surviving cops earns
/// a bonus layout.
/// </summary>
public class GameDirector
{
	/// <summary>
	/// Distance at which the cops reach full difficulty.
	/// </summary>
	private const float CopDifficultyDistance = 5000f;
	/// <summary>
	/// Distance per layout difficulty step, from 0 up to MaxLayoutDifficulty.
	/// </summary>
	private const float LayoutDifficultyDistance = 500f;
	private const int MaxLayoutDifficulty = 9;

	private float bonus;

	/// <summary>
	/// 0 at the start of a run, 1 from CopDifficultyDistance on.
	/// </summary>
	public float CopDifficulty
	{
		get { return Mathf.Clamp01(Distance / CopDifficultyDistance); }
	}

	/// <summary>
	/// True once the bonus added by SetBonus reaches 1, e.g. after two cops survived at 0.5 each.
	/// </summary>
	public bool BonusLayout
	{
		get { return bonus >= 1f; }
	}

	/// <summary>
	/// Adds to the bonus; the next random layout is a bonus layout once it reaches 1.
	/// </summary>
	public void SetBonus(float amount)
	{
		bonus += amount;
	}

	public void ClearBonus()
	{
		bonus = 0f;
	}

	/// <summary>
	/// One step per LayoutDifficultyDistance travelled, e.g. 1200 gives 2; capped at 9.
	/// </summary>
	public int GetLayoutDifficulty()
	{
		return Mathf.Min(Mathf.FloorToInt(Distance / LayoutDifficultyDistance), MaxLayoutDifficulty);
	}

	public void ResetState()
	{
		bonus = 0f;
	}

	private float Distance
	{
		get
		{
			// Layouts can be picked before PlayerState.Start has registered the player.
			PlayerState player = GameManager.Instance.Player;
			return (player != null) ? player.DistanceTravelled : 0f;
		}
	}
}
