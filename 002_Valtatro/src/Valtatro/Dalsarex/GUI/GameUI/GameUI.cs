/*
 * Drives the in-game HUD. GameViewModel wraps a GameModel in a Root binding context and gives it
 * to the view. GameModel.Start subscribes to GUI, action, tutorial, achievement and player events
 * and copies their values into Root's bindable properties; notifications pass only while this view
 * model is current. Coin gains are sent as deltas to a pool of CoinCounter widgets. Root forwards
 * view commands back to the model through IHudModel. GameViewModel.Awake must assign
 * Model.ViewModel before GameModel.Awake runs, because the model's setup reads ViewModel.Context
 * and ViewModel.View.
 */
using System;
using Valtatro.Dalsarex.GUI;
using EZData;
using UnityEngine;
using GameUI = Valtatro.Dalsarex.GUI.GameUI;

// Game view model
public class GameViewModel : GUIViewModel
{
    /// <summary>
    /// Must be set before Awake, which hands it to Root and gives it its back-reference.
    /// </summary>
    public GameUI.GameModel Model;
    public new GameUI.Root Context
    {
        // The cast holds because Awake stores a Root in context.
        get { return (GameUI.Root) context; }
    }

    void Awake()
    {
        state = GUIController.GUIState.Game;
        context = new GameUI.Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }
}

namespace Valtatro.Dalsarex.GUI.GameUI
{
    public class GameModel : GUIModel, IHudModel
    {
        public float ScoreUpdateInterval = .25f;
        private NotificationController notificationController;
        private float scoreUpdateTime = 0f;
        /// <summary>
        /// Last coin total seen, so each change can be turned into a delta.
        /// </summary>
        private int previousCoins = 0;
        private CoinCounter[] coinCounters;
        /// <summary>
        /// Counter currently receiving coins; null when there is none or after a reset.
        /// </summary>
        private CoinCounter coinCounter;
        /// <summary>
        /// Number of boost slot entries created at start and refreshed by UpdateBoostSlots.
        /// </summary>
        private const int BoostSlots = 4;

        public GameViewModel ViewModel { get; set; }

        public void Awake()
        {
            InitializeBoostSlots();
            InitializeCoins2x();
            InitializeCoinCounters();
        }
        
        public void Start()
        {
            notificationController = ViewModel.View.GetComponentInChildren<NotificationController>();
            
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            Singleton<ActionManager>.Instance.OnActionPerformed += OnActionPerformed;
            Singleton<TutorialManager>.Instance.OnTutorialStepChanged += OnTutorialStepChanged;
            Singleton<AchievementManager>.Instance.PlayerAchievements.OnAchievementProgress += OnAchievementProgress;
            Singleton<AchievementManager>.Instance.PlayerAchievements.OnAchievementComplete += OnAchievementComplete;

            PlayerState player = Singleton<GameManager>.Instance.Player;
            player.OnCoinsChanged += OnCoinsChanged;
            player.OnCoins2xChanged += OnCoins2xChanged;
            player.Boost.OnCanistersChanged += OnBoostCanistersChanged;
            Singleton<GameManager>.Instance.Player.Shield.OnHitsChanged += OnShieldHitsChanged;
            Singleton<GameManager>.Instance.Player.Shield.OnActiveChanged += OnShieldActiveChanged;
            Singleton<GameManager>.Instance.Player.FluxResistor.OnAvailableChanged += OnFluxResistorAvailableChanged;
            Singleton<GameManager>.Instance.Player.FluxResistor.OnActiveChanged += OnFluxResistorActiveChanged;
            Singleton<GameManager>.Instance.Player.FluxResistor.OnAmountChanged += OnFluxResistorAmountChanged;

            // Sets visibility once for the current GUI state; later changes arrive through
            // OnGUIStateChanged.
            ViewModel.UpdateVisibility();
        }

        public void Update()
        {
            UpdateScore();

            // The back button pauses only while this HUD is the current view.
            if (ViewModel.IsCurrent && AndroidBackButton.Pressed)
            {
                Pause();
            }
        }

        public void Pause()
        {
            // The game is paused before the GUI switches to the Paused state; Root.Pause reaches
            // here through IHudModel.
            Singleton<GameManager>.Instance.Game.Pause();
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Paused);
        }

        public void ToggleFluxResistor()
        {
            FluxResistorState flux = Singleton<GameManager>.Instance.Player.FluxResistor;
            // Toggling is ignored while the resistor is unavailable.
            if (!flux.Available)
            {
                return;
            }

            Singleton<GameManager>.Instance.Player.FluxResistor.ToggleActive();
        }

        #region Handlers

        private void OnCoinsChanged(PlayerState state)
        {
            int coins = state.Coins;
            // Example: previous 10 and new 13 give a delta of 3 for the counter. When the total
            // drops to 0, the counters are reset instead of receiving a negative delta.
            int delta = coins - previousCoins;
            previousCoins = coins;
            ViewModel.Context.Coins = coins;

            if (coins > 0) 
            {
                UpdateCoinCounter(delta);
            }
            else
            {
                ResetCoinCounters();
            }
        }

