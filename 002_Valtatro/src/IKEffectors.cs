/*
 * Drives a player rig's IK targets. Each physics step places and turns Body, moves LookAtTarget
 * and pulls both hands toward their targets, while each frame advances a timed glance.
 * UpdateGlance and ScheduleGlance write the glance fields, and UpdateBody reads them. UpdateBody
 * also reschedules the glance while the look is fully blended toward the point ahead. Body height
 * follows a damped spring around its starting local height and dips when the rig accelerates
 * upward. PlayerController.DuckValue fades out the glance and both look blends.
 */
using UnityEngine;

public class IKEffectors : MonoBehaviour
{
    // Public
    public Transform Body;
    public Transform LeftHand;
    public Transform RightHand;
    public Transform LeftHandTarget;
    public Transform RightHandTarget;
    public Transform LookAtTarget;
    public Transform BodyDuckTarget;
    public Vector3 BodyUp;

    public float HandSpeed = 40.0f;
    public float BodyAngle = 280.0f;

    public float UprightAngleLimit = 45.0f;
    public float UprightAngleBlend = 45.0f;
    public float BodyHeightOffset = -0.05f;

    public float ForwardAngleLimit = 45.0f;
    public float ForwardAngleBlend = 45.0f;

    public float MinGlanceAngle = -120.0f;
    public float MaxGlanceAngle = 60.0f;
    public float PursuitGlanceAngle = -120.0f;

    public float GlanceInDuration = 0.25f;
    public float GlancePauseDuration = 0.75f;
    public float GlanceOutDuration = 0.25f;

    public float MinGlanceTime = 2.0f;
    public float MaxGlanceTime = 5.0f;

    /// <summary>
    /// Both values are negative, so multiplying them by the displacement or the velocity gives a
    /// force that opposes it.
    /// </summary>
    public float BodyDamping = -20.0f;
    public float BodySpring = -800.0f;
    public float BodyHeightRange = 0.2f;

    // Private
    PlayerController player;
    Vector3 bodyStartPosition;

    EaseInOut glanceEase;
    float nextGlanceTime;
    float glanceDuration;
    float targetGlanceAngle;
    float glanceAngle;

    float oldHeight;
    float oldVelocity;
    float bodyHeight;
    float bodyVelocity;

    void Start()
    {
        player = GetComponent<PlayerController>();
        bodyStartPosition = Body.localPosition;
        bodyHeight = bodyStartPosition.y;
        oldHeight = transform.position.y;

        glanceEase = new EaseInOut(Interpolate.EaseType.EaseInOutQuad, Interpolate.EaseType.EaseInOutQuad, GlanceInDuration, GlancePauseDuration, GlanceOutDuration);
        glanceDuration = GlanceInDuration + GlancePauseDuration + GlanceOutDuration;
        ScheduleGlance(Time.time);
    }

    void Update()
    {
        // The glance follows frame time, but UpdateBody in FixedUpdate reads whatever glanceAngle
        // the latest Update left.
        UpdateGlance(Time.time, Time.deltaTime);
    }

    void FixedUpdate()
    {
        UpdateBody(Time.fixedTime, Time.fixedDeltaTime);
        UpdateHands(Time.fixedDeltaTime);
    }

    void UpdateGlance(float t, float dt)
    {
        if (t < nextGlanceTime)
        {
            glanceAngle = 0.0f;
            return;
        }

        float elapsed = t - nextGlanceTime;
        glanceAngle = glanceEase.ease(0.0f, targetGlanceAngle, 0.0f, elapsed);

        // Once the in, pause and out phases have all passed, the next glance is timed from now.
        // With the defaults at t = 10 it starts between 12 and 15.
        if (elapsed > glanceDuration)
        {
            ScheduleGlance(t);
        }
    }

    void ScheduleGlance(float t)
    {
        CopManager manager = Singleton<CopManager>.Instance;
        // While an active cop is behind, glances come twice as often (1 to 2.5 s with the
        // defaults) and always swing to PursuitGlanceAngle.
        if (manager.CopActive && manager.ActiveCop.IsBehind)
        {
            nextGlanceTime = t + Random.Range(MinGlanceTime * 0.5f, MaxGlanceTime * 0.5f);
            targetGlanceAngle = PursuitGlanceAngle;
        }
        else
        {
            nextGlanceTime = t + Random.Range(MinGlanceTime, MaxGlanceTime);
            targetGlanceAngle = Random.Range(MinGlanceAngle, MaxGlanceAngle);
        }
    }

