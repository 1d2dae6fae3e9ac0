/*
 * Fills the achievements screen's list and routes its buttons to GUI states. Start subscribes to
 * GUI state and config changes; each state change updates visibility, and entering Achievements
 * rebuilds the list from AchievementManager, so the list shows progress as it is when the screen
 * opens. Config changes only refresh the AltaLor button flag. Each achievement shown becomes an
 * AchievementContext that carries its text, numbers and progress-bar scale.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.AchievementsUI
{
    public class AchievementsModel : GUIModel, IAchievementsModel
    {
        /// <summary>
        /// Matches descriptions made only of letters, digits, spaces and the characters _ . , -
        /// &amp; ' (or empty); the result becomes DescriptionIsNormal.
        /// </summary>
        Regex normalRegex = new Regex(@"^[A-Za-z0-9 _\.\,\-\&\']*$");

        public AchievementsViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            Singleton<GUIController>.Instance.OnConfigChanged += OnGUIConfigChanged;

            UpdateAltaLorButton();
            ViewModel.UpdateVisibility();
        }

        public void Back()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Title);
        }

        public void ShowStats()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Stats);
        }

        public void ShowLeaderboards()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Leaderboards);
        }

        public void ShowAltaLor()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.AltaLor);
        }

        void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();

            if (controller.CurrentState == GUIController.GUIState.Achievements)
            {
                PopulateAchievements();
            }
        }

        void OnGUIConfigChanged(GUIController controller)
        {
            UpdateAltaLorButton();
        }

        void UpdateAltaLorButton()
        {
            ViewModel.Context.ShowAltaLorButton = Singleton<GUIController>.Instance.GUIConfig.ShowAltaLorButton;
        }

        void PopulateAchievements()
        {
            // Cleared first so reopening the screen does not duplicate entries.
            ViewModel.Context.Achievements.Clear();
            
            // A copy is sorted, so the manager's own list keeps its order; the order comes from
            // PlayerAchievement's comparison.
            var achievements = new System.Collections.Generic.List<PlayerAchievement>(Singleton<AchievementManager>.Instance.PlayerAchievements.Achievements);
            achievements.Sort();

            foreach(var ach in achievements)
            {
                // Don't show transient achievements
                if (ach.Achievement.Transient)
                {
                    continue;
                }

                // Don't show achievement if it has a parent and the parent is not complete
                if (ach.HasParent && !ach.Parent.Complete)
                {
                    continue;
                }

                var ctx = new AchievementContext();
                ctx.Id = ach.AchievementId;
                ctx.Name = ach.Name.ToLower();
                ctx.Description = ach.Description;
                ctx.DescriptionIsNormal = normalRegex.IsMatch(ach.Description);
                ctx.Icon = ach.Achievement.Icon;
                ctx.Goal = ach.Achievement.Goal;
                ctx.Progress = ach.Progress;
                ctx.Complete = ach.Complete;
                ctx.Coins = ach.Achievement.Coins;
                ctx.Lives = ach.Achievement.Lives;
                // Achievements with no reward to redeem count as redeemed, so RedeemReward returns
                // early for them.
                ctx.Redeemed = ach.Redeemed || !ach.Achievement.Redeemable;
                ctx.ShowProgress = ach.ShowProgress;
                ctx.Visible = true;
                // The gleam shows only on completed entries; OnAnimationComplete applies the same
                // rule again.
                ctx.GleamVisible = ctx.Complete;

                if (ach.Complete)
                {
                    // A complete entry with an unclaimed reward asks for a tap; any other complete
                    // entry just reads complete.
                    if (!ach.Redeemed && ach.Achievement.Redeemable)
                    {
                        ctx.ProgressDescription = "tap for reward!";
                    }
                    else
                    {
                        ctx.ProgressDescription = "complete!";
                    }
                    
                    // A finished achievement fills the bar fully on all axes, whatever its
                    // progress count.
                    ctx.ProgressPercent = new Vector3(1.0f, 1.0f, 1.0f);
                }
                else
                {
                    // For example, progress 3 of goal 10 shows "3/10", and the bar is scaled by
                    // ProgressFraction on every axis.
                    ctx.ProgressDescription = ach.Progress + "/" + ach.Achievement.Goal;
                    float percent = ach.ProgressFraction;
                    ctx.ProgressPercent = new Vector3(percent, percent, percent);
                }

                ViewModel.Context.Achievements.Add(ctx);
            }
        }
    }
}
