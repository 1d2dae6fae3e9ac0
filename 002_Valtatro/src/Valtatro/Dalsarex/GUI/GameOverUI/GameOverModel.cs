/*
 * Drives the game-over screen. Start subscribes to GUI state changes; on each change visibility is
 * refreshed, entering the Game state clears valuesSet, and the first change on which this screen
 * is current banks the run's score and coins into the account and fills the view model context.
 * That context gets the score, coins, a random tip and one entry per visible achievement, and the
 * achievement animation starts 0.3 seconds later. Buttons go to the title, the power-ups screen or
 * a new game. PlayAgain may instead schedule a store prompt or open a cooldown dialog whose
 * handlers unsubscribe themselves on either outcome.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Valtatro.Dalsarex.GUI.AchievementsUI;

namespace Valtatro.Dalsarex.GUI.GameOverUI
{
	public class GameOverModel : GUIModel, IGameOverModel
	{
    public GameObject CooldownDialog;
    public string[] Tips;
    
		public GameOverViewModel ViewModel { get; set; }
    
    /// <summary>
    /// Accepts only letters, digits, spaces and the symbols _ . , - &amp; ' ; an empty description
    /// also matches because of the * quantifier.
    /// </summary>
    private Regex normalRegex = new Regex("^[A-Za-z0-9 _\\.\\,\\-\\&\\']*$");

    // Set once a run's values are banked; a new run (the Game state) clears it.
    private bool valuesSet;

    //--------------------------------------------------------------------------
    
    void Start ()
    {
      Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
      ViewModel.UpdateVisibility();
    }

		void Update ()
		{
			// The Android back button behaves like Home and stops the game.
			if (AndroidBackButton.Pressed) ShowTitle();
		}

    //--------------------------------------------------------------------------

    public void PlayAgain ()
    {
      // The store prompt is checked before the cooldown, so when both apply the player goes to the
      // title without seeing the cooldown dialog.
      if (Singleton<GameManager>.Instance.Game.ShowStorePrompt)
      {
        Singleton<AccountManager>.Instance.Account.ScheduleStorePrompt();
        ShowTitle();
        return;
      }

      if (Singleton<GameManager>.Instance.Game.CoolingDown)
      {
        ShowCoolingDownDialog();
        return;
      }

      Singleton<GameManager>.Instance.Game.Start();
      Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Game);
    }

    public void Home ()
    {
      ShowTitle();
    }
    
    public void ShowTitle ()
    {
      Singleton<GameManager>.Instance.Game.Stop();
      Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Title);
    }

		public void ShowPowerUps ()
		{
			Singleton<GameManager>.Instance.Game.Stop();
			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.PowerUps);
		}

    //--------------------------------------------------------------------------

    private void OnGUIStateChanged (GUIController controller)
    {
      ViewModel.UpdateVisibility();

      if (controller.CurrentState == GUIController.GUIState.Game)
      {
        valuesSet = false;
      }

      // valuesSet is raised before SetValues, so further state changes while this screen stays
      // current do not bank the same score into the account twice.
      if (ViewModel.IsCurrent && !valuesSet)
      {
        valuesSet = true;
        PlayerState player = Singleton<GameManager>.Instance.Player;
        SetValues(player.Score, player.Coins);
      }
    }

    private void OnFusionPackClicked (string text)
    {
      // Both handlers are removed before acting so later dialogs do not reach this purchase logic.
      DialogManager.ButtonClicked -= OnFusionPackClicked;
      DialogManager.Cancelled -= OnFusionPackCancelled;
      
      // Only a button labelled exactly "Yes!" starts the purchase; any other label just closes.
      if (text == "Yes!")
      {
      	Singleton<ProductManager>.Instance.PurchaseProduct(Singleton<ProductManager>.Instance.FusionPackProduct);
      }
    }

    private void OnFusionPackCancelled ()
    {
      DialogManager.ButtonClicked -= OnFusionPackClicked;
      DialogManager.Cancelled -= OnFusionPackCancelled;
    }

    //--------------------------------------------------------------------------

    private void SetValues (int score, int coins)
    {
      Account account = Singleton<AccountManager>.Instance.Account;

      // Compared before UpdateValues, so it is measured against the previous high score; a score
      // equal to it does not count as new.
      ViewModel.Context.NewHighScore = score > account.HighScore;
      account.UpdateValues((int) Mathf.Round(score), coins);

      ViewModel.Context.Score = score;
      ViewModel.Context.Coins = coins;

      ViewModel.Context.Achievements.Clear();

      List<PlayerAchievement> achievements = new List<PlayerAchievement>(Singleton<GameManager>.Instance.Game.Achievements.Values);
      achievements.Sort(PlayerAchievement.GameOverComparison);
      bool hasAchievements = achievements.Count > 0;

      ViewModel.Context.HasAchievements = hasAchievements;
      // Tips needs at least one entry; the integer Random.Range excludes its upper bound, giving
      // an index from 0 to Length - 1.
      ViewModel.Context.Tip = Tips[UnityEngine.Random.Range (0,Tips.Length)];

      foreach (PlayerAchievement pa in achievements)
      {
        // An achievement with a parent is listed only once that parent is complete.
        if (pa.HasParent && !pa.Parent.Complete) continue;

        AchievementContext context = new AchievementContext();
        context.Id = pa.AchievementId;
        context.Name = pa.Name.ToLower();
        context.Description = pa.Description;
        context.DescriptionIsNormal = normalRegex.IsMatch(pa.Description); //test it once now instead of with every resize or scroll when using it later
        context.Icon = pa.Achievement.Icon;
        context.Goal = pa.Achievement.Goal;
        context.Progress = pa.Progress;
        context.Complete = pa.Complete;
        context.Coins = pa.Achievement.Coins;
        context.Lives = pa.Achievement.Lives;
        // A non-redeemable achievement counts as redeemed, so it never offers a reward.
        context.Redeemed = pa.Redeemed || !pa.Achievement.Redeemable;
        context.ShowProgress = pa.ShowProgress;
        context.Visible = false;

        if (pa.Complete)
        {
          if (!pa.Redeemed && pa.Achievement.Redeemable)
          {
            context.ProgressDescription = "tap for reward!";
          }
          else
          {
            context.ProgressDescription = "complete!";
          }

          context.ProgressPercent = new Vector3(1, 1, 1);
        }
        else
        {
          // For example, progress 3 with goal 10 shows "3/10", and the fraction scales the bar
          // equally on all three axes.
          context.ProgressDescription = pa.Progress + "/" + pa.Achievement.Goal;
          float progress = pa.ProgressFraction;
          context.ProgressPercent = new Vector3(progress, progress, progress);
        }

        ViewModel.Context.Achievements.Add(context);
      }

      // Invoke finds the method by name, so this string must match AnimateAchievements exactly.
      Invoke("AnimateAchievements", 0.3f);
    }

    void AnimateAchievements ()
    {
      ViewModel.Context.AnimateAchievements();
    }

    private void ShowCoolingDownDialog ()
    {
      // Handlers are attached before the dialog shows so neither the answer nor a cancel is
      // missed.
      DialogManager.ButtonClicked += OnFusionPackClicked;
      DialogManager.Cancelled += OnFusionPackCancelled;
      DialogManager.ShowDialog(CooldownDialog);
    }
  }
}