    void UpdateBody(float t, float dt)
    {
        // The body must always point up
        Vector3 mainForwardEulers = transform.rotation.eulerAngles;
        Quaternion mainForwardRotation = Quaternion.AngleAxis(-mainForwardEulers.y, Vector3.up);
        Vector3 absoluteBodyUp = Body.position - transform.position;
        // Yaw is removed first, so the rig-to-body vector is turned onto BodyUp in a frame facing
        // world forward. The result becomes Body's local rotation.
        Quaternion bodyRotation = Quaternion.FromToRotation(mainForwardRotation * absoluteBodyUp, BodyUp);

        // But it also limits its correction if the player is at an extreme pitch or roll angle
        Quaternion uprightRotation = Quaternion.identity;
        float uprightAngle = Quaternion.Angle(uprightRotation, Quaternion.Euler(mainForwardEulers.x, 0.0f, mainForwardEulers.z));
        // The blend is 0 up to UprightAngleLimit and reaches 1 at Limit + Blend. With the defaults
        // a 60° tilt gives (60 - 45) / 45 = 0.33.
        float uprightBlend = Mathf.Clamp01((uprightAngle - UprightAngleLimit) / UprightAngleBlend);
        bodyRotation = Quaternion.Slerp(bodyRotation, uprightRotation, uprightBlend);

        float duckValue = player.DuckValue;
        float alleyBlend = 1.0f - duckValue;

        // At half duck, an -80° glance scales to -40. The yaw added next is then 280 - 30 + (-40 ×
        // 0.25) = 240.
        glanceAngle *= alleyBlend;

        // Always set the body rotation to always be somewhat facing the path direction
        bodyRotation *= Quaternion.AngleAxis(BodyAngle - (duckValue * 60.0f) + (glanceAngle * 0.25f), Vector3.up);

        // Respond to vertical acceleration of the player rig
        float height = transform.position.y;
        float verticalVelocity = (height - oldHeight) / dt;

        // Only rises in upward velocity count, and each rise pushes the body's velocity downward.
        float verticalVelocityDelta = Mathf.Max(0.0f, verticalVelocity - oldVelocity);
        oldVelocity = verticalVelocity;
        oldHeight = height;

        bodyVelocity -= verticalVelocityDelta;

        float newBodyHeight = bodyHeight + (bodyVelocity * dt);
        // With BodySpring -800, a body that will sit 0.01 below rest gets a force of +8.
        float accelerationForce = (newBodyHeight - bodyStartPosition.y) * BodySpring;
        float dampingForce = bodyVelocity * BodyDamping;
        float combinedForce = accelerationForce + dampingForce;

        // Velocity is updated first, and the new velocity then moves the height.
        bodyVelocity += combinedForce * dt;
        bodyHeight += bodyVelocity * dt;

        // Slowly move the body closer to the top
        float downAngle = Mathf.Clamp01(uprightAngle / UprightAngleLimit);
        // Lerp clamps its factor, so the slide grows with tilt up to the limit and then shrinks as
        // uprightBlend rises. A 60° tilt gives a factor of 1 - 0.33 = 0.67 and a slide of -0.033.
        float heightSlide = Mathf.Lerp(0.0f, BodyHeightOffset, downAngle - uprightBlend);

        Vector3 bodyPosition = bodyStartPosition;
        bodyPosition.y = Mathf.Clamp(bodyHeight + heightSlide, bodyStartPosition.y - BodyHeightRange, bodyStartPosition.y + BodyHeightRange);

        Body.localPosition = bodyPosition;
        Body.localRotation = bodyRotation;


        // Update the player's look-at target
        Vector3 playerPos = player.GetRelativePosition(new Vector3(0.0f, 0.5f, 4.0f));
        Vector3 playerOffset = playerPos - transform.position;

        // Player-side
        Vector3 playerSidePath = playerOffset + new Vector3(playerOffset.z, 0.0f, -playerOffset.x);
        Vector3 forwardVelocity = transform.forward;
        forwardVelocity.y = 0.0f;

        // (z, 0, -x) is the offset turned 90° about the vertical axis, so the sum points 45° to
        // one side of the player point.
        float playerSideAngle = Vector3.Angle(playerSidePath, forwardVelocity);
        // An angle of 67.5° gives (67.5 - 45) / 45 = 0.5 with the defaults.
        float playerSideBlend = Mathf.Clamp((playerSideAngle - ForwardAngleLimit) / ForwardAngleBlend, 0.0f, 1.0f);
        playerSideBlend *= alleyBlend;
        uprightBlend *= alleyBlend;

        // Anchor-side
        Vector3 forwardPosRaw = transform.position + (transform.forward * 2.0f) + (transform.up * 0.5f);
        Vector3 forwardPos = forwardPosRaw;
        forwardPos.y = transform.position.y + 0.5f;

        Quaternion glanceRotation = Quaternion.AngleAxis(glanceAngle, Vector2.up);
        playerOffset = glanceRotation * playerOffset;
        playerPos = transform.position + playerOffset;
        Vector3 anchorSideLookAt = Vector3.Lerp(playerPos, forwardPos, playerSideBlend);

        LookAtTarget.position = Vector3.Lerp(anchorSideLookAt, forwardPosRaw, uprightBlend);

        // While either blend is full, the glance is pushed back on every step, so none starts
        // until the look returns toward the player point.
        if (uprightBlend >= 1.0f || playerSideBlend >= 1.0f)
        {
            ScheduleGlance(t);
        }
    }

    void UpdateHands(float dt)
    {
        // At a 0.02 s step the factor is 0.02 × 40 = 0.8. Lerp clamps it, so a factor of 1 or more
        // snaps the hands to height at once. x, z and rotation always snap.
        float s = dt * HandSpeed;

        Vector3 leftHandTarget = LeftHandTarget.position;
        float leftHandY = Mathf.Lerp(LeftHand.position.y, leftHandTarget.y, s);
        LeftHand.position = new Vector3(leftHandTarget.x, leftHandY, leftHandTarget.z);
        LeftHand.rotation = LeftHandTarget.rotation;

        Vector3 rightHandTarget = RightHandTarget.position;
        float rightHandY = Mathf.Lerp(RightHand.position.y, rightHandTarget.y, s);
        RightHand.position = new Vector3(rightHandTarget.x, rightHandY, rightHandTarget.z);
        RightHand.rotation = RightHandTarget.rotation;
    }

}
