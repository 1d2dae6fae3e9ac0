/*
 * Drives one cop car as a state machine. It waits beside the track, follows a spawn spline once
 * the player comes near, eases onto a point behind the player, and then alternates timed lunges
 * with plain pursuit. It drops back and retires once enough attacks land, the pursuit time runs
 * out or the player pulls away. Each frame Update moves the car for its current state, checks for
 * an outrun, advances the state and plays sounds, so most state changes affect movement from the
 * next frame. Timing rests on Time.time stamps set in SetState and the Schedule methods and
 * compared in the boolean properties, while difficulty read in Initialize scales speed, pursuit
 * length, attack count, attack delay and hit strength.
 */
using UnityEngine;

public class CopController : MonoBehaviour
{
	/// <summary>
	/// Chooses the side of the track the car waits on; it mirrors both the idle facing angle and
	/// the spawn spline's x scale.
	/// </summary>
	public enum Side {
		Left,
		Right
	};
	
	/// <summary>
	/// States advance in declared order, except that Attack returns to Pursuit, OutrunCop jumps
	/// from Pursuit to Preretreat, and Initialize sets Idle again.
	/// </summary>
	enum CopState
	{
		Idle,
		PursuitStart,
		PursuitCatchup,
		Pursuit,
		Attack,
		Preretreat,
		Retreat,
		Retired
	}
	
	public AudioClip SirenIn;
	public GameObject SplineTemplate;
	/// <summary>
	/// Index 0 is the resting offset, whose z is the nearest distanceBehind and the limit in both
	/// range checks; other entries are picked at random as side offsets, and Initialize reads index
	/// 0, so the array must not be empty.
	/// </summary>
	public Vector3[] TargetOffsets;
	
	/// <summary>
	/// Hit strengths at difficulty 0 and 1; HitPlayer lerps each field between the two.
	/// </summary>
	public AttackHit MinAttackHit, MaxAttackHit;
	public RandomSound SirenSound, CrowSound, CackleSound, CluckSound, CrashSound;

	Track track;
	
	SplineController splineController;
	
	CopState state = CopState.Idle;
	
	Side side;
	
	GameObject lights;
	
	float difficulty;
	float pursuitDuration;
	
	Vector3 trackPosition;
	Vector3 targetPosition;
	
	/// <summary>
	/// Track distance from the player back to the car; UpdateTargetPosition never lets it drop
	/// below the current offset's z.
	/// </summary>
	float distanceBehind;
	
	float speed = 0f;
	
	float pursuitStartTime = 0;
	float catchupStartTime = 0;
	
	bool attackScheduled = false;
	float scheduledAttackTime = 0;
	float attackStartTime = 0;
	
	bool retreatScheduled = false;
	float scheduledRetreatTime = 0;
	float preretreatStartTime = 0;
	float retreatStartTime = 0;
	
	float scheduledTargetOffsetTime = 0;
	
	float lastInRangeTime = 0;
	
	/// <summary>
	/// Half of the last attack delay; AboutToAttack turns true once less than this remains before
	/// the scheduled attack.
	/// </summary>
	float attackWarningTime = 0;
	
	int attacks = 0;
	int maxAttacks = 0;
	
	Vector3 attackStart;
	
	Vector3 targetOffset;
	Vector3 newTargetOffset;
	Vector3 oldTargetOffset;
	int targetOffsetIndex;
	
	EaseInOut attackEase;
	
	Interpolate.Function easeDistance;
	
	bool attackHit = false;
	
	AudioSource secondaryAudio;
	
	public float BobSpeed = 1f;
	public float BobHeight = 1f;
	
	public float IdleAngle = 120f;
	public float PursuitRange = 50f;
	public float PursuitStartDuration = 2f;
	public float PursuitCatchupDuration = 2f;
	public float PreretreatDuration = 2f;
	public float RetreatDuration = 2f;
	public float RetreatSpeed = 20f;
		
	public float OutrunDistance = 30f;
	public float ClearDistance = 5f;
	public float OutrunClearTime = 8f;
	
	public float MinSpeed = 45f;
	public float MaxSpeed = 55f;
	
