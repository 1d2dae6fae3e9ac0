/*
 * Data context behind the power-ups screen. For each of the four power-ups it holds bindable cost,
 * description, max-reached and expanded values plus a collection of level pips. For the two store
 * offers it holds price, details and purchased flags. PowerUpsModel writes all of these; nothing
 * in this class computes them. Command methods such as UpgradeBoost or BuyCoins2x forward to the
 * IPowerUpsModel given to the constructor, while the Select methods only flip an expanded flag
 * locally. Each plain property reads and writes through the Property object that its matching
 * getter exposes.
 */
using EZData;
using Valtatro.Dalsarex.GUI.PowerUpsUI;
using System;
namespace Valtatro.Dalsarex.GUI.PowerUpsUI
{
    public class Root : GUIRoot
    {
        /// <summary>
        /// Only Boost has an explicit value, so by C# rules CoinMagnet is 3, Shield 4 and
        /// FluxResistor 5.
        /// </summary>
        private enum Type
        {
            Boost = 2,
            CoinMagnet,
            Shield,
            FluxResistor
        }
        /// <summary>
        /// Receiver of every command method. PowerUpsViewModel passes its PowerUpsModel here, and
        /// the field is assigned only in the constructor.
        /// </summary>
        private IPowerUpsModel model;
        /// <summary>
        /// Boost state: an expanded flag toggled by SelectBoost, cost text, description text and a
        /// max-level flag. PowerUpsModel.UpdateBoost writes all of them except the expanded flag.
        /// </summary>
        private readonly Property<bool> _privateBoostExpandedProperty = new Property<bool>();
        private readonly Property<string> _privateBoostCostProperty = new Property<string>();
        private readonly Property<string> _privateBoostDescriptionProperty = new Property<string>();
        private readonly Property<bool> _privateBoostMaxProperty = new Property<bool>();
        /// <summary>
        /// Level pips for Boost. The instance is created once, and PowerUpsModel clears and refills
        /// it rather than replacing it, so anything holding this collection sees each refill.
        /// </summary>
        private readonly Collection<PowerUpLevelModel> _privateBoostLevels = new Collection<PowerUpLevelModel>(false);
        /// <summary>
        /// Same layout for Shield, CoinMagnet and FluxResistor, filled by their own Update methods.
        /// </summary>
        private readonly Property<string> _privateShieldCostProperty = new Property<string>();
        private readonly Property<string> _privateShieldDescriptionProperty = new Property<string>();
        private readonly Property<bool> _privateShieldMaxProperty = new Property<bool>();
        private readonly Collection<PowerUpLevelModel> _privateShieldLevels = new Collection<PowerUpLevelModel>(false);
        private readonly Property<bool> _privateShieldExpandedProperty = new Property<bool>();
        private readonly Property<string> _privateCoinMagnetCostProperty = new Property<string>();
        private readonly Property<string> _privateCoinMagnetDescriptionProperty = new Property<string>();
        private readonly Property<bool> _privateCoinMagnetMaxProperty = new Property<bool>();
        private readonly Collection<PowerUpLevelModel> _privateCoinMagnetLevels = new Collection<PowerUpLevelModel>(false);
        private readonly Property<bool> _privateCoinMagnetExpandedProperty = new Property<bool>();
        private readonly Property<string> _privateFluxResistorCostProperty = new Property<string>();
        private readonly Property<string> _privateFluxResistorDescriptionProperty = new Property<string>();
        private readonly Property<bool> _privateFluxResistorMaxProperty = new Property<bool>();
        private readonly Collection<PowerUpLevelModel> _privateFluxResistorLevels = new Collection<PowerUpLevelModel>(false);
        private readonly Property<bool> _privateFluxResistorExpandedProperty = new Property<bool>();
        /// <summary>
        /// Double coins offer: price and details copied from ProductManager's DoubleCoinsProduct,
        /// purchased copied from PlayerPowerUps.Coins2x.
        /// </summary>
        private readonly Property<string> _privateDoubleCoinsPriceProperty = new Property<string>();
        private readonly Property<string> _privateDoubleCoinsDetailsProperty = new Property<string>();
        private readonly Property<bool> _privateDoubleCoinsPurchasedProperty = new Property<bool>();
        /// <summary>
        /// Fusion pack offer: price and details from FusionPackProduct, purchased from the
        /// account's UnlimitedPlays.
        /// </summary>
        private readonly Property<string> _privateFusionPackPriceProperty = new Property<string>();
        private readonly Property<string> _privateFusionPackDetailsProperty = new Property<string>();
        private readonly Property<bool> _privateFusionPackPurchasedProperty = new Property<bool>();
        /// <summary>
        /// The model must be non-null before any command method runs, since each one calls it
        /// without checking.
        /// </summary>
        public Root(IPowerUpsModel model)
        {
            this.model = model;
        }
        /// <summary>
        /// Exposes the readonly Boost collection. PowerUpsModel passes it to UpdatePowerUpLevel,
        /// which clears it and adds Levels.Length - 1 pips.
        /// </summary>
        public Collection<PowerUpLevelModel> BoostLevels
        {
            get
            {
                return this._privateBoostLevels;
            }
        }
        /// <summary>
        /// Shield pips, rebuilt by UpdateShield through UpdatePowerUpLevel.
        /// </summary>
        public Collection<PowerUpLevelModel> ShieldLevels
        {
            get
            {
                return this._privateShieldLevels;
            }
        }
        /// <summary>
        /// CoinMagnet pips, rebuilt by UpdateCoinMagnet.
        /// </summary>
        public Collection<PowerUpLevelModel> CoinMagnetLevels
        {
            get
            {
                return this._privateCoinMagnetLevels;
            }
        }
        /// <summary>
        /// FluxResistor pips, rebuilt by UpdateFluxResistor.
        /// </summary>
        public Collection<PowerUpLevelModel> FluxResistorLevels
        {
            get
            {
                return this._privateFluxResistorLevels;
            }
        }
        /// <summary>
        /// The Property object itself, for binding; the BoostExpanded wrapper below stores into
        /// this same object.
        /// </summary>
        public Property<bool> BoostExpandedProperty
        {
            get
            {
                return this._privateBoostExpandedProperty;
            }
        }
        /// <summary>
        /// Set true by PowerUpsModel.Start and flipped by SelectBoost; no other shown code writes
        /// it.
        /// </summary>
        public bool BoostExpanded
        {
            get
            {
                return this.BoostExpandedProperty.GetValue();
            }
            set
            {
                this.BoostExpandedProperty.SetValue(value);
            }
        }
        public Property<string> BoostCostProperty
        {
            get
            {
                return this._privateBoostCostProperty;
            }
        }
        /// <summary>
        /// Formatted next-level cost such as "1,500", or empty once Boost is at max level.
        /// </summary>
        public string BoostCost
        {
            get
            {
                return this.BoostCostProperty.GetValue();
            }
            set
            {
                this.BoostCostProperty.SetValue(value);
            }
        }
        public Property<string> BoostDescriptionProperty
        {
            get
            {
                return this._privateBoostDescriptionProperty;
            }
        }
        /// <summary>
        /// The next level's description, or "Max level reached." at max.
        /// </summary>
        public string BoostDescription
        {
            get
            {
                return this.BoostDescriptionProperty.GetValue();
            }
            set
            {
                this.BoostDescriptionProperty.SetValue(value);
            }
        }
        public Property<bool> BoostMaxProperty
        {
            get
            {
                return this._privateBoostMaxProperty;
            }
        }
        /// <summary>
        /// True only while UpdatePowerUpLevel returns no next level for Boost.
        /// </summary>
        public bool BoostMax
        {
            get
            {
                return this.BoostMaxProperty.GetValue();
            }
            set
            {
                this.BoostMaxProperty.SetValue(value);
            }
        }
        public Property<string> ShieldCostProperty
        {
            get
            {
                return this._privateShieldCostProperty;
            }
        }
        /// <summary>
        /// Shield cost text, with the same format and empty-at-max rule as BoostCost.
        /// </summary>
        public string ShieldCost
        {
            get
            {
                return this.ShieldCostProperty.GetValue();
            }
            set
            {
                this.ShieldCostProperty.SetValue(value);
            }
        }
        public Property<string> ShieldDescriptionProperty
        {
            get
            {
                return this._privateShieldDescriptionProperty;
            }
        }
        /// <summary>
        /// Shield's next-level description, or the max-level text.
        /// </summary>
        public string ShieldDescription
        {
            get
            {
                return this.ShieldDescriptionProperty.GetValue();
            }
            set
            {
                this.ShieldDescriptionProperty.SetValue(value);
            }
        }
        public Property<bool> ShieldMaxProperty
        {
            get
            {
                return this._privateShieldMaxProperty;
            }
        }
        /// <summary>
        /// True once Shield has no next level to buy.
        /// </summary>
        public bool ShieldMax
        {
            get
            {
                return this.ShieldMaxProperty.GetValue();
            }
            set
            {
                this.ShieldMaxProperty.SetValue(value);
            }
        }
        public Property<bool> ShieldExpandedProperty
        {
            get
            {
                return this._privateShieldExpandedProperty;
            }
        }
        /// <summary>
        /// Starts true from PowerUpsModel.Start; flipped by SelectShield.
        /// </summary>
        public bool ShieldExpanded
        {
            get
            {
                return this.ShieldExpandedProperty.GetValue();
            }
            set
            {
                this.ShieldExpandedProperty.SetValue(value);
            }
        }
        public Property<string> CoinMagnetCostProperty
        {
            get
            {
                return this._privateCoinMagnetCostProperty;
            }
        }
        /// <summary>
        /// CoinMagnet cost text, empty at max level.
        /// </summary>
        public string CoinMagnetCost
        {
            get
            {
                return this.CoinMagnetCostProperty.GetValue();
            }
            set
            {
                this.CoinMagnetCostProperty.SetValue(value);
            }
        }
        public Property<string> CoinMagnetDescriptionProperty
        {
            get
            {
                return this._privateCoinMagnetDescriptionProperty;
            }
        }
        /// <summary>
        /// CoinMagnet's next-level description, or the max-level text.
        /// </summary>
        public string CoinMagnetDescription
        {
            get
            {
                return this.CoinMagnetDescriptionProperty.GetValue();
            }
            set
            {
                this.CoinMagnetDescriptionProperty.SetValue(value);
            }
        }
        public Property<bool> CoinMagnetMaxProperty
        {
            get
            {
                return this._privateCoinMagnetMaxProperty;
            }
        }
        /// <summary>
        /// True once CoinMagnet has no next level.
        /// </summary>
        public bool CoinMagnetMax
        {
            get
            {
                return this.CoinMagnetMaxProperty.GetValue();
            }
            set
            {
                this.CoinMagnetMaxProperty.SetValue(value);
            }
        }
        public Property<bool> CoinMagnetExpandedProperty
        {
            get
            {
                return this._privateCoinMagnetExpandedProperty;
            }
        }
        /// <summary>
        /// Starts true; flipped by SelectCoinMagnet.
        /// </summary>
        public bool CoinMagnetExpanded
        {
            get
            {
                return this.CoinMagnetExpandedProperty.GetValue();
            }
            set
            {
                this.CoinMagnetExpandedProperty.SetValue(value);
            }
        }
        public Property<string> FluxResistorCostProperty
        {
            get
            {
                return this._privateFluxResistorCostProperty;
            }
        }
        /// <summary>
        /// FluxResistor cost text, empty at max level.
        /// </summary>
        public string FluxResistorCost
        {
            get
            {
                return this.FluxResistorCostProperty.GetValue();
            }
            set
            {
                this.FluxResistorCostProperty.SetValue(value);
            }
        }
        public Property<string> FluxResistorDescriptionProperty
        {
            get
            {
                return this._privateFluxResistorDescriptionProperty;
            }
        }
        /// <summary>
        /// FluxResistor's next-level description, or the max-level text.
        /// </summary>
        public string FluxResistorDescription
        {
            get
            {
                return this.FluxResistorDescriptionProperty.GetValue();
            }
            set
            {
                this.FluxResistorDescriptionProperty.SetValue(value);
            }
        }
        public Property<bool> FluxResistorMaxProperty
        {
            get
            {
                return this._privateFluxResistorMaxProperty;
            }
        }
        /// <summary>
        /// True once FluxResistor has no next level.
        /// </summary>
        public bool FluxResistorMax
        {
            get
            {
                return this.FluxResistorMaxProperty.GetValue();
            }
            set
            {
                this.FluxResistorMaxProperty.SetValue(value);
            }
        }
        public Property<bool> FluxResistorExpandedProperty
        {
            get
            {
                return this._privateFluxResistorExpandedProperty;
            }
        }
        /// <summary>
        /// Starts true; flipped by SelectFluxResistor.
        /// </summary>
        public bool FluxResistorExpanded
        {
            get
            {
                return this.FluxResistorExpandedProperty.GetValue();
            }
            set
            {
                this.FluxResistorExpandedProperty.SetValue(value);
            }
        }
        public Property<string> DoubleCoinsPriceProperty
        {
            get
            {
                return this._privateDoubleCoinsPriceProperty;
            }
        }
        /// <summary>
        /// Price string taken as-is from DoubleCoinsProduct.Price; no formatting is applied here or
        /// in PowerUpsModel.
        /// </summary>
        public string DoubleCoinsPrice
        {
            get
            {
                return this.DoubleCoinsPriceProperty.GetValue();
            }
            set
            {
                this.DoubleCoinsPriceProperty.SetValue(value);
            }
        }
        public Property<string> DoubleCoinsDetailsProperty
        {
            get
            {
                return this._privateDoubleCoinsDetailsProperty;
            }
        }
        /// <summary>
        /// Details text copied from DoubleCoinsProduct by UpdateDoubleCoins.
        /// </summary>
        public string DoubleCoinsDetails
        {
            get
            {
                return this.DoubleCoinsDetailsProperty.GetValue();
            }
            set
            {
                this.DoubleCoinsDetailsProperty.SetValue(value);
            }
        }
        public Property<bool> DoubleCoinsPurchasedProperty
        {
            get
            {
                return this._privateDoubleCoinsPurchasedProperty;
            }
        }
        /// <summary>
        /// Mirrors PlayerPowerUps.Coins2x; refreshed on OnCoins2xChanged and OnProductsChange.
        /// </summary>
        public bool DoubleCoinsPurchased
        {
            get
            {
                return this.DoubleCoinsPurchasedProperty.GetValue();
            }
            set
            {
                this.DoubleCoinsPurchasedProperty.SetValue(value);
            }
        }
        public Property<string> FusionPackPriceProperty
        {
            get
            {
                return this._privateFusionPackPriceProperty;
            }
        }
        /// <summary>
        /// Price string copied unchanged from FusionPackProduct.Price.
        /// </summary>
        public string FusionPackPrice
        {
            get
            {
                return this.FusionPackPriceProperty.GetValue();
            }
            set
            {
                this.FusionPackPriceProperty.SetValue(value);
            }
        }
        public Property<string> FusionPackDetailsProperty
        {
            get
            {
                return this._privateFusionPackDetailsProperty;
            }
        }
        /// <summary>
        /// Details text copied from FusionPackProduct by UpdateFusionPack.
        /// </summary>
        public string FusionPackDetails
        {
            get
            {
                return this.FusionPackDetailsProperty.GetValue();
            }
            set
            {
                this.FusionPackDetailsProperty.SetValue(value);
            }
        }
        public Property<bool> FusionPackPurchasedProperty
        {
            get
            {
                return this._privateFusionPackPurchasedProperty;
            }
        }
        /// <summary>
        /// Mirrors Account.UnlimitedPlays; refreshed on OnUnlimitedPlaysChanged and
        /// OnProductsChange.
        /// </summary>
        public bool FusionPackPurchased
        {
            get
            {
                return this.FusionPackPurchasedProperty.GetValue();
            }
            set
            {
                this.FusionPackPurchasedProperty.SetValue(value);
            }
        }
        /// <summary>
        /// The commands below only forward to the model, which holds the navigation, purchase and
        /// upgrade logic; PowerUpsModel.Back asks GUIController to go back.
        /// </summary>
        public void Back()
        {
            this.model.Back();
        }
        /// <summary>
        /// The model switches the GUI to the Bank state.
        /// </summary>
        public void ShowBank()
        {
            this.model.ShowBank();
        }
        /// <summary>
        /// Starts the double coins purchase through ProductManager; the purchased flag here changes
        /// only when the model later refreshes it.
        /// </summary>
        public void BuyCoins2x()
        {
            this.model.BuyCoins2x();
        }
        /// <summary>
        /// Same for the fusion pack offer.
        /// </summary>
        public void BuyFusionPack()
        {
            this.model.BuyFusionPack();
        }
        /// <summary>
        /// The model plays the upgrade sound only if the level was actually bought; otherwise it
        /// may open the buy-coins dialog.
        /// </summary>
        public void UpgradeBoost()
        {
            this.model.UpgradeBoost();
        }
        /// <summary>
        /// Same flow for Shield.
        /// </summary>
        public void UpgradeShield()
        {
            this.model.UpgradeShield();
        }
        /// <summary>
        /// Same flow for CoinMagnet.
        /// </summary>
        public void UpgradeCoinMagnet()
        {
            this.model.UpgradeCoinMagnet();
        }
        /// <summary>
        /// Same flow for FluxResistor.
        /// </summary>
        public void UpgradeFluxResistor()
        {
            this.model.UpgradeFluxResistor();
        }
        /// <summary>
        /// Toggles locally without the model. Since Start sets every expanded flag true, the first
        /// call collapses the Boost section.
        /// </summary>
        public void SelectBoost()
        {
            this.BoostExpanded = !this.BoostExpanded;
        }
        /// <summary>
        /// Same toggle for the CoinMagnet section.
        /// </summary>
        public void SelectCoinMagnet()
        {
            this.CoinMagnetExpanded = !this.CoinMagnetExpanded;
        }
        /// <summary>
        /// Same toggle for the FluxResistor section.
        /// </summary>
        public void SelectFluxResistor()
        {
            this.FluxResistorExpanded = !this.FluxResistorExpanded;
        }
        /// <summary>
        /// Same toggle for the Shield section.
        /// </summary>
        public void SelectShield()
        {
            this.ShieldExpanded = !this.ShieldExpanded;
        }
    }
}
