/// <summary>
/// Power-ups screen commands for the bank, two purchases and four upgrades.
/// </summary>
public interface IPowerUpsModel : IGUIModel
{
	void ShowBank();
	void BuyCoins2x();
	void BuyFusionPack();
	void UpgradeBoost();
	void UpgradeShield();
	void UpgradeCoinMagnet();
	void UpgradeFluxResistor();
}