	public float MinPursuitDuration = 12f;
	public float MaxPursuitDuration = 24f;
	
	public float AttackRange = 1f;
	public float AttackScheduleRange = 9f;
	public float AttackDistance = 1f;
	
	public float MinTargetOffsetSchedule = 0.5f;
	public float MaxTargetOffsetSchedule = 1.5f;
	
	public float MinAttackSchedule = 1f, MaxAttackSchedule = 3f;
	public float AttackScheduleVariation = 1f;
	public float AttackEvadeTime = 2f;
	public float RetreatSchedule = 2f;
	
	public int MinAttacks = 2;
	public int MaxAttacks = 5;
	
	public int StealCoins = 5;
	
	/// <summary>
	/// One-shot sound flags, cleared when the sound plays; Initialize rearms both and
	/// ScheduleAttack rearms the cackle.
	/// </summary>
	bool playCrow = true;
	bool playCackle = true;
	
	/// <summary>
	/// Positive when the player is ahead of the car along the track.
	/// </summary>
	public float DistanceToPlayer {
		get {
			PlayerState player = Singleton<GameManager>.Instance.Player;
			return player.Controller.TrackPosition.z - trackPosition.z;
		}
	}
	
	/// <summary>
	/// Example: a 2.4 second delay gives a 1.2 second warning, so this is true from 1.2 seconds
	/// before the attack time.
	/// </summary>
	public bool AboutToAttack {
		get { return (attackScheduled && scheduledAttackTime - Time.time < attackWarningTime); }
	}
	
	public bool IsIdle {
		get { return state == CopState.Idle; }
	}
	
	public bool InPursuit {
		get { return state == CopState.PursuitStart || state == CopState.PursuitCatchup || state == CopState.Pursuit || state == CopState.Attack; }
	}
	
	/// <summary>
	/// Unlike InPursuit it leaves out PursuitStart, while the car is still on its spline, and
	/// includes Retreat.
	/// </summary>
	public bool IsBehind {
		get { return state == CopState.PursuitCatchup || state == CopState.Pursuit || state == CopState.Attack || state == CopState.Retreat; }
	}
	
	public bool InRetreat {
		get { return state == CopState.Retreat; }
	}
	
	public bool IsRetired {
		get { return state == CopState.Retired; }
	}
	
	/// <summary>
	/// True when the player is ahead of the car or less than PursuitRange behind it.
	/// </summary>
	bool PlayerInRange {
		get {
			PlayerState player = Singleton<GameManager>.Instance.Player;
			return player.TrackPosition.z > trackPosition.z - PursuitRange;
		}
	}
	
	bool PursuitStartComplete {
		get { return Time.time - pursuitStartTime > PursuitStartDuration; }
	}
	
	bool PursuitCatchupComplete {
		get { return Time.time - catchupStartTime > PursuitCatchupDuration; }
	}
	
	/// <summary>
	/// Measured from pursuitStartTime, so the start and catchup phases count toward
	/// pursuitDuration.
	/// </summary>
	bool ReadyToScheduleRetreat {
		get { return !retreatScheduled && Time.time - pursuitStartTime > pursuitDuration; }
	}
	
	bool ReadyToPreretreat {
		get { return retreatScheduled && Time.time >= scheduledRetreatTime; }
	}
	
	bool ReadyToRetreat {
		get { return retreatScheduled && Time.time - preretreatStartTime > PreretreatDuration; }
	}
	
	bool ReadyToRetire {
		get { return retreatScheduled && Time.time - retreatStartTime > RetreatDuration; }
	}
	
	bool ReadyToAttack {
		get { return attackScheduled && Time.time >= scheduledAttackTime; }
	}
	
	/// <summary>
	/// Ignores attackScheduled; scheduledAttackTime keeps its last value after a cancel, so this
	/// stays true and UpdateState retries ScheduleAttack every frame.
	/// </summary>
	bool AttackEvaded {
		get { return Time.time - scheduledAttackTime >= AttackEvadeTime; }
	}

