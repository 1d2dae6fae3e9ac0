/*
 * Runs the flux resistor power up from pickup to expiry. SetAvailable fills Amount to 1, and
 * Activate or ToggleActive halves the time scale and starts the heartbeat. Update drains Amount in
 * real time while active and decides when another pickup may spawn. Each property setter ignores
 * writes of the same value and raises its event only on a real change. Reset reloads the level, so
 * the duration and spawn distances follow the current upgrade.
 */
using UnityEngine;

public class FluxResistorState
{
    private bool available;
    private bool active;
    private float amount;
    private bool countdownStarted;
    private float countdownTime;
    private float previousTime;
    private float lastActiveDistance;
    private float lastSpawnDistance;

    public event FluxResistorEventHandler OnAvailableChanged;
    public event FluxResistorEventHandler OnActiveChanged;
    public event FluxResistorEventHandler OnAmountChanged;

    // public flux interface
    public bool Available
    {
        get { return available; }
        private set
        {
            if (available == value)
                return;

            available = value;

            // Becoming available refills the meter to full; going unavailable leaves Amount as it
            // is.
            if (available)
                Amount = 1f;

            AvailableChanged();
        }
    }

    public bool Active
    {
        get { return active; }
        private set
        {
            if (active == value)
                return;

            active = value;

            if (active)
            {
                // StartCountdown returns early while a countdown is running, so switching off and
                // on again resumes the remaining time rather than restarting it.
                StartCountdown();

                // slow down time, lower volume
                GameManager.Instance.Game.SetTimeScale(0.5f, 1f);

                // start heart beat
                GameManager.Instance.Player.Controller.PlayHeartbeat(1f, 1f);
            }
            else
            {
                // speed time back up, raise volume
                GameManager.Instance.Game.SetTimeScale(1f, 1f);

                // stop heart beat
                GameManager.Instance.Player.Controller.StopHeartbeat(1f);
            }

            ActiveChanged();
        }
    }

    public float Amount
    {
        get { return amount; }
        private set
        {
            if (amount == value)
                return;

            amount = value;
            AmountChanged();
        }
    }

    public bool CanSpawn { get; private set; }

    public PowerUp PowerUp
    {
        get { return PowerUpManager.Instance.GetPowerUp("FluxResistor"); }
    }

    public FluxResistorLevel Level { get; private set; }

    public FluxResistorState()
    {
        Reset();
    }

    public void Reset()
    {
        Level = PowerUpManager.Instance.GetFluxResistorLevel();
        Available = false;
        // When this runs while active, the setter restores normal time scale and stops the
        // heartbeat; from the constructor the field is already false, so nothing happens.
        Active = false;
        Amount = 0;
        CanSpawn = false;
        countdownStarted = false;
        previousTime = Time.realtimeSinceStartup;
        // Both distances start one gap behind zero, so these two conditions already pass at
        // distance zero and only DistanceUntil holds back the first spawn.
        lastActiveDistance = -Level.DistanceAfter;
        lastSpawnDistance = -Level.DistanceBetween;
    }

    public void SetAvailable()
    {
        Available = true;

        StatManager.Instance.Add("fluxPickUps", 1);
    }

    public void Activate()
    {
        if (GameManager.Instance.Player.Dead)
            return;

        Active = true;
    }

    public void Deactivate()
    {
        Active = false;
    }

    public void ToggleActive()
    {
        if (GameManager.Instance.Player.Dead)
            return;

        Active = !Active;
    }

    public void Spawned()
    {
        lastSpawnDistance = GameManager.Instance.Player.DistanceTravelled;
        UpdateCanSpawn();
    }

    public void Update()
    {
        UpdateAmount();
        UpdateCanSpawn();
    }

    private void StartCountdown()
    {
        if (countdownStarted)
            return;

        countdownStarted = true;
        // The countdown and the fluxUses stat are set once per pickup, because countdownStarted is
        // cleared only when the countdown expires.
        countdownTime = Level.Duration;

        // track stat
        StatManager.Instance.Add("fluxUses", 1);
    }

    private void UpdateAmount()
    {
        // get time delta
        float currentTime = Time.realtimeSinceStartup;
        // Real time is used because the time scale is halved while active. previousTime advances
        // before the early return, so paused or inactive time is never subtracted later.
        float time = currentTime - previousTime;
        previousTime = currentTime;

        // not active or game paused
        if (!Active || GameManager.Instance.Game.Paused)
            return;

        countdownTime -= time;
        // Amount is the fraction of time left: with Duration 5 and 1 real second elapsed,
        // countdownTime drops to 4 and Amount becomes 0.8.
        Amount = countdownTime / Level.Duration;

        // check if countdown expired
        if (Amount <= 0)
        {
            Active = false;
            Available = false;
            countdownStarted = false;
            // Recording where the flux ended makes the next spawn wait until the player has
            // covered DistanceAfter beyond this point.
            lastActiveDistance = GameManager.Instance.Player.DistanceTravelled;
        }
    }

    private void UpdateCanSpawn()
    {
        // No new pickup spawns while one is held or running.
        if (Available)
        {
            CanSpawn = false;
            return;
        }

        PlayerState player = GameManager.Instance.Player;

        float playerDistance = player.DistanceTravelled;

        if (playerDistance < Level.DistanceUntil)
        {
            CanSpawn = false;
            return;
        }

        float activeDistance = playerDistance - lastActiveDistance;
        float spawnedDistance = playerDistance - lastSpawnDistance;

        CanSpawn =
            activeDistance >= Level.DistanceAfter &&
            spawnedDistance >= Level.DistanceBetween;
    }

    private void AvailableChanged()
    {
        if (OnAvailableChanged != null)
            OnAvailableChanged(this);
    }

    private void ActiveChanged()
    {
        if (OnActiveChanged != null)
            OnActiveChanged(this);
    }

    private void AmountChanged()
    {
        if (OnAmountChanged != null)
            OnAmountChanged(this);
    }
}
