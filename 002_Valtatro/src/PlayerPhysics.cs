/*
 * Simulates the player each fixed step in track space (x is lane distance, y is height, z is
 * distance along the track) and maps the result onto the world through the track path. Update runs
 * in a fixed order: trick animations, velocity, position with lane easing and hovering, rotation,
 * then collision probes. The probes call back into the player controller. A collision counter and
 * the intersectingZone flag track zone contact, and accelerations are dropped while any collision
 * is registered.
 */
using UnityEngine;

public class PlayerPhysics
{
	public float MaxSpeed
	{
		get { return this.maxSpeed; }
		set { this.maxSpeed = value; }
	}

	public Vector3 TrackPosition
	{
		get { return this.trackPosition; }
	}

	public Vector3 Position
	{
		get { return this.position; }
	}

	public Quaternion Rotation
	{
		get { return this.rotation; }
	}

	public Vector3 Velocity
	{
		get { return velocity; }
	}

	public bool Colliding
	{
		get { return this.collisions > 0; }
	}

	#region jump

	public bool Jumping
	{
		get { return this.jump.Jumping; }
	}

	#endregion

	#region duck

	public bool Ducking
	{
		get { return this.duck.Ducking; }
	}

	public float DuckValue
	{
		get { return this.duck.DuckValue; }
	}

	#endregion

	#region async track position info

	public bool ObjectAbove
	{
		// A DistanceAbove of -1 or less counts as nothing above.
		get { return this.trackFollower.DistanceAbove > -1; }
	}

	public float DistanceAbove
	{
		get { return this.trackFollower.DistanceAbove; }
	}

	#endregion

	#region change lane

	public bool ChangingLanes
	{
		get { return Time.fixedTime - this.changeLaneTime < this.changeLaneDuration; }
	}

	public bool ChangingLanesLeft
	{
		// Left and right are told apart by whether the target lane distance is below or above
		// where the change began.
		get { return this.ChangingLanes && this.targetLaneDistance < this.oldLaneDistance; }
	}

	public bool ChangingLanesRight
	{
		get { return this.ChangingLanes && this.targetLaneDistance > this.oldLaneDistance; }
	}

	#endregion

	/// <summary>
	/// Forward distance is kept below this in wrappedTrackZ, with whole multiples held in
	/// accumulatedTrackZ; their sum is the real track z.
	/// </summary>
	private const float ZWrap = 1000;

	private PlayerController player;
	private Track track;
	private TrackPath path;
	private TrackFollower trackFollower;

	private Vector3 trackPosition;
	private Vector3 trackRotation;

	private float wrappedTrackZ;
	private float accumulatedTrackZ;

	private float oldLaneDistance;
	private float targetLaneDistance;

	private float changeLaneDuration;
	private float changeLaneTime;

	private Interpolate.Function easeLaneDistance;

	private Vector3 gravity = new Vector3(0, -90, 0);
	private Vector3 acceleration;

	private float maxSpeed = 40;
	private float terminalVelocity = 50;

	private float hoverDamping = 20;
	private float smoothVelocityDamping = 15;
	private float yawFactor = 1.5f;
	private float rollFactor = 1.9f;
	private float downForce;
	private float rideHeight;

	private Vector3 velocity;
	private Vector3 smoothVelocity;
	private Vector3 position;
	private Quaternion rotation;

	private int collisions;
	private bool intersectingZone;

	private float aerialStartTime;
	private bool aerial;

	private bool jumpingOver;

	private bool slidingUnder;

	private PlayerJump jump = new PlayerJump(0.23f, 0.23f, 0.24f);
	private PlayerDuck duck = new PlayerDuck(0.23f, 0.33f, 0.24f);