	/// <summary>
	/// The lateral track offset and the world height must both be within AttackRange, and the car
	/// no farther back than the resting offset; always false while the player changes lanes.
	/// </summary>
	bool WithinAttackRange {
		get {
			PlayerController player = Singleton<GameManager>.Instance.Player.Controller;
			Vector3 playerTrackPosition = player.TrackPosition;
			if (player.ChangingLanes) return false;
			bool sameTrackPosition = Mathf.Abs(trackPosition.x - playerTrackPosition.x) <= AttackRange;
			bool sameHeight = Mathf.Abs(player.transform.position.y - transform.position.y) <= AttackRange;
			bool withinTargetOffset = distanceBehind <= TargetOffsets[0].z;
			return sameTrackPosition && sameHeight && withinTargetOffset;
		}
	}
	
	/// <summary>
	/// Same test with the wider AttackScheduleRange and no lane check; failing it cancels a pending
	/// attack.
	/// </summary>
	bool WithinAttackScheduleRange {
		get {
			PlayerController player = Singleton<GameManager>.Instance.Player.Controller;
			Vector3 playerTrackPosition = player.TrackPosition;
			bool sameTrackPosition = Mathf.Abs(trackPosition.x - playerTrackPosition.x) <= AttackScheduleRange;
			bool sameHeight = Mathf.Abs(player.transform.position.y - transform.position.y) <= AttackScheduleRange;
			bool withinTargetOffset = distanceBehind <= TargetOffsets[0].z;
			return sameTrackPosition && sameHeight && withinTargetOffset;
		}
	}

	void Start()
	{
		easeDistance = Interpolate.Ease(Interpolate.EaseType.EaseOutQuad);
		
		lights = transform.Find("Lights").gameObject;
		lights.SetActive(false);
		
		// One-shot effects play here so they do not replace the siren clip on the main audio
		// source.
		secondaryAudio = gameObject.AddComponent<AudioSource>();
		secondaryAudio.minDistance = 2f;
		
		// Drives the lunge in UpdateAttack: out to the player, then back to the follow point.
		attackEase = new EaseInOut(Interpolate.EaseType.EaseInQuad, Interpolate.EaseType.EaseOutQuad, 0.2f, 0f, 0.8f);
	}
	
	void Update()
	{
		UpdatePosition();
		UpdateOutrun();
		UpdateState();
		UpdateAudio();
	}

	/// <summary>
	/// Resets per-pursuit counters so the car can be initialized again. At difficulty 0.5 with
	/// default fields, pursuitDuration is 18, speed 50 and maxAttacks rounds 3.5 to 4.
	/// </summary>
	public void Initialize(Vector3 trackPosition, Side side)
	{
		difficulty = Singleton<GameManager>.Instance.Director.CopDifficulty;
		pursuitDuration = Mathf.Lerp(MinPursuitDuration, MaxPursuitDuration, difficulty);
		
		// Does nothing if the state is already Idle, so lights and audio are stopped only when
		// reinitializing from another state.
		SetState(CopState.Idle);
		this.side = side;
		
		speed = Mathf.Lerp(MinSpeed, MaxSpeed, difficulty);
		
		attacks = 0;
		maxAttacks = Mathf.RoundToInt(Mathf.Lerp(MinAttacks, MaxAttacks, difficulty));
		attackScheduled = false;
		retreatScheduled = false;
		scheduledRetreatTime = 0f;
		distanceBehind = TargetOffsets[0].z;
		
		playCrow = true;
		playCackle = true;

		// Must follow the side assignment, because SetTrackPosition and InitializeSpline both read
		// side.
		SetTrackPosition(trackPosition);
		
		Singleton<StatManager>.Instance.Add("copsSpawned", 1);
		
		PlayerController player = Singleton<GameManager>.Instance.Player.Controller;
		if (player.CopsSpottedEffect) player.SpawnEffect(player.CopsSpottedEffect, 0f, true);
	}

	/// <summary>
	/// Only the spline root goes back to the pool; the car itself is left as is.
	/// </summary>
	public void CleanUp()
	{
		if (splineController != null) {
			Singleton<ObjectPool>.Instance.ReturnObject(splineController.SplineRoot, false);
		}
	}

