/*
 * Shows a floating count of coins picked up in one burst, then flies it to a target and hides
 * itself. The owner calls Activate, then AddCoins for each pickup; each call lights one inactive
 * child Coin, raises the label number and restarts the idle clock. Update starts the exit sequence
 * once no coins have arrived for Timeout seconds: particles play, the label moves to CoinsTarget
 * while fading, and the first coin fades out. Deactivate runs 0.25 s after the move finishes,
 * which resets the count and disables the object. TimingOut tells the owner to stop feeding coins
 * to this counter.
 */
using UnityEngine;
using System.Collections;

public class CoinCounter : MonoBehaviour
{
    /// <summary>
    /// Seconds without an AddCoins call before the exit sequence starts.
    /// </summary>
    public float Timeout = 1f;
    public Transform CoinsTarget;

    private UILabel coinLabel;
    private UITweener labelAlphaTween;
    private ParticleSystem[] particles;
    /// <summary>
    /// Starting value for the fade in FadeLabel, so the fade begins from the prefab's alpha rather
    /// than the current one.
    /// </summary>
    private float labelAlpha;
    private Coin[] coins;
    /// <summary>
    /// Coin lit while the count was still zero; only this one is faded out on timeout.
    /// </summary>
    private Coin firstCoin;

    private int coinCount = 0;
    private float lastCoinTime = 0;

    public bool Active
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// Set when the exit sequence starts and cleared by ResetState; the owner treats a counter in
    /// this state as unusable for new coins.
    /// </summary>
    public bool TimingOut { get; private set; }

    void Awake()
    {
        coinLabel = GetComponentInChildren<UILabel>();
        particles = GetComponentsInChildren<ParticleSystem>();

        // Save prefab label alpha before zeroing it out because the prefab
        // may eventually be changed to showing the label.
        labelAlpha = coinLabel.alpha;

        labelAlphaTween = coinLabel.GetComponentInChildren<TweenAlpha>();
        coins = GetComponentsInChildren<Coin>();

        // Proactively include iTween for all descendents because they may be hidden
        // and iTween won't load for hidden game objects. Otherwise, we may get
        // exceptions thrown from iTween not being in the scene.
        iTween.Init(gameObject);
        iTween.Init(coinLabel.gameObject);
    }

    void Update()
    {
        float now = Time.time;
        // Example: with Timeout 1 and the last coin at t=3.0, the check first passes at about
        // t=4.01. TimingOut stops it from firing again every frame, and coinCount > 0 keeps a
        // freshly activated, empty counter waiting.
        if (now - lastCoinTime > Timeout && !TimingOut && coinCount > 0)
        {
            TimeOut();
        }
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        ResetState();

        // Reset label position and alpha.
        coinLabel.gameObject.transform.localPosition = Vector3.zero;
        // Alpha starts at zero and the tween is replayed from its start on each activation.
        coinLabel.alpha = 0;
        labelAlphaTween.Reset();
        labelAlphaTween.Play(true);
    }

    public void Deactivate()
    {
        ResetState();
        gameObject.SetActive(false);
    }

    public void AddCoins(int c)
    {
        // ActivateCoin runs before the count rises, so on the first call it still sees zero and
        // marks that coin as the first.
        ActivateCoin();
        coinCount += c;
        UpdateLabel();
        ResetTimeout();
    }

    private void ResetState()
    {
        coinCount = 0;
        TimingOut = false;
        UpdateLabel();
        ResetCoins();
    }

    // Resets all of the floatable coins under this instance.
    private void ResetCoins()
    {
        foreach (Coin coin in coins)
        {
            coin.ResetState();
        }
    }

    private void ResetTimeout()
    {
        lastCoinTime = Time.time;
    }

    private void UpdateLabel()
    {
        coinLabel.text = coinCount.ToString();
    }

    private void ActivateCoin()
    {
        // When every child coin is already lit, no coin is shown but the count still rises.
        Coin coin = GetInactiveCoin();
        if (coin == null)
        {
            return;
        }

        bool isFirstCoin = (coinCount <= 0);
        coin.Activate(isFirstCoin);

        // Save first coin.
        if (isFirstCoin)
        {
            firstCoin = coin;
        }
    }

    private Coin GetInactiveCoin()
    {
        foreach (Coin coin in coins)
        {
            if (!coin.Active)
            {
                return coin;
            }
        }

        return null;
    }

    private void TimeOut()
    {
        TimingOut = true;
        PlayParticles();
        MoveLabel();
        FadeLabel();
        firstCoin.FadeOut();
    }

    private void PlayParticles()
    {
        foreach (ParticleSystem particle in particles)
        {
            // Stop and Clear first so each system restarts from empty even if a previous burst is
            // still playing.
            particle.Stop();
            particle.Clear();
            particle.Play();
        }
    }

    private void MoveLabel()
    {
        Hashtable hash = new Hashtable();
        hash.Add("position", CoinsTarget.position);
        hash.Add("time", 0.25f);
        hash.Add("ignoretimescale", true);
        hash.Add("easetype", iTween.EaseType.linear);
        hash.Add("oncomplete", "OnMoveComplete");
        // Sends the completion callback to this object instead of to the moving label.
        hash.Add("oncompletetarget", gameObject);
        iTween.MoveTo(coinLabel.gameObject, hash);
    }

    private void FadeLabel()
    {
        Hashtable hash = new Hashtable();
        hash.Add("from", labelAlpha);
        hash.Add("to", 0);
        hash.Add("time", 0.25f);
        hash.Add("ignoretimescale", true);
        hash.Add("easetype", iTween.EaseType.linear);
        // iTween calls this with the interpolated value each frame, taking the alpha from
        // labelAlpha to 0 over 0.25 s.
        hash.Add("onupdate", "OnFadeLabelUpdate");
        iTween.ValueTo(gameObject, hash);
    }

    private void OnFadeLabelUpdate(float alpha)
    {
        coinLabel.alpha = alpha;
    }

    private void OnMoveComplete()
    {
        Invoke("Deactivate", 0.25f);
    }
}