        private void OnCoins2xChanged(PlayerState state)
        {
            ViewModel.Context.HasCoins2x = state.HasCoins2x;
        }

        private void OnBoostCanistersChanged(BoostState state)
        {
            UpdateBoostSlots(state);
        }
        
        private void OnShieldHitsChanged(ShieldState state)
        {
            ViewModel.Context.ShieldAmount = state.Amount;
        }
        
        private void OnShieldActiveChanged(ShieldState state)
        {
            ViewModel.Context.ShieldActive = state.Active;
        }

        private void OnFluxResistorAvailableChanged(FluxResistorState state)
        {
            ViewModel.Context.FluxResistorAvailable = state.Available;
        }

        private void OnFluxResistorActiveChanged(FluxResistorState state)
        {
            ViewModel.Context.FluxResistorActive = state.Active;
        }
        
        private void OnFluxResistorAmountChanged(FluxResistorState state)
        {
            ViewModel.Context.FluxResistorAmount = state.Amount;
        }
        
        private void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();
        }
        
        private void OnActionPerformed(Action action)
        {
            // Notifications are dropped, not queued, while another view is current.
            if (!ViewModel.IsCurrent)
            {
                return;
            }
            
            notificationController.AddNotification(action.Notification);
        }
        
        private void OnTutorialStepChanged(Notification n)
        {
            if (!ViewModel.IsCurrent)
            {
                return;
            }
            
            notificationController.AddNotification(n);
        }
        
        private void OnAchievementProgress(PlayerAchievement achievement)
        {
            if (!ViewModel.IsCurrent)
            {
                return;
            }
            
            // Progress notifications appear only for achievements flagged for it; completion
            // notifications always appear.
            if (!achievement.ShowProgressNotification)
            {
                return;
            }
            
            notificationController.AddNotification(achievement.Notification);
        }
        
        private void OnAchievementComplete(PlayerAchievement achievement)
        {
            if (!ViewModel.IsCurrent)
            {
                return;
            }
            
            notificationController.AddNotification(achievement.Notification);
        }

        #endregion Handlers

        #region View

        private void UpdateScore()
        {
            // Real time keeps the throttle running even when the time scale is zero. Example: with
            // an interval of 0.25 and the last push at 5.0, frames at 5.1 and 5.2 skip and a frame
            // at 5.26 pushes the score.
            float now = Time.realtimeSinceStartup;
            if (now - scoreUpdateTime > ScoreUpdateInterval)
            {
                ViewModel.Context.Score = Singleton<GameManager>.Instance.Player.Score;
                scoreUpdateTime = now;
            }
        }

        private void UpdateCoinCounter(int coins)
        {
            // Non-positive deltas never start or feed a counter.
            if (coins <= 0)
            {
                return;
            }

            // Activate new coin counter if none is active or the current one
            // is about to expire.
            if (coinCounter == null || coinCounter.TimingOut || !coinCounter.Active)
            {
                // Null when all counters are busy; these coins are then not shown, and the next
                // gain tries again.
                coinCounter = GetInactiveCoinCounter();

                // Activate the counter if there is any inactive.
                if (coinCounter != null)
                {
                    coinCounter.Activate();
                }
            }

            // Update counter if there is one active.
            if (coinCounter != null)
            {
                coinCounter.AddCoins(coins);
            }
        }

        private void InitializeCoinCounters()
        {
            // Without includeInactive this finds only counters active right now; they are then all
            // deactivated so they start hidden.
            coinCounters = ViewModel.View.GetComponentsInChildren<CoinCounter>();
            ResetCoinCounters();
        }

        private void ResetCoinCounters()
        {
            foreach (CoinCounter counter in coinCounters)
            {
                counter.Deactivate();
            }
            // Cleared so the next coin gain picks a fresh counter.
            coinCounter = null;
        }

        private void InitializeCoins2x()
        {
            // Initial 2x state comes from the power-up manager; later changes come through
            // OnCoins2xChanged.
            ViewModel.Context.HasCoins2x = Singleton<PowerUpManager>.Instance.PlayerPowerUps.Coins2x;
        }

        private void InitializeBoostSlots()
        {
            for (int i = 0; i < BoostSlots; i++)
            {
                // UpdateBoostSlots reads these by index, so the list must hold BoostSlots entries.
                ViewModel.Context.BoostSlotList.Add(new BoostSlotModel());
            }
        }

        private CoinCounter GetInactiveCoinCounter()
        {
            foreach (CoinCounter counter in coinCounters)
            {
                if (!counter.Active)
                {
                    return counter;
                }
            }
            return null;
        }

        private void UpdateBoostSlots(BoostState state)
        {
            for (int i = 0; i < BoostSlots; i++)
            {
                BoostSlotModel boostSlot = ViewModel.Context.BoostSlotList.GetItem(i);
                // Example: with Level.Slots 2 and 1 canister, slot 0 is unlocked and full, slot 1
                // is unlocked and empty, and slots 2 and 3 are locked and empty.
                boostSlot.Locked = i >= state.Level.Slots;
                boostSlot.Full = i < state.Canisters;
            }
        }

        #endregion View
    }

    /// <summary>
    /// Bindable full/locked flags for one boost slot; the plain properties read and write the
    /// Property objects the view binds to.
    /// </summary>
    public class BoostSlotModel : Context
    {
        Property<bool> _privateFullProperty = new Property<bool>();
        public Property<bool> FullProperty
        {
            get { return _privateFullProperty; }
        }
        public bool Full
        {
            get { return FullProperty.GetValue(); }
            set { FullProperty.SetValue(value); }
        }

        Property<bool> _privateLockedProperty = new Property<bool>();
        public Property<bool> LockedProperty
        {
            get { return _privateLockedProperty; }
        }
        public bool Locked
        {
            get { return LockedProperty.GetValue(); }
            set { LockedProperty.SetValue(value); }
        }
    }

	/// <summary>
	/// Binding context for the HUD. Each value has a Property the view binds to and a plain wrapper
	/// that reads or writes it.
	/// </summary>
	public class Root : GUIRoot
    {
        private IHudModel model;
        
        Property<int> _privateScoreProperty = new Property<int>();
        public Property<int> ScoreProperty
        {
            get { return _privateScoreProperty; }
        }
        public int Score
        {
            get { return ScoreProperty.GetValue(); }
            set { ScoreProperty.SetValue(value); }
        }

        Property<int> _privateCoinsProperty = new Property<int>();
        public Property<int> CoinsProperty
        {
            get { return _privateCoinsProperty; }
        }
        public int Coins
        {
            get { return CoinsProperty.GetValue(); }
            set { CoinsProperty.SetValue(value); }
        }
        
        Collection<BoostSlotModel> _privateBoostSlotList = new Collection<BoostSlotModel>(false);
        public Collection<BoostSlotModel> BoostSlotList
        {
            get { return _privateBoostSlotList; }
        }

        Property<float> _privatePursuitDistanceProperty = new Property<float>();
        public Property<float> PursuitDistanceProperty
        {
            get { return _privatePursuitDistanceProperty; }
        }
        public float PursuitDistance
        {
            get { return PursuitDistanceProperty.GetValue(); }
            set { PursuitDistanceProperty.SetValue(value); }
        }

        Property<bool> _privateShieldActiveProperty = new Property<bool>();
        public Property<bool> ShieldActiveProperty
        {
            get { return _privateShieldActiveProperty; }
        }
        public bool ShieldActive
        {
            get { return ShieldActiveProperty.GetValue(); }
            set { ShieldActiveProperty.SetValue(value); }
        }

        Property<float> _privateShieldAmountProperty = new Property<float>();
        public Property<float> ShieldAmountProperty
        {
            get { return _privateShieldAmountProperty; }
        }
        public float ShieldAmount
        {
            get { return ShieldAmountProperty.GetValue(); }
            set { ShieldAmountProperty.SetValue(value); }
        }

        Property<bool> _privateHasCoins2xProperty = new Property<bool>();
        public Property<bool> HasCoins2xProperty
        {
            get { return _privateHasCoins2xProperty; }
        }
        public bool HasCoins2x
        {
            get { return HasCoins2xProperty.GetValue(); }
            set { HasCoins2xProperty.SetValue(value); }
        }

        Property<bool> _privateFluxResistorAvailableProperty = new Property<bool>();
        public Property<bool> FluxResistorAvailableProperty
        {
            get { return _privateFluxResistorAvailableProperty; }
        }
        public bool FluxResistorAvailable
        {
            get { return FluxResistorAvailableProperty.GetValue(); }
            set { FluxResistorAvailableProperty.SetValue(value); }
        }

        Property<bool> _privateFluxResistorActiveProperty = new Property<bool>();
        public Property<bool> FluxResistorActiveProperty
        {
            get { return _privateFluxResistorActiveProperty; }
        }
        public bool FluxResistorActive
        {
            get { return FluxResistorActiveProperty.GetValue(); }
            set { FluxResistorActiveProperty.SetValue(value); }
        }

        Property<float> _privateFluxResistorAmountProperty = new Property<float>();
        public Property<float> FluxResistorAmountProperty
        {
            get { return _privateFluxResistorAmountProperty; }
        }
        public float FluxResistorAmount
        {
            get { return FluxResistorAmountProperty.GetValue(); }
            set { FluxResistorAmountProperty.SetValue(value); }
        }

        /// <summary>
        /// Model that receives the view's commands.
        /// </summary>
        public Root(IHudModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// Called from the view; forwards to GameModel.Pause through IHudModel.
        /// </summary>
        public void Pause()
        {
            model.Pause();
        }

        public void ToggleFluxResistor()
        {
            model.ToggleFluxResistor();
        }
    }
}