	/// <summary>
	/// Each check sees the state left by the checks above it. A newly entered state stamps its
	/// start time now, so its timed exit cannot fire in the same pass.
	/// </summary>
	void UpdateState()
	{
		if (state == CopState.Idle && PlayerInRange) {
			SetState(CopState.PursuitStart);
		}
		
		if (state == CopState.PursuitStart && PursuitStartComplete) {
			SetState(CopState.PursuitCatchup);
		}
		
		if (state == CopState.PursuitCatchup && PursuitCatchupComplete) {
			SetState(CopState.Pursuit);
		}
		
		if (state == CopState.Pursuit && ReadyToAttack && WithinAttackRange) {
			SetState(CopState.Attack);
		}
		
		// AttackEvaded is measured from the last scheduled time, so once AttackEvadeTime has
		// passed since then, an attack still pending is dropped and a new one is scheduled.
		// ScheduleAttack returns early while a retreat is scheduled.
		if (state == CopState.Pursuit && AttackEvaded) {
			CancelAttack();
			ScheduleAttack();
		}
		
		// Cancelling leaves scheduledAttackTime in place, so AttackEvaded soon triggers a
		// reschedule once the player is back in range.
		if (state == CopState.Pursuit && WithinAttackScheduleRange == false) {
			CancelAttack();
		}
		
		if (state == CopState.Pursuit && ReadyToPreretreat) {
			SetState(CopState.Preretreat);
		}
		
		if (state == CopState.Preretreat && ReadyToRetreat) {
			SetState(CopState.Retreat);
		}
		
		if (state == CopState.Retreat && ReadyToRetire) {
			SetState(CopState.Retired);
		}
		
		// Once the pursuit time is used up, the retreat begins RetreatSchedule seconds later; an
		// attack already scheduled can still fire in that gap.
		if (state == CopState.Pursuit && ReadyToScheduleRetreat) {
			ScheduleRetreat();
		}
	}
	
	/// <summary>
	/// PursuitStart and Retired have no branch, so this method leaves the transform untouched in
	/// those states.
	/// </summary>
	void UpdatePosition()
	{
		float t = Time.time;
		float dt = Time.deltaTime;
		
		if (state == CopState.Idle) {
			float heightOffset = Mathf.Sin(Time.time * BobSpeed) * BobHeight;
			transform.localPosition = new Vector3(targetPosition.x, targetPosition.y + heightOffset, targetPosition.z);

		} else if (state == CopState.PursuitCatchup) {
			UpdateTargetPosition(t, dt);
			// Eases from the spline's last point toward targetPosition, which is recomputed every
			// frame, over PursuitCatchupDuration seconds.
			Vector3 startPosition = splineController.GetLastPoint();
			float elapsed = t - catchupStartTime;
			Vector3 lerp = Interpolate.Ease(easeDistance, startPosition, targetPosition - startPosition, elapsed, PursuitCatchupDuration);
			UpdateRotation(lerp);
			transform.localPosition = lerp;

		} else if (state == CopState.Pursuit || state == CopState.Preretreat || state == CopState.Retreat) {
			UpdateTargetPosition(t, dt);
			UpdateRotation(targetPosition);
			transform.localPosition = targetPosition;

		} else if (state == CopState.Attack) {
			UpdateAttack(t, dt);
		}
	}

