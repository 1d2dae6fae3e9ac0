/*
 * Feeds the account bar. Start subscribes to GUI state changes and to the Account's coin,
 * high-score and lives events, copies their current values into the view model's Root context and
 * sets visibility; later events push single values into that context. ToggleBank and ToggleLives
 * open the Bank state, or BankInGame once the game has started, then ask BankModel to scroll to
 * coins or lives; if either bank state is already showing, they go Back instead. ToggleStats does
 * the same with the Stats state.
 */
using UnityEngine;
using EZData;
using Valtatro.Dalsarex.GUI.BankUI;

namespace Valtatro.Dalsarex.GUI.AccountUI
{
    public class AccountModel : GUIModel, IAccountModel
    {
        public AccountViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;

            Account account = Singleton<AccountManager>.Instance.Account;
            account.OnCoinsChanged += OnCoinsChanged;
            account.OnHighScoreChanged += OnHighScoreChanged;
            account.OnLivesChanged += OnLivesChanged;

            // ViewModel must already be set here; AccountViewModel sets it in its Awake.
            ViewModel.Context.Coins = account.Coins;
            ViewModel.Context.HighScore = account.HighScore;
            ViewModel.Context.Lives = account.Lives;

            UpdateVisibility();
        }

        public void ToggleBank()
        {
            GUIController guiController = Singleton<GUIController>.Instance;

            // Checking both bank states lets the same button close the bank whether it was opened
            // in or out of a game.
            if (guiController.CurrentState == GUIController.GUIState.Bank || guiController.CurrentState == GUIController.GUIState.BankInGame)
            {
                guiController.Back();
            }
            else
            {
                if (Singleton<GameManager>.Instance.Game.Started)
                {
                    guiController.SetState(GUIController.GUIState.BankInGame);
                }
                else
                {
                    guiController.SetState(GUIController.GUIState.Bank);
                }

                // Invoke delays the scroll by 0.1 s, so it runs after the state change instead of
                // inside this call.
                Singleton<BankModel>.Instance.InvokeScrollToCoins(0.1f);
            }
        }

        public void ToggleLives()
        {
            GUIController guiController = Singleton<GUIController>.Instance;

            if (guiController.CurrentState == GUIController.GUIState.Bank || guiController.CurrentState == GUIController.GUIState.BankInGame)
            {
                guiController.Back();
            }
            else
            {
                if (Singleton<GameManager>.Instance.Game.Started)
                {
                    guiController.SetState(GUIController.GUIState.BankInGame);
                }
                else
                {
                    guiController.SetState(GUIController.GUIState.Bank);
                }

                Singleton<BankModel>.Instance.InvokeScrollToLives(0.1f);
            }
        }

        public void ToggleStats()
        {
            GUIController guiController = Singleton<GUIController>.Instance;

            if (guiController.CurrentState == GUIController.GUIState.Stats)
            {
                guiController.Back();
            }
            else
            {
                guiController.SetState(GUIController.GUIState.Stats);
            }
        }

        void OnGUIStateChanged(GUIController controller)
        {
            UpdateVisibility();
        }

        void OnCoinsChanged(Account account)
        {
            ViewModel.Context.Coins = account.Coins;
        }

        void OnLivesChanged(Account account)
        {
            ViewModel.Context.Lives = account.Lives;
        }

        void OnHighScoreChanged(Account account)
        {
            ViewModel.Context.HighScore = account.HighScore;
        }

        void UpdateVisibility()
        {
            GUIController guiController = Singleton<GUIController>.Instance;

            // The bar is hidden in Game, Countdown and None, and shown in every other state.
            if (guiController.CurrentState == GUIController.GUIState.Game || guiController.CurrentState == GUIController.GUIState.Countdown || guiController.CurrentState == GUIController.GUIState.None)
            {
                ViewModel.Hide();
            }
            else
            {
                ViewModel.Show();
            }
        }
    }
}