	public PlayerPhysics(
		PlayerController player,
		Vector3 trackPosition,
		float rideHeight,
		float terminalVelocity,
		float downForce,
		float changeLaneDuration,
		float jumpDuration,
		float duckDuration)
	{
		this.player = player;
		this.track = Track.Instance;
		this.path = this.track.Path;

		this.trackPosition = trackPosition;
		this.terminalVelocity = terminalVelocity;
		this.downForce = downForce;
		this.rideHeight = rideHeight;
		this.changeLaneDuration = changeLaneDuration;

		this.wrappedTrackZ = trackPosition.z;
		this.accumulatedTrackZ = 0;

		this.jump = new PlayerJump(0.23f, 0.23f, 0.24f);
		this.duck = new PlayerDuck(0.23f, duckDuration, 0.24f);

		this.trackFollower = new TrackFollower(track, 0.1f, 8, 2);
		this.easeLaneDistance = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuad);
	}

	public void Reset()
	{
		this.MaxSpeed = 40;
		this.changeLaneTime = 0;
		this.oldLaneDistance = 0;
		this.targetLaneDistance = 0;
	}

	public void SetTargetDistanceFrom(float distanceFrom)
	{
		// Repeating the current target does nothing, so repeated calls do not restart the ease.
		if (targetLaneDistance == distanceFrom) { return; }

		// Starts from the current x rather than the previous target, so retargeting mid-change
		// continues from where the player is.
		this.oldLaneDistance = this.trackPosition.x;

		this.targetLaneDistance = distanceFrom;
		this.changeLaneTime = Time.fixedTime;
	}

	public void RevertLaneChange()
	{
		float oldDistance = this.targetLaneDistance;
		float newDistance = this.oldLaneDistance;

		float dt = Time.fixedTime - this.changeLaneTime;

		this.oldLaneDistance = oldDistance;
		this.targetLaneDistance = newDistance;

		// Backdates the start so the reverse ease resumes at the mirrored point. With a duration
		// of 0.2 and 0.05 elapsed, the reverse begins 0.15 in and takes 0.05 to return. With the
		// symmetric in-out ease, it starts at the current x.
		this.changeLaneTime = Time.fixedTime - (this.changeLaneDuration - dt);
	}

	public void SetTrackPosition(Vector3 p)
	{
		this.trackPosition = p;
	}

	public void Jump()
	{
		this.duck.Interrupt();
		this.jump.Jump();
	}

	public void Duck()
	{
		this.duck.Duck();
	}

	public void Stop()
	{
		this.StopForwards();
		this.StopVertical();
	}

	public void StopForwards()
	{
		this.velocity.z = 0;
		this.acceleration.z = 0;
	}

	public void StopVertical()
	{
		this.velocity.y = 0;
		this.acceleration.y = 0;
	}

	public void AddAcceleration(Vector3 a, bool ignoreColliding = false)
	{
		if (this.Colliding && !ignoreColliding) { return; }

		this.acceleration += a;
	}

	public void AddVelocity(Vector3 v)
	{
		this.velocity += v;
	}

	public void SetVerticalVelocity(float v)
	{
		this.velocity.y = v;
	}

	public void AddCollision()
	{
		this.collisions++;
	}

	public void RemoveCollision()
	{
		this.collisions--;
		this.collisions = Mathf.Max(0, this.collisions);
	}

	public void Update()
	{
		// The trick animations update first so rotation uses this step's values, and velocity is
		// integrated before position reads it.
		float dt = Time.fixedDeltaTime;
		float t = Time.fixedTime;

		this.UpdateJump();
		this.UpdateDuck();
		this.UpdateVelocity(dt);
		this.UpdatePosition(t, dt);
		this.UpdateRotation();
		this.UpdateCollisions();
	}

	private void UpdateVelocity(float dt)
	{
		this.velocity += this.acceleration * dt;
		this.velocity += this.gravity * dt;
		// Down force grows with forward speed: a z velocity of 40 with downForce 1 and dt 0.02
		// takes 0.8 off the y velocity.
		this.velocity += Vector3.down * this.velocity.z * this.downForce * dt;

		this.velocity.y = Mathf.Max(this.velocity.y, -this.terminalVelocity);
		this.velocity.z = Mathf.Clamp(this.velocity.z, -this.maxSpeed, this.maxSpeed);

		// Accelerations last a single step; callers must add them again every step.
		this.acceleration = Vector3.zero;
	}

	private void UpdatePosition(float t, float dt)
	{
		float z = this.wrappedTrackZ + this.velocity.z * dt;
		float y = this.trackPosition.y + this.velocity.y * dt;

		float x = this.easeLaneDistance(
			this.oldLaneDistance,
			this.targetLaneDistance - this.oldLaneDistance,
			Time.fixedTime - this.changeLaneTime,
			this.changeLaneDuration);

		// Wraps at most once per step and only forwards, and the sum passed on is unchanged. For
		// example, 999.6 plus 0.8 becomes 0.4, with 1000 added to the accumulator.
		if (z > ZWrap)
		{
			this.accumulatedTrackZ += ZWrap;
			z -= ZWrap;
		}

		this.wrappedTrackZ = z;

		Vector3 newPosition = new Vector3(x, y, z + this.accumulatedTrackZ);

		this.UpdateTrackFollower(dt, newPosition);

		newPosition.y = Mathf.Max(newPosition.y, this.trackFollower.Position.y);

		float rideHeightPosition = this.trackFollower.Position.y + this.rideHeight;
		if (newPosition.y < rideHeightPosition)
		{
			// Below ride height the player is pulled up: dt 0.02 times hoverDamping 20 closes 0.4
			// of the gap per step, rising to the full gap as DuckValue reaches 1.
			float damping = Mathf.Lerp(dt * this.hoverDamping, 1, this.duck.DuckValue);
			newPosition.y = Mathf.Lerp(newPosition.y, rideHeightPosition, damping);

			// Reaching ride height counts as a landing; air time and jump-over credit are
			// processed once each, and their flags are cleared.
			this.UpdateAirTime(t - this.aerialStartTime);
			this.UpdateJumpingOver();
		}
		else
		{
			// Only the first airborne step is recorded, so air time covers the whole flight.
			if (!this.aerial)
			{
				this.aerialStartTime = t;
				this.aerial = true;
			}

			if (this.trackFollower.ObjectBelow != null)
			{
				this.jumpingOver = true;
			}
		}

		// The x and y velocities are rebuilt from the actual displacement, so lane easing,
		// hovering and the floor clamp all feed into the next step.
		this.velocity.x = (newPosition.x - this.trackPosition.x) / dt;
		this.velocity.y = (newPosition.y - this.trackPosition.y) / dt;

		this.velocity.y = Mathf.Clamp(this.velocity.y, -this.terminalVelocity, this.maxSpeed);
		this.velocity.z = Mathf.Clamp(this.velocity.z, -this.maxSpeed, this.maxSpeed);

		// The smoothing factor is dt times 15, about 0.3 per step at dt 0.02; the result drives
		// yaw and roll.
		this.smoothVelocity = Vector3.Lerp(
			this.smoothVelocity,
			this.velocity,
			dt * this.smoothVelocityDamping);

		this.trackPosition = newPosition;

		// World position follows the path at this z and x, but height is taken straight from track
		// y before the duck offset is added.
		this.position = this.path.GetPoint(this.trackPosition.z, this.trackPosition.x, 0, 1, 1);
		this.position.y = this.trackPosition.y;

		this.position += this.duck.Position;
	}

	private void UpdateTrackFollower(float dt, Vector3 newTrackPosition)
	{
		Vector3 pathPoint = this.path.GetPoint(newTrackPosition.z, newTrackPosition.x, 0, 1, 1);
		pathPoint.y = newTrackPosition.y;

		// Called before trackPosition is assigned, so the follower gets the new position while
		// trackPosition still holds the previous one.
		this.trackFollower.Update(dt, this.velocity, pathPoint, newTrackPosition);

		// Sliding under is flagged while ducking with an object less than 2 above; the action
		// fires on the first step this stops holding.
		if (this.trackFollower.ObjectAbove != null &&
			this.trackFollower.DistanceAbove < 2 &&
			this.Ducking)
		{
			this.slidingUnder = true;
		}
		else if (this.slidingUnder)
		{
			Singleton<ActionManager>.Instance.PerformAction("slideUnder");
			this.slidingUnder = false;
		}
	}

	private void UpdateRotation()
	{
		// Aims at the path point 4 ahead in the same lane; Vector3.Angle is unsigned, so the sign
		// comes from x.
		Vector3 pathPoint = this.path.GetPoint(this.trackPosition.z + 4, this.trackPosition.x, 0, 1, 1);
		pathPoint.y = this.trackPosition.y;

		Vector3 lookAtPoint = pathPoint - this.position;
		float yaw = Vector3.Angle(Vector3.forward, lookAtPoint);

		if (lookAtPoint.x < 0) { yaw = -yaw; }

		float yawDamping = 1 - this.DuckValue * 0.5f;

		// The rotation is composed in this order: follower rotation, path yaw plus velocity yaw,
		// velocity roll, then the jump and duck rotations. A full duck halves both velocity terms.
		this.rotation = this.trackFollower.Rotation;
		this.rotation *= Quaternion.Euler(0, yaw + this.smoothVelocity.x * this.yawFactor * yawDamping, 0);
		this.rotation *= Quaternion.Euler(0, 0, -this.smoothVelocity.x * this.rollFactor * yawDamping);
		this.rotation *= this.jump.Rotation;
		this.rotation *= this.duck.Rotation;
	}

	private void UpdateJump()
	{
		this.jump.Update();
	}

	private void UpdateDuck()
	{
		this.duck.Update();
	}

	private void UpdateAirTime(float airTime)
	{
		// Only the first grounded step after a flight counts, and clearing aerial stops it
		// repeating.
		if (this.aerial == false) { return; }

		var achievementManager = Singleton<AchievementManager>.Instance;
		
		if (airTime > achievementManager.BigAirTime1)
		{
			achievementManager.CompleteAchievement("bigAir1");
		}

		if (airTime > achievementManager.BigAirTime2)
		{
			achievementManager.CompleteAchievement("bigAir2");
		}

		if (airTime > achievementManager.BigAirTime3)
		{
			achievementManager.CompleteAchievement("bigAir3");
		}

		var statManager = Singleton<StatManager>.Instance;

		statManager.Add("airTime", airTime);
		statManager.Maximize("bestAirTime", airTime);

		this.aerial = false;
	}

	private void UpdateJumpingOver()
	{
		if (this.jumpingOver == false) { return; }

		Singleton<ActionManager>.Instance.PerformAction("jumpOver");

		this.jumpingOver = false;
	}

	private void UpdateCollisions()
	{
		float depth;

		bool aboveZone = this.IntersectsZoneAbove();
		bool aheadZone = this.IntersectsZoneAhead(out depth);
		bool leftZone = this.IntersectsZoneLeft();
		bool rightZone = this.IntersectsZoneRight();

		bool zone = leftZone || rightZone;
		bool anyZone = aboveZone || aheadZone || zone;

		// Edge-triggered: only the first step that touches a zone registers a collision, with
		// above taking priority over the sides and the sides over ahead. The collision is released
		// once no probe hits.
		if (this.intersectingZone == false && aboveZone)
		{
			this.StopVertical();
			this.AddCollision();
			this.intersectingZone = true;
		}
		else if (this.intersectingZone == false && zone)
		{
			// A side hit while changing lanes toward that side sends the player back through the
			// controller.
			bool changingLanes = (leftZone && this.ChangingLanesLeft) || (rightZone && this.ChangingLanesRight);

			if (changingLanes)
			{
				this.player.RevertLaneChange();
			}

			this.AddCollision();
			this.intersectingZone = true;
		}
		else if (this.intersectingZone == false && aheadZone)
		{
			ShieldState shield = GameManager.Instance.Player.Shield;

			// A depth above 1 crashes with Splat even after an active shield takes the hit. A
			// shallower hit is absorbed by an active shield, smashed through when allowed, or else
			// crashes with Fly.
			if (depth > 1)
			{
				if (shield.Active)
				{
					shield.Hit(true);
				}

				this.player.Crash(PlayerController.CrashType.Splat);
			}
			else
			{
				if (shield.Active)
				{
					shield.Hit(true);
					this.player.Hit();
				}
				else if (this.player.CanSmash)
				{
					this.player.Smash();
				}
				else
				{
					this.player.Crash(PlayerController.CrashType.Fly);
				}
			}

			this.AddCollision();
			this.intersectingZone = true;
		}
		else if (this.intersectingZone && anyZone == false)
		{
			this.RemoveCollision();
			this.intersectingZone = false;
		}
	}

	private bool IntersectsZoneLeft()
	{
		float depth;
		return this.IntersectsZone(this.TrackPosition + Vector3.left, out depth);
	}

	private bool IntersectsZoneRight()
	{
		float depth;
		return this.IntersectsZone(this.TrackPosition + Vector3.right, out depth);
	}

	private bool IntersectsZoneAhead(out float depth)
	{
		return this.IntersectsZone(this.TrackPosition + Vector3.forward, out depth);
	}

	private bool IntersectsZoneAbove()
	{
		return this.track.PointIntersectsZone(this.TrackPosition + Vector3.up * 2.5f);
	}

	private bool IntersectsZone(Vector3 p, out float depth)
	{
		const float area = 15f/18f;

		// Samples three heights from the current y in steps of 15/18 (about 0, 0.83 and 1.67) and
		// returns the first non-negative depth; -1 means nothing was hit.
		for (int i = 0; i < 3; i++)
		{
			p.y = this.TrackPosition.y + i * area;

			depth = this.track.PointIntersectsZoneDepth(p);

			if (depth >= 0)
			{
				return true;
			}
		}

		depth = -1;

		return false;
	}
}