	/// <summary>
	/// The gap closes at the speed difference. With speed 50, player speed 45 and dt 0.02,
	/// distanceBehind shrinks by 0.1 until clamped at the offset's z. After SetState sets
	/// RetreatSpeed, a faster player makes it grow instead.
	/// </summary>
	void UpdateTargetPosition(float t, float dt)
	{
		UpdateTargetOffset(t, dt);
		
		PlayerState player = Singleton<GameManager>.Instance.Player;
		float controllerSpeedDifference = speed - player.Controller.TrackSpeed;
		distanceBehind -= controllerSpeedDifference * dt;
		distanceBehind = Mathf.Max(distanceBehind, targetOffset.z);
		
		Vector3 playerPosition = player.Controller.transform.position;
		Vector3 playerTrackPosition = player.TrackPosition;
		
		// Set target track position behind the player
		trackPosition.z = playerTrackPosition.z - distanceBehind;
		
		// And a little bit to the side
		trackPosition.x = Mathf.Lerp(trackPosition.x, playerTrackPosition.x + targetOffset.x, dt * 2f);
		
		// Height is dropped here and set separately below from the player's height.
		trackPosition.y = 0;
		
		// Calculate a point on the track
		Vector3 oldTargetPosition = targetPosition;
		targetPosition = track.Path.GetPoint(trackPosition, 1f, 1f);
		
		// Lerp cop height toward player height, but never go above player
		targetPosition.y = Mathf.Lerp(oldTargetPosition.y, playerPosition.y, dt * 6);
		targetPosition.y = Mathf.Min(targetPosition.y, playerPosition.y);
	}
	
	/// <summary>
	/// Lunges from the follow point to AttackDistance behind the player, at the player's height,
	/// and back, calling HitPlayer once when the outward part ends.
	/// </summary>
	void UpdateAttack(float t, float dt)
	{
		UpdateTargetPosition(t, dt);
		
		PlayerState player = Singleton<GameManager>.Instance.Player;
		Vector3 attackEnd = player.Controller.GetRelativePosition(Vector3.back * AttackDistance);
		attackEnd.y = player.Controller.transform.position.y;
		
		float elapsed = t - attackStartTime;
		Vector3 lerp = attackEase.easeVector3(targetPosition, attackEnd, targetPosition, elapsed);
		
		if (!attackHit && attackEase.isInComplete(elapsed))
		{
			HitPlayer();
			attackHit = true;
		}
		
		if (attackEase.isComplete(elapsed)) {
			// We're done attacking, move back to pursuit
			SetState(CopState.Pursuit);
			// Counted only when the whole lunge completes; reaching maxAttacks schedules the
			// retreat.
			attacks++;
			attackHit = false;
			
			if (attacks >= maxAttacks) {
				ScheduleRetreat();
			}
		}
		
		UpdateRotation(lerp);
		transform.localPosition = lerp;
	}
	
	/// <summary>
	/// CopProof halves the boost and the shake but not the duration, and the shield hit or coin
	/// steal happens either way.
	/// </summary>
	void HitPlayer()
	{
		PlayerState player = Singleton<GameManager>.Instance.Player;
		
		float acceleration = Mathf.Lerp(MinAttackHit.Acceleration, MaxAttackHit.Acceleration, difficulty);
		float maxSpeedIncrease = Mathf.Lerp(MinAttackHit.MaxSpeedIncrease, MaxAttackHit.MaxSpeedIncrease, difficulty);
		float tilt = Mathf.Lerp(MinAttackHit.Tilt, MaxAttackHit.Tilt, difficulty);
		float duration = Mathf.Lerp(MinAttackHit.Duration, MaxAttackHit.Duration, difficulty);
		float cameraShake = Mathf.Lerp(MinAttackHit.CameraShake, MaxAttackHit.CameraShake, difficulty);
		
		
		if (player.Controller.CopProof) {
			player.Controller.AddHorizontalBoost(acceleration * 0.5f, maxSpeedIncrease * 0.5f, tilt * 0.5f, duration);
			Singleton<CameraController>.Instance.Shake(cameraShake * 0.5f, 0.5f);
		} else {
			player.Controller.AddHorizontalBoost(acceleration, maxSpeedIncrease, tilt, duration);
			Singleton<CameraController>.Instance.Shake(cameraShake, 0.5f);
		}
		
		CrashSound.Play(secondaryAudio);
		
		if (player.Shield.Active) {
			player.Shield.Hit(false);
		} else {
			player.Controller.CopHit(StealCoins);
		}
	}
	
	void UpdateRotation(Vector3 newPosition)
	{		
		// Look where we're going
		Vector3 direction = newPosition - transform.localPosition;
		// Keeps the last heading when the step is under 0.5 units, so a near-zero direction never
		// reaches LookRotation.
		if (direction.magnitude < 0.5f) return;
		Quaternion look = Quaternion.LookRotation(direction);
		transform.localRotation = look;
	}
	
