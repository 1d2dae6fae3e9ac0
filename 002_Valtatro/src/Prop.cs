/*
 * The base for track props. Shared per-type settings are read through Template. Per-instance
 * shadow, lightmap, probability and hill settings can be overridden by an optional PropGroup. A
 * one-shot trigger flag lets subclasses react to the first contact only. Serialize writes a fixed
 * binary record of the settings and world transform, indexed through PropManager.
 */
using UnityEngine;
using System.IO;

public class Prop : TrackObject
{
	public enum PropType { Base, PowerUpPickup }

	public PropTemplate Template;
	public bool 	DrawShadow = true;
	public int 		TargetLightmapLayer;
	/// <summary>
	/// -1 is the default when no probability group is set.
	/// </summary>
	public int 		ProbabilityGroup = -1;
	public float	HillScale = 1;
	public float	HillAngleScale = 1;
	public bool Hitable = true;

	protected Vector3 trackPosition;
	protected PropGroup propGroup;

	/// <summary>
	/// Set by Trigger() and cleared only by ResetState, so a reused prop must be reset before it
	/// can react again.
	/// </summary>
	protected bool triggered;

	public float HeightOffset 				{ get { return Template.HeightOffset; } }
	public float ScaleJitter  				{ get { return Template.ScaleJitter; } }
	public bool  AdjustScale  				{ get { return Template.AdjustScale; } }
	public bool Mirror          			{ get { return Template.Mirror; } }
	public GameObject Shadow      			{ get { return Template.Shadow; } }
	public Vector2 ShadowScale         		{ get { return Template.ShadowScale; } }
	public Vector2 ShadowOffset         	{ get { return Template.ShadowOffset; } }
	public AudioClip CollisionSound    		{ get { return Template.CollisionSound; } }
	public bool Destructible   				{ get { return Template.Destructible; } }
	public bool ExplodeOnCrash				{ get { return Template.ExplodeOnCrash; } }
	public PlayerController.CrashType CrashType { get { return Template.CrashType; } }
	public GameObject Explosion     		{ get { return Template.Explosion; } }
	public Quality.Level QualityThreshold		{ get { return Template.QualityThreshold; } }

	public override Vector3 TrackPosition { get { return trackPosition; } }

	public virtual void ResetState() {
		triggered = false;
	}

	public virtual PropType GetPropType() {
		return PropType.Base;
	}

	public virtual void SetFromData(PropData propData) {
		Hitable = propData.Hitable;
	}

	/// <summary>
	/// The base returns itself; PowerUpPickup overrides this to return a different prop or null.
	/// </summary>
	public virtual Prop GetGameProp(PropData propData) {
		return this;
	}

	public void SetPropGroup(PropGroup g) {
		propGroup = g;
	}

	public void SetTrackPosition(Vector3 trackPosition) {
		this.trackPosition = trackPosition;
	}

	public float GetHillScale() {
		// Group and prop values multiply: a group HillScale of 2 and a prop HillScale of 0.5 give
		// 1.
		return HillScale * (propGroup ? propGroup.HillScale : 1);
	}

	public float GetHillAngleScale() {
		return HillAngleScale * (propGroup ? propGroup.HillAngleScale : 1);
	}

	public bool GetDrawShadow() {
		// With a group, both flags must be true for a shadow to be drawn.
		return propGroup ? propGroup.DrawShadow && DrawShadow : DrawShadow;
	}
	
	public int GetTargetLightmapLayer() {
		// A group replaces the prop's own lightmap layer and probability group outright instead of
		// combining with them.
		return propGroup ? propGroup.TargetLightmapLayer : TargetLightmapLayer;
	}
	
	public int GetProbabilityGroup() {
		return propGroup ? propGroup.ProbabilityGroup : ProbabilityGroup;
	}

	public virtual void OnChildTriggerEnter(Collider local, Collider other) {
	}

	public virtual void OnChildTriggerStay(Collider local, Collider other) {
	}

	public virtual void OnChildTriggerExit(Collider local, Collider other) {
	}

	/// <summary>
	/// Returns true only on the first call after a reset, so callers usually check it before any
	/// other test, and the first contact uses the prop up even when they then reject it.
	/// </summary>
	protected bool Trigger() {
		if (triggered) return false;

		triggered = true;
		return true;
	}

	protected void PlayCollisionSound(float volume = 1) {
		PlayerState player = GameManager.Instance.Player;
		if (CollisionSound != null) {
			player.Controller.PlayOneShot(CollisionSound, volume);
		}
	}

	public virtual void Serialize(BinaryWriter writer, PropManager propManager, Layout layout) {
		// A prop unknown to PropManager is still written, with index -1, after the warning.
		int index = propManager.GetPropIndex(name);
		if (index < 0) Debug.LogWarning("Prop " + name + " not found in " + layout.name);

		// Field order and types make up the record layout: prop type, index, shadow flag, lightmap
		// layer, probability group, two hill scales, hitable, then position, rotation as w, x, y,
		// z, and scale.
		writer.Write((int)GetPropType());
		writer.Write(index);
		writer.Write(GetDrawShadow());
		writer.Write(GetTargetLightmapLayer());
		writer.Write(GetProbabilityGroup());
		writer.Write(GetHillScale());
		writer.Write(GetHillAngleScale());
		writer.Write(Hitable);

		Vector3 position = transform.position;
		writer.Write(position.x);
		writer.Write(position.y);
		writer.Write(position.z);

		Quaternion rotation = transform.rotation;
		writer.Write(rotation.w);
		writer.Write(rotation.x);
		writer.Write(rotation.y);
		writer.Write(rotation.z);

		// lossyScale is the world scale, so parent scaling is baked into the record.
		Vector3 scale = transform.lossyScale;
		writer.Write(scale.x);
		writer.Write(scale.y);
		writer.Write(scale.z);
	}
}
