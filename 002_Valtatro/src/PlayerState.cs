/*
 * Holds one runner's per-run state: coins, score, distance travelled, a death flag and five
 * power-up states. It raises events when coins or the 2x-coin flag change. Start builds the
 * power-up states, reads the 2x-coin flag from PowerUpManager and registers with GameManager. Each
 * frame, Update ticks the power-ups and adds to the distance from the registered controller's
 * track z. The movement properties return zero defaults until RegisterPlayerController supplies a
 * controller.
 */
using UnityEngine;


public class PlayerState : MonoBehaviour
{
    public event PlayerStateEventHandler OnCoinsChanged;
    public event PlayerStateEventHandler OnCoins2xChanged;
	public LayerMask RaycastMask;

    #region Exposed properties
    public PlayerController Controller { get { return controller; } }
    public int Coins { get; private set; }
    public bool HasCoins { get { return Coins > 0; } }
    public bool HasCoins2x { get; private set; }
    /// <summary>
    /// Points from AddScore plus the floored distance: for example, score 50 and distance 12.7 give
    /// 62.
    /// </summary>
    public int Score { get { return score + Mathf.FloorToInt(DistanceTravelled); } }
    public float DistanceTravelled { get; private set; }
    public Vector3 TrackPosition { get { return controller == null ? Vector3.zero : controller.TrackPosition; } }
    public Vector3 Velocity { get { return controller == null ? Vector3.zero : controller.Velocity; } }
    public float Speed { get { return controller == null ? 0 : controller.Speed; } }
    public bool ChangingLanes { get{ return controller == null ? false : controller.ChangingLanes; } }
    public bool Dead { get; private set; }

    public BoostState Boost { get; private set; }
    public ShieldState Shield { get; private set; }
    public CoinMagnetState CoinMagnet { get; private set; }
    public FluxResistorState FluxResistor { get; private set; }
    public Coins2xState Coins2x { get; private set; }
    #endregion

    #region Private state
    private PlayerController controller;
    private float lastDistance;
    private int score;
    #endregion

    #region Initialization
    void Awake()
    {
    }

	/// <summary>
	/// The power-up states are only created here, so ResetState and ResetPowerUps must not be
	/// called before Start has run.
	/// </summary>
	private void Start ()
    {
        Boost = new BoostState();
        Shield = new ShieldState();
        CoinMagnet = new CoinMagnetState();
        Coins2x = new Coins2xState();
        FluxResistor = new FluxResistorState();

        InitializeCoins2x();
        
        GameManager.Instance.RegisterPlayer(this);
	}

    private void InitializeCoins2x()
    {
        // The flag comes from PowerUpManager's power-up record. OnCoins2xChanged fires even when
        // the value did not change.
        HasCoins2x = PowerUpManager.Instance.PlayerPowerUps.Coins2x;
        HasCoins2xChanged();
    }
    #endregion

    #region Update
	void Update ()
    {
        Boost.Update();
        Shield.Update();
        CoinMagnet.Update();
        FluxResistor.Update();
        Coins2x.Update();

        UpdateDistanceTravelled();
	}

    void UpdateDistanceTravelled()
    {
        if (controller == null) { return; }
        var currDistance = controller.TrackPosition.z;

        // During the tutorial the delta is discarded, but lastDistance still moves below. So with
        // the z going from 0 to 30 in the tutorial and then to 40, only 10 is counted.
        if (!TutorialManager.Instance.Active)
        {
            DistanceTravelled += currDistance - lastDistance;
        }

        lastDistance = currDistance;
    }
    #endregion

    public void RegisterPlayerController(PlayerController controller)
    {
        this.controller = controller;
    }

    public void ResetState()
    {
        if (controller != null)
        {
            controller.ResetState();
        }

        Dead = false;

        ResetPowerUps();
        // HasCoins2x is read again from PowerUpManager rather than cleared.
        InitializeCoins2x();

        Coins = 0;
        score = 0;
        DistanceTravelled = 0;
        lastDistance = 0;

        // Listeners are told of the reset coin count of 0.
        CoinsChanged();
    }

    public void ResetPowerUps()
    {
        Boost.Reset(true);
        Shield.Reset();
        CoinMagnet.Reset();
        FluxResistor.Reset();
        Coins2x.Reset();
    }

    public void AddCoins(int count)
    {
        Coins += count;
        CoinsChanged();
    }

    public void RemoveCoins(int count)
    {
        Coins -= count;
        CoinsChanged();
    }

    public void AddScore(int score)
    {
        this.score += score;
    }

    public void AddCoins2x()
    {
        this.HasCoins2x = true;
        HasCoins2xChanged();
    }

    public void SetDead(bool dead)
    {
        Dead = dead;
    }

    /// <summary>
    /// Moves the baseline to the current z so the next frame counts no distance for the jump. It
    /// needs a registered controller.
    /// </summary>
    public void SkipLastDistance()
    {
        lastDistance = controller.TrackPosition.z;
    }

    #region Event notifications
    void CoinsChanged()
    {
        if (OnCoinsChanged != null)
        {
            OnCoinsChanged(this);
        }
    }

    void HasCoins2xChanged()
    {
        if (OnCoins2xChanged != null)
        {
            OnCoins2xChanged(this);
        }
    }
    #endregion
}