	/// <summary>
	/// Alternates between the resting offset and a random side offset, easing toward whichever is
	/// current, and schedules the next switch after each change.
	/// </summary>
	void UpdateTargetOffset(float t, float dt)
	{
		// Interpolate to target offset
		targetOffset = Vector3.Lerp(targetOffset, TargetOffsets[targetOffsetIndex], dt * 2f);
		
		// Choose a new target after time is up
		if (t >= scheduledTargetOffsetTime) {
			if (targetOffsetIndex > 0) {
				targetOffsetIndex = 0;
			} else {
				targetOffsetIndex = Random.Range(1, TargetOffsets.Length);
			}
			
			ScheduleTargetOffsetChange();
		}
	}
	
	/// <summary>
	/// lastInRangeTime is reset on entering Pursuit, so even after an attack the car gets a fresh
	/// OutrunClearTime window.
	/// </summary>
	void UpdateOutrun()
	{
		if (state != CopState.Pursuit) return;
		
		float time = Time.time;
		// lastInRangeTime is set on entering Pursuit and refreshed while the cop is close. Staying
		// farther than ClearDistance for OutrunClearTime, or falling past OutrunDistance, ends the
		// pursuit.
		if (distanceBehind < ClearDistance) {
			lastInRangeTime = time;
		}
		
		if (time - lastInRangeTime > OutrunClearTime) {
			OutrunCop();
		} else if (distanceBehind > OutrunDistance) {
			OutrunCop();
		}
	}
	
	void OutrunCop()
	{
		// Set directly so ReadyToRetreat can pass and ScheduleAttack refuses new attacks.
		retreatScheduled = true;
		SetState(CopState.Preretreat);
		Singleton<ActionManager>.Instance.PerformAction("outrunCop");
	}
	
	void ScheduleTargetOffsetChange()
	{
		float t = Time.time;
		
		// Keeps a pending change when SetState(Pursuit) calls this after an attack ends.
		if (scheduledTargetOffsetTime > t) return;
		
		scheduledTargetOffsetTime = t + Random.Range(MinTargetOffsetSchedule, MaxTargetOffsetSchedule);
	}
	
	/// <summary>
	/// At difficulty 0.5 with default fields the delay is Lerp(3, 1, 0.5) = 2 plus up to 1 random
	/// second.
	/// </summary>
	void ScheduleAttack()
	{
		if (attackScheduled || retreatScheduled || !WithinAttackScheduleRange) return;
		
		float t = Time.time;
				
		float delay = Mathf.Lerp(MaxAttackSchedule, MinAttackSchedule, difficulty);
		delay += Random.Range(0, AttackScheduleVariation);
				
		scheduledAttackTime = t + delay;
		attackWarningTime = delay * 0.5f;
		attackScheduled = true;
		
		playCackle = true;
	}
	
	void CancelAttack()
	{
		if (!attackScheduled) return;
		
		attackScheduled = false;
	}
	
	/// <summary>
	/// The first call wins, so an early retreat from maxAttacks is not pushed back by the pursuit
	/// timer.
	/// </summary>
	void ScheduleRetreat()
	{
		if (retreatScheduled) return;
		
		retreatScheduled = true;
		scheduledRetreatTime = Time.time + RetreatSchedule;
	
	}
	
	/// <summary>
	/// The main source holds no looping clip, so whenever a clip ends during pursuit a new random
	/// siren clip starts, after SirenIn.
	/// </summary>
	void UpdateAudio()
	{
		float t = Time.time;
		
		if (Singleton<GameManager>.Instance.Game.Paused) {
			audio.volume = 0;
			return;
		} else {
			audio.volume = 1;
		}
		
		// Plays the crow once, within the last second of catchup.
		if (playCrow && state == CopState.PursuitCatchup && catchupStartTime + PursuitCatchupDuration - t < 1f) {
			CrowSound.Play(secondaryAudio);
			playCrow = false;
		}
		
		if (playCackle && AboutToAttack) {
			CackleSound.Play(secondaryAudio);
			playCackle = false;
		}
		
		if (InPursuit && !audio.isPlaying) {
			PlaySiren();
		}
	}
	
