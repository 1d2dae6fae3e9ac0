using UnityEngine;

/// <summary>
/// One coin icon in a CoinCounter's pop-up tally. Extra coins float up and fade at once; the first
/// coin stays visible until FadeOut.
/// </summary>
public class Coin : MonoBehaviour
{
	public float FloatHeight = 40f;
	public float FadeTime = 0.25f;

	private UIWidget widget;
	private Vector3 startPosition;
	private float startTime;
	private bool floating;
	private bool fading;

	public bool Active { get; private set; }

	void Update()
	{
		if (!floating && !fading)
		{
			return;
		}

		float t = Mathf.Clamp01((Time.time - startTime) / FadeTime);
		widget.alpha = 1f - t;
		if (floating)
		{
			transform.localPosition = startPosition + Vector3.up * (FloatHeight * t);
		}

		if (t >= 1f)
		{
			ResetState();
		}
	}

	public void Activate(bool isFirstCoin)
	{
		Initialize();
		Active = true;
		floating = !isFirstCoin;
		fading = false;
		startTime = Time.time;
		transform.localPosition = startPosition;
		widget.alpha = 1f;
	}

	public void FadeOut()
	{
		fading = true;
		startTime = Time.time;
	}

	public void ResetState()
	{
		Initialize();
		Active = false;
		floating = false;
		fading = false;
		transform.localPosition = startPosition;
		widget.alpha = 0f;
	}

	/// <summary>
	/// Done on first use rather than in Awake: CoinCounter resets its coins from GameModel.Awake,
	/// which can run before the coins' own Awake.
	/// </summary>
	private void Initialize()
	{
		if (widget != null)
		{
			return;
		}

		widget = GetComponent<UIWidget>();
		startPosition = transform.localPosition;
	}
}
