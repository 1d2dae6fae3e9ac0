/*
 * Drives the power-ups shop screen. It subscribes to power-up level, account, product and GUI
 * state events, and on each one rewrites the matching fields of the view model's Root context.
 * Upgrades flow from Root commands into UpgradePowerUp, which checks the next level's cost and may
 * open a buy-more-coins dialog; otherwise it adds a level and deducts coins. UpdatePowerUpLevel
 * rebuilds level rows from scratch and also returns the next purchasable level for the cost and
 * description text. Start needs ViewModel already set, which PowerUpsViewModel.Awake does before
 * Unity calls Start.
 */
using EZData;
using Valtatro.Dalsarex.GUI.PowerUpsUI;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.PowerUpsUI
{
    public class PowerUpsModel : GUIModel, IPowerUpsModel
    {
        private const string MaxLevelCost = "";
        /// <summary>
        /// Shown in place of a description once UpdatePowerUpLevel reports no next level.
        /// </summary>
        private const string MaxLevelDescription = "Max level reached.";
        public GameObject PurchaseCoinsPicture;
        public AudioClip BoostSound;
        public AudioClip ShieldSound;
        public AudioClip CoinMagnetSound;
        public AudioClip FluxResistorSound;
        /// <summary>
        /// Volume and Pitch apply to every upgrade sound played through NGUITools.PlaySound.
        /// </summary>
        public float Volume = 1.0f;
        public float Pitch = 1.0f;
        public PowerUpsViewModel ViewModel { get; set; }
        /// <summary>
        /// Subscribes before the first refresh so that later changes are caught, and expands all
        /// four sections so that each Select toggle first collapses. Level rows are not filled
        /// here; they are filled when the GUI enters the PowerUps state or when a level changes.
        /// </summary>
        private void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            ViewModel.Context.BoostExpanded = true;
            ViewModel.Context.CoinMagnetExpanded = true;
            ViewModel.Context.ShieldExpanded = true;
            ViewModel.Context.FluxResistorExpanded = true;
            PlayerPowerUp playerPowerUp = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp("Boost");
            playerPowerUp.OnLevelChanged += OnBoostLevelChanged;
            PlayerPowerUp playerPowerUp2 = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp("Shield");
            playerPowerUp2.OnLevelChanged += OnShieldLevelChanged;
            PlayerPowerUp playerPowerUp3 = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp("CoinMagnet");
            playerPowerUp3.OnLevelChanged += OnCoinMagnetLevelChanged;
            PlayerPowerUp playerPowerUp4 = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp("FluxResistor");
            playerPowerUp4.OnLevelChanged += OnFluxResistorLevelChanged;
            Singleton<AccountManager>.Instance.Account.OnUnlimitedPlaysChanged += OnUnlimitedPlaysChanged;
            Singleton<PowerUpManager>.Instance.PlayerPowerUps.OnCoins2xChanged += OnCoins2xChanged;
            Singleton<ProductManager>.Instance.ProductsChange += OnProductsChange;
            UpdateDoubleCoins();
            UpdateFusionPack();
            ViewModel.UpdateVisibility();
        }
        public void Back()
        {
            Singleton<GUIController>.Instance.Back();
        }
        public void ShowBank()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Bank);
        }
        /// <summary>
        /// Nothing on screen changes here; DoubleCoinsPurchased is refreshed only through the
        /// OnCoins2xChanged and OnProductsChange handlers.
        /// </summary>
        public void BuyCoins2x()
        {
            Singleton<ProductManager>.Instance.PurchaseProduct(Singleton<ProductManager>.Instance.DoubleCoinsProduct);
        }
        public void BuyFusionPack()
        {
            Singleton<ProductManager>.Instance.PurchaseProduct(Singleton<ProductManager>.Instance.FusionPackProduct);
        }
        /// <summary>
        /// The sound plays only when UpgradePowerUp reports success, so a maxed or unaffordable
        /// upgrade stays silent.
        /// </summary>
        public void UpgradeBoost()
        {
            bool didUpgrade = UpgradePowerUp("Boost");
            if (didUpgrade) NGUITools.PlaySound(BoostSound, Volume, Pitch);
        }
        public void UpgradeShield()
        {
            bool didUpgrade = UpgradePowerUp("Shield");
            if (didUpgrade) NGUITools.PlaySound(ShieldSound, Volume, Pitch);
        }
        public void UpgradeCoinMagnet()
        {
            bool didUpgrade = UpgradePowerUp("CoinMagnet");
            if (didUpgrade) NGUITools.PlaySound(CoinMagnetSound, Volume, Pitch);
        }
        public void UpgradeFluxResistor()
        {
            bool didUpgrade = UpgradePowerUp("FluxResistor");
            if (didUpgrade) NGUITools.PlaySound(FluxResistorSound, Volume, Pitch);
        }
        private void OnUnlimitedPlaysChanged(Account account)
        {
            UpdateFusionPack();
        }
        private void OnCoins2xChanged(PlayerPowerUps playerPowerUps)
        {
            UpdateDoubleCoins();
        }
        /// <summary>
        /// Visibility is refreshed on every state change, but level rows only when the PowerUps
        /// screen is entered, with changed false so that no pip animates.
        /// </summary>
        private void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();
            if (controller.CurrentState == GUIController.GUIState.PowerUps)
            {
                UpdatePowerUpLevels();
            }
        }
        /// <summary>
        /// Level events pass changed true, so the pip for the new current level gets Animate set.
        /// </summary>
        private void OnBoostLevelChanged(PlayerPowerUp playerPowerUp)
        {
            UpdateBoost(true);
        }
        private void OnShieldLevelChanged(PlayerPowerUp playerPowerUp)
        {
            UpdateShield(true);
        }
        private void OnCoinMagnetLevelChanged(PlayerPowerUp playerPowerUp)
        {
            UpdateCoinMagnet(true);
        }
        private void OnFluxResistorLevelChanged(PlayerPowerUp playerPowerUp)
        {
            UpdateFluxResistor(true);
        }
        /// <summary>
        /// Refreshes both offers, since each one reads its price and details from ProductManager.
        /// </summary>
        private void OnProductsChange()
        {
            UpdateDoubleCoins();
            UpdateFusionPack();
        }
        /// <summary>
        /// Both dialog handlers unsubscribe both events, so each dialog's subscriptions are removed
        /// whichever way it closes. Only the exact "Yes!" label, matching the button passed in
        /// ShowMoreCoinsDialog, opens the bank.
        /// </summary>
        private void OnMoreCoinsClicked(string text)
        {
            DialogManager.ButtonClicked -= OnMoreCoinsClicked;
            DialogManager.Cancelled -= OnMoreCoinsCancelled;
            if (text=="Yes!")
            {
                Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Bank);
            }
        }
        private void OnMoreCoinsCancelled()
        {
            DialogManager.ButtonClicked -= OnMoreCoinsClicked;
            DialogManager.Cancelled -= OnMoreCoinsCancelled;
        }
        /// <summary>
        /// A null level means Boost is at its last level: the cost is blanked, the max-level text
        /// is shown and BoostMax is set. Otherwise the cost is formatted with group separators
        /// (1500 becomes "1,500" under an English culture) and the next level's description is
        /// shown.
        /// </summary>
        private void UpdateBoost(bool changed)
        {
            PowerUpLevel powerUpLevel = UpdatePowerUpLevel("Boost", ViewModel.Context.BoostLevels, changed);
            if (powerUpLevel == null)
            {
                ViewModel.Context.BoostCost = string.Empty;
                ViewModel.Context.BoostDescription = MaxLevelDescription;
                ViewModel.Context.BoostMax = true;
                return;
            }
            ViewModel.Context.BoostCost = string.Format("{0:N0}", powerUpLevel.Cost);
            ViewModel.Context.BoostDescription = powerUpLevel.Description;
            ViewModel.Context.BoostMax = false;
        }
        /// <summary>
        /// Same steps as UpdateBoost, writing the Shield fields.
        /// </summary>
        private void UpdateShield(bool changed)
        {
            PowerUpLevel powerUpLevel = UpdatePowerUpLevel("Shield", ViewModel.Context.ShieldLevels, changed);
            if (powerUpLevel == null)
            {
                ViewModel.Context.ShieldCost = string.Empty;
                ViewModel.Context.ShieldDescription = MaxLevelDescription;
                ViewModel.Context.ShieldMax = true;
                return;
            }
            ViewModel.Context.ShieldCost = string.Format("{0:N0}", powerUpLevel.Cost);
            ViewModel.Context.ShieldDescription = powerUpLevel.Description;
            ViewModel.Context.ShieldMax = false;
        }
        /// <summary>
        /// Same steps for the CoinMagnet fields.
        /// </summary>
        private void UpdateCoinMagnet(bool changed)
        {
            PowerUpLevel powerUpLevel = UpdatePowerUpLevel("CoinMagnet", ViewModel.Context.CoinMagnetLevels, changed);
            if (powerUpLevel == null)
            {
                ViewModel.Context.CoinMagnetCost = string.Empty;
                ViewModel.Context.CoinMagnetDescription = MaxLevelDescription;
                ViewModel.Context.CoinMagnetMax = true;
                return;
            }
            ViewModel.Context.CoinMagnetCost = string.Format("{0:N0}", powerUpLevel.Cost);
            ViewModel.Context.CoinMagnetDescription = powerUpLevel.Description;
            ViewModel.Context.CoinMagnetMax = false;
        }
        /// <summary>
        /// Same steps for the FluxResistor fields.
        /// </summary>
        private void UpdateFluxResistor(bool changed)
        {
            PowerUpLevel powerUpLevel = UpdatePowerUpLevel("FluxResistor", ViewModel.Context.FluxResistorLevels, changed);
            if (powerUpLevel == null)
            {
                ViewModel.Context.FluxResistorCost = string.Empty;
                ViewModel.Context.FluxResistorDescription = MaxLevelDescription;
                ViewModel.Context.FluxResistorMax = true;
                return;
            }
            ViewModel.Context.FluxResistorCost = string.Format("{0:N0}", powerUpLevel.Cost);
            ViewModel.Context.FluxResistorDescription = powerUpLevel.Description;
            ViewModel.Context.FluxResistorMax = false;
        }
        
        /// <summary>
        /// Returns true only when a level was added and paid for.
        /// </summary>
        private bool UpgradePowerUp(string powerUpId)
        {
            PowerUp powerUp = Singleton<PowerUpManager>.Instance.GetPowerUp(powerUpId);
            PlayerPowerUp playerPowerUp = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp(powerUpId);
            int currentLevel = playerPowerUp.CurrentLevel;
            // Below MaxLevel, the next level is Levels[currentLevel + 1]; at level 2, for example,
            // the check uses Levels[3].Cost. An unaffordable cost opens the buy-coins dialog and
            // returns false before anything changes.
            if (currentLevel < powerUp.MaxLevel)
            {
                PowerUpLevel powerUpLevel = powerUp.Levels[currentLevel + 1];
                if (!Singleton<AccountManager>.Instance.Account.CanAffordCoins(powerUpLevel.Cost))
                {
                    ShowMoreCoinsDialog(powerUpLevel.Cost);
                    return false;
                }
            }
            else
            {
                return false;
            }
            // The charge is read after AddLevel, so it comes from whatever GetPowerUpLevel reports
            // for the raised level rather than from the entry checked above.
            playerPowerUp.AddLevel();
            PowerUpLevel currentLevel2 = Singleton<PowerUpManager>.Instance.GetPowerUpLevel(powerUpId);
            Singleton<AccountManager>.Instance.Account.RemoveCoins(currentLevel2.Cost);
            return true;
        }

        /// <summary>
        /// Handlers are attached before the alert is shown. The required amount goes into the
        /// message as plain digits, without the N0 formatting used on the cost labels.
        /// </summary>
        private void ShowMoreCoinsDialog(int requiredCoins)
        {
            DialogManager.ButtonClicked += OnMoreCoinsClicked;
            DialogManager.Cancelled += OnMoreCoinsCancelled;
            DialogManager.ShowPictureAlert(PurchaseCoinsPicture, "Get More Coins?", "You need " + requiredCoins + " coins to get this power up! Would you like to buy some more?", "Yes!", "No"); 
        }

        /// <summary>
        /// Refreshes all four rows without animation.
        /// </summary>
        private void UpdatePowerUpLevels()
        {
            UpdateBoost(false);
            UpdateShield(false);
            UpdateCoinMagnet(false);
            UpdateFluxResistor(false);
        }

        /// <summary>
        /// Returns the next level to buy, or null when currentLevel is Levels.Length - 1 or more.
        /// It also rebuilds the row with one pip per level starting at index 1, so level 0 has no
        /// pip.
        /// </summary>
        private PowerUpLevel UpdatePowerUpLevel(string powerUpId, Collection<PowerUpLevelModel> collection, bool changed)
        {
            PowerUp powerUp = Singleton<PowerUpManager>.Instance.GetPowerUp(powerUpId);
            PlayerPowerUp playerPowerUp = Singleton<PowerUpManager>.Instance.GetPlayerPowerUp(powerUpId);
            int currentLevel = playerPowerUp.CurrentLevel;
            PowerUpLevel result = null;
            if (currentLevel < powerUp.Levels.Length - 1)
            {
                result = powerUp.Levels[currentLevel + 1];
            }
            // Clearing and re-adding means the row always holds Levels.Length - 1 pips. With 6
            // levels at level 2, for example: pips 1 and 2 are active (2 animating if changed),
            // pips 3 to 5 are inactive, and Levels[3] is returned. At level 0 every pip is
            // inactive.
            collection.Clear();
            for (int i = 1; i < powerUp.Levels.Length; i++)
            {
                if (i < playerPowerUp.CurrentLevel)
                {
                    collection.Add(new PowerUpLevelModel
                    {
                        Active = true
                    });
                }
                else if (i == playerPowerUp.CurrentLevel)
                {
                    collection.Add(new PowerUpLevelModel
                    {
                        Active = true,
                        Animate = changed
                    });
                }
                else
                {
                    collection.Add(new PowerUpLevelModel
                    {
                        Active = false
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Price and details come from the product record; the purchased flag comes from the
        /// player's Coins2x state, not from the product.
        /// </summary>
        private void UpdateDoubleCoins()
        {
            ViewModel.Context.DoubleCoinsDetails = Singleton<ProductManager>.Instance.DoubleCoinsProduct.Details;
            ViewModel.Context.DoubleCoinsPrice = Singleton<ProductManager>.Instance.DoubleCoinsProduct.Price;
            ViewModel.Context.DoubleCoinsPurchased = Singleton<PowerUpManager>.Instance.PlayerPowerUps.Coins2x;
        }
        /// <summary>
        /// Purchased here mirrors the account's UnlimitedPlays flag.
        /// </summary>
        private void UpdateFusionPack()
        {
            ViewModel.Context.FusionPackDetails = Singleton<ProductManager>.Instance.FusionPackProduct.Details;
            ViewModel.Context.FusionPackPrice = Singleton<ProductManager>.Instance.FusionPackProduct.Price;
            ViewModel.Context.FusionPackPurchased = Singleton<AccountManager>.Instance.Account.UnlimitedPlays;
        }
    }
}
