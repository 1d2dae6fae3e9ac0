/*
 * A placeholder prop that turns into a concrete power-up when the game places it. GetGameProp
 * builds a static type-to-prop map from the template's PowerUps. It then rolls the stored type, or
 * every type in sequence for Random, and returns the chosen PowerUpProp or null. Serialize adds
 * the type and the always-active flag after the base prop fields.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class PowerUpPickup : Prop
{
	public Prop[] PowerUps { get { return ((PowerUpPickupTemplate) Template).PowerUps; } }
	public PowerUpProp.PowerUpType Type;
	public bool AlwaysActive;

	/// <summary>
	/// Static and built on first use, so every PowerUpPickup shares the map built from the first
	/// caller's template.
	/// </summary>
	static Dictionary<PowerUpProp.PowerUpType, PowerUpProp> PropMap;

	public override PropType GetPropType() {
		return PropType.PowerUpPickup;
	}

	public override void SetFromData(PropData propData) {
		base.SetFromData(propData);
		PowerUpPickupData data = (PowerUpPickupData) propData;
		Type = data.Type;
		AlwaysActive = data.AlwaysActive;
	}

	public override Prop GetGameProp(PropData propData) {
		if (PropMap == null) InitializePowerUpMap();

		PowerUpPickupData ppData = (PowerUpPickupData) propData;
		
		PowerUpProp prop = null;
		PowerUpProp.PowerUpType type = ppData.Type;
		bool alwaysActive = ppData.AlwaysActive;
		
		// Each type is rolled in turn and a later success overwrites an earlier one, so Boost wins
		// over all others and Coins2x only wins if every later roll fails. Every SpawnActive is
		// still called, with any side effects, such as BoostPickup recording its spawn time.
		// AlwaysActive only forces the Boost choice.
		if (type == PowerUpProp.PowerUpType.Random) {
			// Decide which powerup to give; later successful picks take precedence.
			PowerUpProp coins2x = GetPowerUpProp(PowerUpProp.PowerUpType.Coins2x);
			if (coins2x) prop = coins2x;
			
			PowerUpProp coinMagnet = GetPowerUpProp(PowerUpProp.PowerUpType.CoinMagnet);
			if (coinMagnet) prop = coinMagnet;
			
			PowerUpProp shield = GetPowerUpProp(PowerUpProp.PowerUpType.Shield);
			if (shield) prop = shield;
			
			PowerUpProp rocket = GetPowerUpProp(PowerUpProp.PowerUpType.Rocket);
			if (rocket) prop = rocket;
			
			PowerUpProp resistor = GetPowerUpProp(PowerUpProp.PowerUpType.FluxResistor);
			if (resistor) prop = resistor;
			
			PowerUpProp canister = GetPowerUpProp(PowerUpProp.PowerUpType.Boost, alwaysActive);
			if (canister) prop = canister;
			
		} else {
			prop = GetPowerUpProp(type, alwaysActive);
		}
		
		// Only the final choice is told it spawned; a null result means no power-up is placed.
		if (prop != null) {
			prop.Spawned();
		}
		return prop;
	}

	PowerUpProp GetPowerUpProp(PowerUpProp.PowerUpType type, bool alwaysActive = false) {
		// The indexer throws if the template's PowerUps has no entry for this type.
		PowerUpProp propOut = PropMap[type];
		// AlwaysActive short-circuits, so the SpawnActive roll and its side effects are skipped.
		return alwaysActive || propOut.SpawnActive() ? propOut : null;
	}

	void InitializePowerUpMap() {
		PropMap = new Dictionary<PowerUpProp.PowerUpType, PowerUpProp>();
		foreach (PowerUpProp prop in PowerUps) {
			// Add throws on a duplicate type, so the template may list each PowerUpType at most
			// once.
			PropMap.Add(prop.GetPowerUpType(), prop);
		}
	}

	public override void Serialize(BinaryWriter writer, PropManager propManager, Layout layout) {
		base.Serialize(writer, propManager, layout);

		// Written after the base fields as an int and then a bool; any reader must consume them in
		// this order.
		writer.Write((int)Type);
		writer.Write(AlwaysActive);
	}
}
