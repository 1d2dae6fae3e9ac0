using UnityEngine;

public class BoostState
{
    /// <summary>
    /// Caps how many boosts may overlap. UseBoost refuses another one and plays the fail sound
    /// while this many are still running.
    /// </summary>
    private const int MaxActiveBoosts = 3;

    public event BoostEventHandler OnCanistersChanged;
    public event BoostEventHandler OnCanistersAdded;

    public BoostLevel Level { get; private set; }
    public PowerUp PowerUp { get { return PowerUpManager.Instance.GetPowerUp("Boost"); } }
    public int Canisters { get; private set; }
    public bool CanistersFull { get { return Canisters >= Level.Slots; } }
    public bool CanistersEmpty { get { return Canisters <= 0; } }
    public bool Active { get { return ActiveBoosts > 0; } }
    public int ActiveBoosts { get; private set; }

    public BoostState()
    {
        Initialize();
    }

    private void Initialize(bool notify = true)
    {
        // Reloads the level on every reset, so the slot count and boost stats follow the current
        // upgrade. OnCanistersChanged fires here unless notify is off.
        Level = PowerUpManager.Instance.GetBoostLevel();
        Canisters = 0;
        ActiveBoosts = 0;
        if (notify)
            CanistersChanged();
    }

    public void Reset(bool notify = true)
    {
        Initialize(notify);
    }

    public void AddCanister()
    {
        // A pickup that arrives when the slots are full is dropped. It counts no stat and raises
        // no OnCanistersAdded.
        if (CanistersFull)
            return;

        Canisters += 1;
        CanistersChanged();
        StatManager.Instance.Add("boostPickUps", 1);

        if (OnCanistersAdded != null)
            OnCanistersAdded(this);
    }

    public void RemoveCanister()
    {
        if (CanistersEmpty)
            return;

        Canisters -= 1;
        CanistersChanged();
    }

    public void UseBoost()
    {
        PlayerState player = GameManager.Instance.Player;

        // player has already used too many boosts or does not have a canister to use
        if (ActiveBoosts >= MaxActiveBoosts || CanistersEmpty)
        {
            // play fail sound
            player.Controller.PlayOneShot(PowerUp.FailSound, 1f);
            return;
        }

        // get boost duration from settings
        float duration = TutorialManager.Instance.Active ?
            TutorialManager.Instance.BoostDuration :
            Level.Duration;

        // add horizontal boost to move player forward
        PlayerBoost boost = player.Controller.AddHorizontalBoost(
            Level.Acceleration,
            Level.MaxSpeedIncrease,
            Level.Tilt,
            duration);

        // OnBoostComplete lowers ActiveBoosts again, so every boost started here must eventually
        // complete or the cap stays used up.
        boost.OnComplete +=
            new PlayerBoostEventHandler(OnBoostComplete);

        // play activate sound
        player.Controller.PlayOneShot(PowerUp.ActivateSound, 1f);

        // track stats
        StatManager.Instance.Add("boostUses", 1);

        // The count goes up before RemoveCanister, so OnCanistersChanged listeners already see
        // Active as true.
        ActiveBoosts += 1;
        RemoveCanister();

        // run boost action
        ActionManager.Instance.PerformAction("boost");
    }

    public void Update()
    {
    }

    private void OnBoostComplete(PlayerBoost boost)
    {
        // Unsubscribe first so the decrement runs once per boost.
        boost.OnComplete -= OnBoostComplete;
        ActiveBoosts -= 1;

        // get player
        PlayerState player = GameManager.Instance.Player;

        // play deactivate sound
        player.Controller.PlayOneShot(PowerUp.DeactivateSound, 1f);
    }

    private void CanistersChanged()
    {
        if (OnCanistersChanged != null)
            OnCanistersChanged(this);
    }
}