	void SetTrackPosition(Vector3 p)
	{
		if (track == null) {
			track = Singleton<Track>.Instance;
		}
		
		trackPosition = p;
		
		// The track's vertical offset is added to both positions so the idle bob is centred on the
		// raised track.
		targetPosition = track.Path.GetPoint(p.z, p.x, p.y, 0, 1);
		float verticalOffset = track.GetVerticalOffset(p.z);
		trackPosition.y += verticalOffset;
		targetPosition.y += verticalOffset;
		
		// Face cop car toward player
		Quaternion look = track.Path.GetRotationFacing(p.z, p.x, 0, 1);
		float angle = (side == Side.Left) ? IdleAngle : -IdleAngle;
		look *= Quaternion.AngleAxis(angle, Vector3.up);
		
		transform.localPosition = targetPosition;
		transform.localRotation = look;
		
		// Runs last because the spline is placed from the transform just set.
		InitializeSpline();
	}
	
	void PlaySirenIn()
	{
		lights.SetActive(true);
		audio.clip = SirenIn;
		audio.loop = false;
		audio.Play();
	}
	
	void PlaySiren()
	{
		audio.clip = SirenSound.GetRandomClip();
		audio.loop = false;
		audio.Play();
	}
	
	/// <summary>
	/// Returns early on an unchanged state, so entry actions and timestamps run only on real
	/// transitions.
	/// </summary>
	void SetState(CopState state)
	{
		if (this.state == state) return;
		float t = Time.time;
		this.state = state;
		
		if (state == CopState.Idle) {
			lights.SetActive(false);
			audio.Stop();
		} else if (state == CopState.PursuitStart) {
			lights.SetActive(true);
			PlaySirenIn();
			splineController.FollowSpline();
			pursuitStartTime = t;
		} else if (state == CopState.PursuitCatchup) {
			splineController.Stop();
			catchupStartTime = t;
		} else if (state == CopState.Pursuit) {
			lastInRangeTime = t;
			ScheduleTargetOffsetChange();
			ScheduleAttack();
		} else if (state == CopState.Attack) {
			// Clearing the flag stops ReadyToAttack from repeating and lets ScheduleAttack run
			// after the return to Pursuit.
			attackScheduled = false;
			attackStartTime = t;
		} else if (state == CopState.Preretreat) {
			audio.Stop();
			lights.SetActive(false);
			attackScheduled = false;
			CluckSound.Play(secondaryAudio);
			preretreatStartTime = t;
		} else if (state == CopState.Retreat) {
			speed = RetreatSpeed;
			retreatStartTime = t;
		} else if (state == CopState.Retired) {
			// A chase with no completed attacks counts as a clean getaway.
			if (attacks <= 0) {
				Singleton<ActionManager>.Instance.PerformAction("cleanGetaway");
			} else {
				Singleton<ActionManager>.Instance.PerformAction("surviveCop");
			}
			
			Singleton<GameManager>.Instance.Director.SetBonus(0.5f);
		}
	}

	/// <summary>
	/// Takes a spline from the pool, mirrors it in x for the right side and places it at the car's
	/// world pose before recalculating it.
	/// </summary>
	void InitializeSpline()
	{
		if (splineController == null) {
			splineController = GetComponent<SplineController>();
		}
		
		GameObject spline = Singleton<ObjectPool>.Instance.GetObject(SplineTemplate, true);
		splineController.SplineRoot = spline;
		float direction = (side == Side.Left) ? 1 : -1;
		spline.transform.localScale = new Vector3(direction, 1, 1);
		spline.transform.localPosition = transform.position;
		spline.transform.localRotation = transform.rotation;
		splineController.Recalculate();
	}
	
	[System.Serializable]
	public class AttackHit
	{
		public float Acceleration;
		public float MaxSpeedIncrease;
		public float Tilt;
		public float Duration;
		
		public float CameraShake;
	}
}
