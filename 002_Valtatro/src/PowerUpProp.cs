/// <summary>
/// The base for collectable power-ups: PowerUpPickup finds each one by GetPowerUpType, asks
/// SpawnActive whether to place it, and calls Spawned on the one it places.
/// </summary>
public abstract class PowerUpProp : Prop 
{
	public enum PowerUpType {
		Random,
		Boost,
		Shield,
		CoinMagnet,
		Coins2x,
		FluxResistor,
		Rocket
	}

	public abstract PowerUpType GetPowerUpType();
	public abstract bool SpawnActive();
	public abstract void Spawned();
}
