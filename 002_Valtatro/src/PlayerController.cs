/*
 * Drives the player's board in a lane-based runner. Initialize wires up input, audio, the shadow,
 * the track target and game-state events. Update and FixedUpdate then advance speed caps, audio,
 * smash timing, boosts and physics while the game is active and the player is alive. All movement
 * goes through a PlayerPhysics instance: swipes become lane changes, jumps and ducks, and each
 * fixed step adds forward and boost acceleration before copying the physics pose onto the
 * transform. Boosts raise a shared speed cap that physics.MaxSpeed decays toward. Crashes spawn a
 * ragdoll, hide and mark the player dead, and schedule GameOver and cleanup with Invoke; Revive
 * rebuilds physics and drops the player back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerController : TrackObject {
    /// <summary>
    /// Picked by callers of Crash; each value selects one death sequence, with its own ragdoll
    /// forces, camera move and GameOver delay.
    /// </summary>
    public enum CrashType {
        Fly,
        Splat,
        Fall,
        Burn,
    }
    public bool EnablePhysics = true;
    public float RideHeight = 1.0f;
    public float DropSpeed;
    public float StartDistance = 20.0f;
    public float ForwardAcceleration = 40.0f;
    public float JumpSpeed = 35.0f;
    public float DownForce;
    public float MaxSpeed = 40.0f;
    public float MaxBoostSpeed = 60.0f;
    public float TerminalVelocity = 50.0f;
    public float MinAltitude = -20.0f;
    public float ChangeLaneDuration = 0.4f;
    public float JumpDuration = 0.23f;
    public float DuckDuration = 0.33f;
    public float BoostDecreaseRate = 50.0f;
    /// <summary>
    /// Smashes is the number of smash uses per run, reset by ResetState; SmashDuration is how many
    /// seconds of Time.time one smash stays active, checked in UpdateSmash.
    /// </summary>
    public int Smashes;
    public float SmashDuration;
    public float EnergyDecreaseRate = 200.0f;
    public float EnergyIncreaseRate = 25.0f;

    /// <summary>
    /// When set, CopHit never drops coins, just as when the shield is active.
    /// </summary>
    public bool CopProof;

    /// <summary>
    /// How far above the track the player respawns, and how long input is ignored before
    /// DropComplete runs.
    /// </summary>
    public float DropInHeight = 10.0f;
    public float DropInDuration = 0.5f;

    public AudioClip EngineSound;
    public AudioClip WindSound;
    public AudioClip TurnSound;
    public AudioClip HeartbeatSound;
    /// <summary>
    /// Engine tuning read by UpdateAudio; the boost and speed pitch factors only apply while at
    /// least one boost is active.
    /// </summary>
    public float EngineBasePitch = 1f;
    public float EngineBaseVolume = 0.1f;
    public float EngineBoostPitchFactor = 0.25f;
    public float EngineSpeedPitchFactor = 0.5f;

    public Transform Board;
    public Transform LeftHandSlot;
    public Transform RightHandSlot;
    public Transform EffectSlot;

    public GameObject JumpEffect;
    public GameObject CopsSpottedEffect;
    public GameObject OutrunCopEffect;
    public GameObject BoostPickupEffect;
    public GameObject FluxResistorPickupEffect;
    public GameObject ShieldPickupEffect;
    public GameObject CoinMagnetPickupEffect;
    public GameObject Coins2xPickupEffect;
    public GameObject HitEffect;

    public GameObject DropCoinsEffect;

    public GameObject Explosion;

    private GameManager gameManager;
    private PlayerPhysics physics;
    private AudioSource engineSource;
    private AudioSource windSource;
    private AudioSource heartbeatSource;
    private List<PlayerBoost> boosts;
    private List<PlayerBoost> expiredBoosts;
    /// <summary>
    /// Speed cap that boosts stack onto; UpdateMaxSpeed eases physics.MaxSpeed down to it instead
    /// of snapping.
    /// </summary>
    private float currentMaxSpeed;
    /// <summary>
    /// Zero-based lane indexes; oldLane keeps the previous lane so RevertLaneChange can swap back.
    /// </summary>
    private int oldLane = 1;
    private int lane = 1;
    /// <summary>
    /// Multiplier on ForwardAcceleration; Revive sets it to 0 so the player doesn't push forward
    /// while dropping in, and DropComplete restores 1.
    /// </summary>
    private float acceleration = 1.0f;

    private GameObject leftHandHeld;
    private GameObject rightHandHeld;
    private GameObject shadow;
    private GameObject effect;
    private GameObject ragdoll;

    /// <summary>
    /// boardTilt eases toward boardTiltTarget each physics step; AddBoost sets the target pitch and
    /// RemoveBoost resets it to identity.
    /// </summary>
    private Quaternion boardTilt = Quaternion.identity;
    private Quaternion boardTiltTarget = Quaternion.identity;

    /// <summary>
    /// SpawnEffect ignores any effect requested before this time, so one timeout throttles every
    /// effect type, not just the one that set it.
    /// </summary>
    private float nextEffectTime;

    private int smashesUsed = 0;
    private float lastSmashTime = 0;
    private bool smashActive = false;

    /// <summary>
    /// Forward speed along the track (z in track space), whereas Speed also includes lateral and
    /// vertical motion.
    /// </summary>
    public float TrackSpeed {
        get { return physics.Velocity.z; }
    }
    public float Speed {
        get { return physics.Velocity.magnitude; }
    }
    /// <summary>
    /// World-space velocity derived in UpdatePhysics from how far the transform moved in one step;
    /// crashes set it to zero.
    /// </summary>
    public Vector3 Velocity {
        get;
        private set;
    }
    /// <summary>
    /// Null-checked because physics stays null until InitializePhysics runs, and always when
    /// EnablePhysics is false.
    /// </summary>
    public override Vector3 TrackPosition {
        get { return physics != null ? physics.TrackPosition : Vector3.zero; }
    }
    /// <summary>
    /// Height above the track surface at the current track position, set in UpdatePhysics; dropping
    /// below MinAltitude triggers a Fall crash.
    /// </summary>
    public float Altitude {
        get;
        private set;
    }
    public bool Ducking {
        get { return physics != null ? physics.Ducking : false; }
    }
    public float DuckValue {
        get { return physics != null ? physics.DuckValue : 0; }
    }
    public bool Dropping {
        get;
        private set;
    }
    public bool ChangingLanes {
        get { return physics.ChangingLanes; }
    }
    /// <summary>
    /// True during an active smash or while uses remain; e.g. with Smashes 2 and both used, it is
    /// true only until the second smash's window ends.
    /// </summary>
    public bool CanSmash {
        get { return smashActive || smashesUsed < Smashes; }
    }
    public bool ObjectAbove {
        get { return physics.ObjectAbove; }
    }
    public float DistanceAbove {
        get { return physics.DistanceAbove; }
    }

    /// <summary>
    /// Looked up on every access, so it always returns the current Track singleton.
    /// </summary>
    private Track track {
        get { return Singleton<Track>.Instance; }
    }


    /*
     * Unity Methods
     */
    private void Start() {
    }
    /// <summary>
    /// Removes the ragdoll and crash colliders, returns pooled attachments, then unsubscribes;
    /// RemoveListeners reads gameManager, which is only assigned in Initialize.
    /// </summary>
    private void OnDestroy() {
        RemoveRagdoll();
        RemoveAttached();
        RemoveListeners();
    }
    private void Update() {
        // Skips per-frame work until Initialize has set gameManager, while the game is inactive,
        // and after death, so a dead player's stale Altitude can't fire Fall again.
        if (!gameManager
            || !gameManager.Game.Active
            || gameManager.Player.Dead) {
            return;
        }
        UpdateMaxSpeed();
        UpdateAudio();
        UpdateSmash();
        if (Altitude < MinAltitude) {
            Crash(CrashType.Fall);
            return;
        }
    }
    private void FixedUpdate() {
        // Unlike Update there is no null check on gameManager, so Initialize must have run before
        // the first physics step.
        if (!gameManager.Game.Active || gameManager.Player.Dead) {
            return;
        }
        // Boost acceleration is queued first so physics.Update in UpdatePhysics integrates it
        // together with the forward push.
        UpdateBoost();
        UpdatePhysics();
    }


    /*
     * Public Methods
     */
    public void Initialize() {
        // Starts the drop-in: Dropping is set and DropComplete is scheduled, so input is ignored
        // for DropInDuration.
        DropIn();
        acceleration = 1;
        InitializeBoost();
        InitializePhysics();
        // Three looping sources on this object, none playing on awake; UpdateAudio starts engine
        // and wind once speed exceeds 5, and PlayHeartbeat starts the heartbeat.
        engineSource = AddAudio(EngineSound, true, false, 20, 5);
        windSource = AddAudio(WindSound, true, false, 0, 20);
        heartbeatSource = AddAudio(HeartbeatSound, true, false, 0, 20);
        // Needs a scene object named "Player" with a child named "Shadow"; its TrackShadow follows
        // this controller, and SetDead shows or hides it with the player.
        GameObject player = GameObject.Find("Player");
        shadow = player.transform.Find("Shadow").gameObject;
        TrackShadow trackShadow = shadow.GetComponent<TrackShadow>();
        trackShadow.Target = this;
        shadow.SetActive(true);
        InitializeInput();

        // Every subscription here is removed in RemoveListeners when this object is destroyed.
        track.Target = this;
        gameManager = Singleton<GameManager>.Instance;
        gameManager.Player.RegisterPlayerController(this);
        gameManager.Player.Boost.OnCanistersAdded += OnBoostCanistersAdded;
        gameManager.Player.CoinMagnet.OnActiveChanged += OnCoinMagnetActiveChanged;
        gameManager.Player.Shield.OnActiveChanged += OnShieldActiveChanged;
        gameManager.Player.FluxResistor.OnAvailableChanged += OnFluxResistorAvailableChanged;
        gameManager.Player.OnCoins2xChanged += OnCoins2xChanged;
        gameManager.Game.OnStateChanged += OnGameStateChanged;
        Singleton<GameManager>.Instance.Player.SetDead(false);
        Singleton<ActionManager>.Instance.OnActionPerformed += OnActionPerformed;
    }

    /// <summary>
    /// Puts lanes, smash uses and boosts back to start values and rebuilds physics at
    /// StartDistance; CancelInvoke drops any pending DropComplete, GameOver or RemoveRagdoll calls
    /// on this behaviour.
    /// </summary>
    public void ResetState() {
        lane = 1;
        oldLane = 1;
        smashesUsed = 0;
        leftHandHeld = null;
        rightHandHeld = null;
        effect = null;
        CancelInvoke();
        InitializeBoost();
        InitializePhysics();
    }

    /// <summary>
    /// Takes a pooled instance of the prefab and places it at the player's pose, optionally
    /// parented so it moves with the player. A timeout of 0 blocks nothing; Hit passes 0.5, so any
    /// effect requested within half a second of a hit is dropped.
    /// </summary>
    public void SpawnEffect(GameObject effect, float timeout = 0, bool reparent = true) {
        if (effect == null) {
            return;
        }
        if (Time.time < nextEffectTime) {
            return;
        }
        GameObject ps = Singleton<ObjectPool>.Instance.GetObject(effect, true);
        if (reparent) {
            ps.transform.parent = transform;
        }
        ps.transform.position = transform.position;
        ps.transform.rotation = transform.rotation;
        nextEffectTime = Time.time + timeout;
    }

    public void Hit() {
        SpawnEffect(HitEffect, 0.5f);
    }

    /// <summary>
    /// The stat is always counted. Coins drop only without CopProof and shield and with coins in
    /// hand, capped at the coins held; e.g. stealCoins 50 with 30 coins drops 30.
    /// </summary>
    public void CopHit(int stealCoins) {
        PlayerState player = Singleton<GameManager>.Instance.Player;
        Singleton<StatManager>.Instance.Add("hitByCop", 1);
        if (!CopProof && !player.Shield.Active && player.HasCoins) {
            DropCoins(Mathf.Min(stealCoins, player.Coins));
        }
        return;
    }

    /// <summary>
    /// A repeat call during the active window is ignored, so one window uses one smash; UpdateSmash
    /// ends the window after SmashDuration.
    /// </summary>
    public void Smash() {
        if (smashActive) {
            return;
        }
        Hit();
        ++smashesUsed;
        smashActive = true;
        lastSmashTime = Time.time;
    }

    public void Crash(CrashType type) {
        // Once SetDead(true) has run, further crash calls do nothing; the cop and flux resistor
        // are cleared before the death sequence starts.
        if (Singleton<GameManager>.Instance.Player.Dead) {
            return;
        }
        Singleton<CopManager>.Instance.RemoveCop();
        Singleton<GameManager>.Instance.Player.FluxResistor.Deactivate();
        Singleton<StatManager>.Instance.Add("crashes", 1);
        switch (type) {
            case CrashType.Splat:
                Splat();
                break;
            case CrashType.Fly:
                Fly();
                break;
            case CrashType.Fall:
                Fall();
                break;
            case CrashType.Burn:
                Burn();
                break;
        }
    }

    /// <summary>
    /// Respawns at x 0, DropInHeight above the current track point; e.g. track position (3, 2, 500)
    /// with DropInHeight 10 gives (0, 12, 500). Building a new PlayerPhysics discards old velocity
    /// and lane motion; its MaxSpeed is pulled into the MaxSpeed..MaxBoostSpeed range by
    /// UpdateMaxSpeed on the next Update.
    /// </summary>
    public void Revive() {
        lane = 1;
        oldLane = 1;
        Vector3 p = physics.TrackPosition;
        Vector3 dropInPosition = new Vector3(0, p.y + DropInHeight, p.z);
        Altitude = 0;
        physics = new PlayerPhysics(
            this, dropInPosition, RideHeight, TerminalVelocity, DownForce, ChangeLaneDuration,
            JumpDuration, DuckDuration
        );
        boardTilt = Quaternion.identity;
        boardTiltTarget = Quaternion.identity;
        // No forward push until DropComplete restores acceleration; SetDead(false) reactivates the
        // player object and shadow.
        SetAcceleration(0);
        DropIn();
        SetDead(false);
        Singleton<StatManager>.Instance.Add("revives", 1);
    }

    public void DropIn() {
        Dropping = true;
        Invoke("DropComplete", DropInDuration);
    }

    public void SetAcceleration(float a) {
        acceleration = a;
    }

    /// <summary>
    /// p is a track-surface point; RideHeight is added so the board sits at ride height above it.
    /// </summary>
    public void SetTrackPosition(Vector3 p, bool addRideHeight = true) {
        p.y += RideHeight;
        physics.SetTrackPosition(p);
    }

    /// <summary>
    /// The cap grows from the current cap, never below MaxSpeed, and physics gets it clamped to
    /// MaxBoostSpeed. E.g. MaxSpeed 40, MaxBoostSpeed 60, two boosts of +15: currentMaxSpeed 55
    /// then 70, physics.MaxSpeed 55 then 60. UpdateBoost applies the acceleration every fixed step
    /// while the boost is active.
    /// </summary>
    public PlayerBoost AddBoost(Vector3 acceleration, float maxSpeedIncrease, float tilt, float duration) {
        PlayerBoost boost = new PlayerBoost (
            acceleration, maxSpeedIncrease, tilt, duration
        );
        currentMaxSpeed = Mathf.Max(MaxSpeed, currentMaxSpeed + maxSpeedIncrease);
        physics.MaxSpeed = Mathf.Clamp(currentMaxSpeed, MaxSpeed, MaxBoostSpeed);
        boardTiltTarget = Quaternion.Euler(tilt, 0, 0);
        boosts.Add(boost);
        return boost;
    }

    /// <summary>
    /// Forward-only boost along track z.
    /// </summary>
    public PlayerBoost AddHorizontalBoost(float acceleration, float maxSpeedIncrease, float tilt, float duration) {
        Vector3 a = new Vector3(0, 0, acceleration);
        return AddBoost(a, maxSpeedIncrease, tilt, duration);
    }

    public void AddCollision() {
        physics.AddCollision();
    }

    public void RemoveCollision() {
        physics.RemoveCollision();
    }

    /// <summary>
    /// Swapping rather than copying means a second revert returns to the lane that was just left;
    /// physics moves the board back.
    /// </summary>
    public void RevertLaneChange() {
        int tmp = lane;
        lane = oldLane;
        oldLane = tmp;
        physics.RevertLaneChange();
        Singleton<CameraController>.Instance.SmallShake();
    }

    /// <summary>
    /// x and z are offset in track space and mapped to world through the path, then y is replaced
    /// by track-space height plus offset.y, so height is not mapped by the path;
    /// GetRelativePathPosition instead passes offset.y into the path mapping.
    /// </summary>
    public Vector3 GetRelativePosition(Vector3 offset) {
        Vector3 pos = new Vector3 (
            TrackPosition.x + offset.x, 0, TrackPosition.z + offset.z
        );
        pos = track.Path.GetPoint(pos, 1, 1);
        pos.y = TrackPosition.y + offset.y;
        return pos;
    }

    public Vector3 GetRelativePathPosition(Vector3 offset) {
        Vector3 pos = new Vector3 (
            TrackPosition.x + offset.x, offset.y, TrackPosition.z + offset.z
        );
        return track.Path.GetPoint(pos, 1, 1);
    }

    /// <summary>
    /// iTween fades heartbeatSource to the given volume, ignoring time scale so the fade runs while
    /// paused; nothing happens while the player object is inactive, e.g. when dead.
    /// </summary>
    public void PlayHeartbeat(float volume = 1, float fadeDuration = 1) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        Hashtable table = new Hashtable();
        table.Add("audiosource", heartbeatSource);
        table.Add("volume", volume);
        table.Add("time", fadeDuration);
        table.Add("ignoretimescale", true);
        iTween.AudioTo(gameObject, table);
        heartbeatSource.Play();
    }

    /// <summary>
    /// Fades to silence, then iTween calls StopHeartbeatComplete by name on this object to stop the
    /// source.
    /// </summary>
    public void StopHeartbeat(float fadeDuration = 1) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        Hashtable table = new Hashtable();
        table.Add("audiosource", heartbeatSource);
        table.Add("volume", 0f);
        table.Add("time", fadeDuration);
        table.Add("ignoretimescale", true);
        table.Add("oncomplete", "StopHeartbeatComplete");
        iTween.AudioTo(gameObject, table);
    }

    public void StopHeartbeatComplete() {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        heartbeatSource.Stop();
    }

    /// <summary>
    /// Plays through the object's own audio component with the global pitch, and only while the
    /// object itself is active.
    /// </summary>
    public void PlayOneShot(AudioClip sound, float volume = 1) {
        if (gameObject.activeSelf) {
            audio.pitch = Singleton<AudioManager>.Instance.Pitch;
            audio.PlayOneShot(sound, volume);
        }
    }


    /*
     * Private Methods - Movement
     */
    private void InitializeInput() {
        // Needs scene objects named "SwipeInput" and "TouchInput" carrying those components.
        SwipeInput swipeInput = GameObject.Find("SwipeInput").GetComponent<SwipeInput>();
        swipeInput.OnSwipe += OnSwipe;
        TouchInput touchInput = GameObject.Find("TouchInput").GetComponent<TouchInput>();
        touchInput.OnTouch += OnTouch;
    }

    /// <summary>
    /// The input objects may already be gone at teardown, so each lookup is null-checked before
    /// unsubscribing.
    /// </summary>
    private void RemoveListeners() {
        GameObject swipeInput = GameObject.Find("SwipeInput");
        if (swipeInput != null) {
            SwipeInput si = swipeInput.GetComponent<SwipeInput>();
            si.OnSwipe -= OnSwipe;
        }
        GameObject touchInput = GameObject.Find("TouchInput");
        if (touchInput != null) {
            TouchInput ti = touchInput.GetComponent<TouchInput>();
            ti.OnTouch -= OnTouch;
        }
        gameManager.Player.Boost.OnCanistersAdded -= OnBoostCanistersAdded;
        gameManager.Player.CoinMagnet.OnActiveChanged -= OnCoinMagnetActiveChanged;
        gameManager.Player.Shield.OnActiveChanged -= OnShieldActiveChanged;
        gameManager.Player.FluxResistor.OnAvailableChanged -= OnFluxResistorAvailableChanged;
        gameManager.Player.OnCoins2xChanged -= OnCoins2xChanged;
        gameManager.Game.OnStateChanged -= OnGameStateChanged;
        if (Singleton<ActionManager>.HasInstance) {
            Singleton<ActionManager>.Instance.OnActionPerformed -= OnActionPerformed;
        }
    }

    /// <summary>
    /// Swipes do nothing while the game is inactive, the player is dead, or dropping in.
    /// </summary>
    private void OnSwipe(SwipeDirection direction) {
        if (!Singleton<GameManager>.Instance.Game.Active) {
            return;
        }
        if (Singleton<GameManager>.Instance.Player.Dead || Dropping) {
            return;
        }
        switch (direction) {
            case SwipeDirection.Left:
                MoveLeft();
                break;
            case SwipeDirection.Right:
                MoveRight();
                break;
            case SwipeDirection.Up:
                Jump();
                break;
            case SwipeDirection.Down:
                Duck();
                break;
        }
    }

    /// <summary>
    /// Only a double tap acts, and it goes through the player's boost state rather than calling
    /// AddBoost directly.
    /// </summary>
    private void OnTouch(TouchAction action) {
        if (!Singleton<GameManager>.Instance.Game.Active) {
            return;
        }
        if (Singleton<GameManager>.Instance.Player.Dead || Dropping) {
            return;
        }
        if (action == TouchAction.DoubleTap) {
            Boost();
        }
    }

    public void MoveLeft() {
        ChangeToLane(lane - 1);
    }

    public void MoveRight() {
        ChangeToLane(lane + 1);
    }

    /// <summary>
    /// New vertical speed is three quarters of the current vertical speed plus JumpSpeed; e.g.
    /// falling at -8 with JumpSpeed 35 gives -6 + 35 = 29. Only y is used from the scaled vector.
    /// </summary>
    private void Jump() {
        if (physics.Jumping) {
            return;
        }
        physics.Jump();
        Vector3 velocity = physics.Velocity * 0.75f;
        velocity.y += JumpSpeed;
        physics.SetVerticalVelocity(velocity.y);
        SpawnEffect(JumpEffect);
        Singleton<StatManager>.Instance.Add("jumps", 1);
    }

    /// <summary>
    /// Pushes the board down by DropSpeed on the vertical axis before physics starts the duck.
    /// </summary>
    private void Duck() {
        Vector3 velocity = physics.Velocity;
        velocity.y -= DropSpeed;
        physics.SetVerticalVelocity(velocity.y);
        physics.Duck();
        Singleton<StatManager>.Instance.Add("ducks", 1);
    }

    /// <summary>
    /// During a tutorial the boost is blocked until the tutorial allows it.
    /// </summary>
    private void Boost() {
        TutorialManager tutorial = Singleton<TutorialManager>.Instance;
        if (tutorial.Active && !tutorial.AllowBoost) {
            return;
        }
        Singleton<GameManager>.Instance.Player.Boost.UseBoost();
    }

    /// <summary>
    /// The target is clamped to 0..LaneCount-1, so a swipe into the edge still sets oldLane to the
    /// current lane, plays the turn sound and counts a lane change; e.g. 3 lanes, lane 2, MoveRight
    /// clamps 3 back to 2.
    /// </summary>
    private void ChangeToLane(int newLane) {
        int laneCount = track.LaneCount;
        oldLane = lane;
        lane = Mathf.Clamp(newLane, 0, laneCount - 1);
        float laneDistance = track.GetLaneCenter(lane);
        physics.SetTargetDistanceFrom(laneDistance);
        PlayOneShot(TurnSound, 0.2f);
        Singleton<StatManager>.Instance.Add("laneChanges", 1);
    }

    /// <summary>
    /// New lists discard any running boosts, and the cap returns to MaxSpeed.
    /// </summary>
    private void InitializeBoost() {
        boosts = new List<PlayerBoost>();
        expiredBoosts = new List<PlayerBoost>();
        currentMaxSpeed = MaxSpeed;
        boardTilt = Quaternion.identity;
        boardTiltTarget = Quaternion.identity;
    }

    /// <summary>
    /// Expired boosts are collected and removed after the loop, because removing from a List during
    /// foreach throws.
    /// </summary>
    private void UpdateBoost() {
        foreach (PlayerBoost boost in boosts) {
            boost.Update();
            if (boost.Active) {
                physics.AddAcceleration(boost.Acceleration, false);
            } else {
                expiredBoosts.Add(boost);
            }
        }
        foreach (PlayerBoost expired in expiredBoosts) {
            RemoveBoost(expired);
        }
        expiredBoosts.Clear();
    }

    /// <summary>
    /// Lowers the cap by this boost's increase but never below MaxSpeed; the tilt target resets
    /// even if other boosts are still running.
    /// </summary>
    private void RemoveBoost(PlayerBoost boost) {
        currentMaxSpeed = Mathf.Max(MaxSpeed, currentMaxSpeed - boost.MaxSpeedIncrease);
        boardTiltTarget = Quaternion.identity;
        boosts.Remove(boost);
    }

    /// <summary>
    /// Run by Invoke from DropIn, after DropInDuration.
    /// </summary>
    private void DropComplete() {
        Dropping = false;
        acceleration = 1.0f;
    }

    /// <summary>
    /// Launches the ragdoll along the path: the flat direction to a point one unit ahead is
    /// normalized, then y is set to 0.7 for lift. The force is scaled by 0.02 / fixedDeltaTime,
    /// giving factor 1 at a 0.02 s step.
    /// </summary>
    private void Fly() {
        Explode();
        RagdollCharacter ragdollCharacter = GetRagdoll();
        ragdollCharacter.PlaySound();
        Vector3 p = GetRelativePathPosition(Vector3.forward);
        Vector3 direction = p - transform.position;
        direction.y = 0;
        direction.Normalize();
        direction.y = 0.7f;
        ragdollCharacter.AddForce(direction * 20000 * (0.02f / Time.fixedDeltaTime));
        ragdollCharacter.AddRandomForces(1500, 100);
        // GameOver follows after 2 s and the ragdoll is removed after 5 s.
        physics.Stop();
        Velocity = Vector3.zero;
        Singleton<CameraController>.Instance.BigShake();
        SetDead(true);
        Invoke("GameOver", 2);
        Invoke("RemoveRagdoll", 5);
    }

    /// <summary>
    /// Track colliders are added at the player's position after GetRagdoll, because GetRagdoll
    /// clears existing colliders first.
    /// </summary>
    private void Splat() {
        Explode();
        RagdollCharacter ragdollCharacter = GetRagdoll();
        ragdollCharacter.PlaySound();
        track.AddColliders(TrackPosition);
        ragdollCharacter.AddRandomForces(1500, 100);
        physics.Stop();
        Velocity = Vector3.zero;
        Singleton<CameraController>.Instance.BigShake();
        // The camera moves 6 units above the death spot, pulled 0.75 back toward its old side, and
        // looks at the spot; direction is normalized before y is zeroed, so its flat part is
        // shorter than 1 when the camera sits above.
        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 direction = transform.position - cameraPos;
        direction.Normalize();
        direction.y = 0;
        Vector3 pos = transform.position;
        pos.y += 6.0f;
        pos -= direction * 0.75f;
        Singleton<CameraController>.Instance.TransitionTo(pos, transform.position, 1, 1);
        SetDead(true);
        Invoke("GameOver", 2.5f);
        Invoke("RemoveRagdoll", 2.5f);
    }

    /// <summary>
    /// No explosion and no physics stop; the camera looks down from almost straight above, only 0.1
    /// back.
    /// </summary>
    private void Fall() {
        RagdollCharacter ragdollCharacter = GetRagdoll();
        ragdollCharacter.PlaySound();
        ragdollCharacter.AddRandomForces(1500, 100);
        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 direction = transform.position - cameraPos;
        direction.Normalize();
        direction.y = 0;
        Vector3 pos = transform.position;
        pos.y += 6.0f;
        pos -= direction * 0.1f;
        Singleton<CameraController>.Instance.TransitionTo(pos, transform.position, 1, 1);
        SetDead(true);
        Invoke("GameOver", 2.5f);
        Invoke("RemoveRagdoll", 2.5f);
    }

    /// <summary>
    /// Colliders go 10 units ahead in track z, and the ragdoll is pushed forward only (12000, no
    /// lift), with a longer 3 s delay and a milder shake.
    /// </summary>
    private void Burn() {
        RagdollCharacter ragdollCharacter = GetRagdoll();
        ragdollCharacter.PlaySound();
        ragdollCharacter.Burn();
        Vector3 p = TrackPosition;
        p.z += 10;
        track.AddColliders(p, false);
        Vector3 direction = GetRelativePathPosition(Vector3.forward);
        direction -= transform.position;
        direction.y = 0;
        direction.Normalize();
        ragdollCharacter.AddForce(direction * 12000 * (0.02f / Time.fixedDeltaTime));
        physics.Stop();
        Velocity = Vector3.zero;
        Singleton<CameraController>.Instance.Shake(0.05f, 1.5f);
        SetDead(true);
        Invoke("GameOver", 3);
        Invoke("RemoveRagdoll", 3);
    }


    /*
     * Private Methods - Physics
     */
    private void InitializePhysics() {
        // Starts at x 0, StartDistance along the track, at the path height RideHeight plus
        // DropInHeight above it. The immediate UpdatePhysics places the transform at the start
        // before the first frame.
        if (!EnablePhysics) {
            return;
        }
        float y = track.Path.GetPoint(StartDistance, 0, RideHeight + DropInHeight, 1, 1).y;
        Vector3 startPosition = new Vector3(0, y, StartDistance);
        physics = new PlayerPhysics(
            this, startPosition, RideHeight, TerminalVelocity, DownForce, ChangeLaneDuration,
            JumpDuration, DuckDuration
        );
        physics.MaxSpeed = MaxSpeed;
        UpdatePhysics();
    }

    private void UpdatePhysics() {
        // Each fixed step queues the forward push, integrates, derives Velocity from the
        // transform's move before overwriting it, and sets Altitude as track-space y minus the
        // surface height (path y plus vertical offset).
        if (!EnablePhysics) {
            return;
        }
        float dt = Time.fixedDeltaTime;
        Vector3 velocity = Vector3.forward * (ForwardAcceleration * acceleration);
        physics.AddAcceleration(velocity, false);
        physics.Update();
        Velocity = (physics.Position - transform.position) / dt;
        float trackOffset = track.GetVerticalOffset(TrackPosition.z);
        Altitude = TrackPosition.y - (track.Path.GetPoint(TrackPosition.z, TrackPosition.x, 0, 0, 1).y + trackOffset);
        transform.position = physics.Position;
        transform.rotation = physics.Rotation;

        // A factor of dt * 10 is 0.2 at a 0.02 s step, so tilt closes 20% of the gap per step;
        // ducking blends it toward identity by DuckValue, so a full duck removes the tilt.
        boardTilt = Quaternion.Lerp(boardTilt, boardTiltTarget, dt * 10);
        Quaternion duckingRotation = Quaternion.Lerp(boardTilt, Quaternion.identity, physics.DuckValue);
        transform.rotation *= duckingRotation;
    }


    /*
     * Private Methods - Audio
     */
    private void UpdateAudio() {
        // Wind volume is (Speed - 30) / 80, so 30 gives 0 and 70 gives 0.5, plus DuckValue. While
        // boosting, e.g. Speed 60 with base values gives volume 0.1 + 20/40 = 0.6 and pitch (1 +
        // 0.25 + 0.3) = 1.55 times the global pitch.
        float velocity = physics.Velocity.magnitude;
        windSource.volume = (Speed - 30) / 80;
        windSource.volume += DuckValue;
        int activeBoosts = Singleton<GameManager>.Instance.Player.Boost.ActiveBoosts;
        if (activeBoosts > 0) {
            engineSource.volume = EngineBaseVolume + (Speed - 40) / 40;
            engineSource.pitch = (EngineBasePitch + activeBoosts * EngineBoostPitchFactor +
                                  engineSource.volume * EngineSpeedPitchFactor) * Singleton<AudioManager>.Instance.Pitch;
        } else {
            engineSource.pitch = EngineBasePitch * Singleton<AudioManager>.Instance.Pitch;
            engineSource.volume = EngineBaseVolume;
        }

        if (velocity > 5 && !engineSource.isPlaying) {
            engineSource.Play();
        }
        if (velocity > 5 && !windSource.isPlaying) {
            windSource.Play();
        }
    }


    /*
     * Private Methods - Event Handlers
     */
    private void OnActionPerformed(Action action) {
        if (action.Id == "outrunCop") {
            SpawnEffect(OutrunCopEffect, 0, true);
        }
    }
    private void OnGameStateChanged(GameState game) {
        // Pausing mutes wind and engine.
        if (game.Paused) {
            windSource.volume = 0;
            engineSource.volume = 0;
            return;
        }
    }
    private void OnBoostCanistersAdded(BoostState state) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        SpawnEffect(BoostPickupEffect, 0, true);
    }
    private void OnCoinMagnetActiveChanged(CoinMagnetState state) {
        // The previous held object is returned first whatever the new state, so one never lingers;
        // nothing new is attached while the player is inactive.
        RemoveLeftHandHeld();
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (state.Active) {
            leftHandHeld = Singleton<ObjectPool>.Instance.GetObject(state.HeldObject, true);
            AttachObject(leftHandHeld, LeftHandSlot);
            PlayOneShot(state.PowerUp.ActivateSound, 1f);
            SpawnEffect(CoinMagnetPickupEffect, 0, true);
        } else {
            PlayOneShot(state.PowerUp.DeactivateSound, 1f);
        }
    }
    private void OnShieldActiveChanged(ShieldState state) {
        RemoveRightHandHeld();
        RemoveEffect();
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (state.Active) {
            rightHandHeld = Singleton<ObjectPool>.Instance.GetObject(state.HeldObject, true);
            AttachObject(rightHandHeld, RightHandSlot);
            effect = Singleton<ObjectPool>.Instance.GetObject(state.EffectObject, true);
            AttachObject(effect, EffectSlot);
            PlayOneShot(state.PowerUp.ActivateSound, 1f);
            SpawnEffect(ShieldPickupEffect, 0, true);
        } else {
            PlayOneShot(state.PowerUp.DeactivateSound, 1f);
        }
    }
    private void OnFluxResistorAvailableChanged(FluxResistorState state) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (state.Available) {
            SpawnEffect(FluxResistorPickupEffect, 0, true);
        }
    }
    private void OnCoins2xChanged(PlayerState state) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (state.HasCoins2x) {
            SpawnEffect(Coins2xPickupEffect, 0, true);
        }
    }


    /*
     * Private Methods Utility
     */
    private void AttachObject(GameObject attach, Transform attachTo) {
        // Resets the local transform so the object sits exactly at the slot.
        attach.transform.parent = attachTo.transform;
        attach.transform.localPosition = Vector3.zero;
        attach.transform.localRotation = Quaternion.identity;
        attach.transform.localScale = Vector3.one;
    }

    private void Explode() {
        GameObject fx = Singleton<ObjectPool>.Instance.GetObject(Explosion, true);
        fx.transform.localPosition = transform.position;
        Explosion explosion = fx.GetComponent<Explosion>();
        explosion.Play();
    }

    /// <summary>
    /// The coin effect follows the player while it plays, and the coins are taken from the player
    /// state.
    /// </summary>
    private void DropCoins(int count) {
        GameObject fx = Singleton<ObjectPool>.Instance.GetObject(DropCoinsEffect, true);
        FollowTarget dropFallow = fx.GetComponent<FollowTarget>();
        dropFallow.Target = transform;
        Explosion explosion = fx.GetComponent<Explosion>();
        explosion.Play();
        Singleton<GameManager>.Instance.Player.RemoveCoins(count);
    }

    private void RemoveLeftHandHeld() {
        // The pool check covers teardown after the pool singleton is gone.
        if (leftHandHeld == null || !Singleton<ObjectPool>.HasInstance) {
            return;
        }
        Singleton<ObjectPool>.Instance.ReturnObject(leftHandHeld, true);
        leftHandHeld = null;
    }

    private void RemoveRightHandHeld() {
        if (rightHandHeld == null || !Singleton<ObjectPool>.HasInstance) {
            return;
        }
        Singleton<ObjectPool>.Instance.ReturnObject(rightHandHeld, true);
        rightHandHeld = null;
    }

    private void RemoveEffect() {
        if (effect == null || !Singleton<ObjectPool>.HasInstance) {
            return;
        }
        Singleton<ObjectPool>.Instance.ReturnObject(effect, true);
        effect = null;
    }

    private void RemoveAttached() {
        RemoveLeftHandHeld();
        RemoveRightHandHeld();
        RemoveEffect();
    }

    /// <summary>
    /// Any earlier ragdoll and the crash colliders are cleared first. The ragdoll is instantiated,
    /// not pooled, and copies the pose of the player, board and held objects.
    /// </summary>
    private RagdollCharacter GetRagdoll() {
        RemoveRagdoll();
        Character c = Singleton<CharacterManager>.Instance.GetCurrentCharacter();
        ragdoll = (GameObject)Instantiate(c.RagdollCharacter);
        RagdollCharacter rc = ragdoll.GetComponent<RagdollCharacter>();
        rc.ResetState();
        rc.SetTransforms(gameObject, Board, rightHandHeld, leftHandHeld);
        return rc;
    }

    /// <summary>
    /// Also removes the crash colliders added by Splat and Burn.
    /// </summary>
    private void RemoveRagdoll() {
        if (ragdoll != null) {
            Destroy(ragdoll);
        }
        if (Singleton<Track>.HasInstance) {
            track.RemoveColliders();
        }
    }

    private void SetDead(bool dead) {
        // Deactivating the player object stops its Update and FixedUpdate; the tutorial gets
        // TryAgain on both death and revive.
        gameObject.SetActive(!dead);
        shadow.SetActive(!dead);
        Singleton<GameManager>.Instance.Player.SetDead(dead);
        if (Singleton<TutorialManager>.Instance.Active) {
            Singleton<TutorialManager>.Instance.TryAgain();
        }
    }

    private void GameOver() {
        Singleton<GameManager>.Instance.Game.GameOver();
    }

    private void UpdateSmash() {
        // E.g. SmashDuration 2, smashed at t 10: the window ends on the first frame with Time.time
        // at or past 12.
        if (smashActive && Time.time - lastSmashTime >= SmashDuration) {
            smashActive = false;
        }
    }

    private void UpdateMaxSpeed() {
        if (!EnablePhysics) {
            return;
        }
        // Decays at BoostDecreaseRate per second while above the cap; e.g. 60 down to 40 at 50 per
        // second takes 0.4 s, and the clamp keeps it within MaxSpeed..MaxBoostSpeed.
        if (physics.MaxSpeed > currentMaxSpeed) {
            physics.MaxSpeed -= Time.deltaTime * BoostDecreaseRate;
        }
        physics.MaxSpeed = Mathf.Clamp(physics.MaxSpeed, MaxSpeed, MaxBoostSpeed);
    }

    private AudioSource AddAudio(AudioClip clip, bool loop, bool playOnAwake, float volume, float minDistance = 5) {
        // Adds a new AudioSource component on every call.
        AudioSource newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playOnAwake;
        newAudio.volume = volume;
        newAudio.minDistance = minDistance;
        return newAudio;
    }

}
