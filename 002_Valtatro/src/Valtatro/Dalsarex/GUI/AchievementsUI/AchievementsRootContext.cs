/*
 * Defines the bindable data for the achievements screen: Root holds the list of entries and the
 * AltaLor button flag and forwards button presses to its IAchievementsModel, and
 * AchievementContext holds one entry's values. Each value pairs an EZData Property with a plain
 * accessor that reads through GetValue and writes through SetValue, so widgets bound to the
 * Property see every write. AchievementsModel fills these contexts; AchievementContext's own
 * methods mark animation state and redeem rewards through AchievementManager.
 */
using System;
using EZData;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.AchievementsUI
{
    public class Root : GUIRoot
    {
        private IAchievementsModel model;

        /// <summary>
        /// model must not be null: every button method calls it without a check.
        /// </summary>
        public Root(IAchievementsModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// AchievementsModel clears and refills this each time the Achievements state is entered.
        /// </summary>
        public Collection<AchievementContext> Achievements
        {
            get { return _privateAchievements; }
        }
        private readonly Collection<AchievementContext> _privateAchievements = new Collection<AchievementContext>(false);

        public Property<bool> ShowAltaLorButtonProperty
        {
            get { return _privateShowAltaLorButtonProperty; }
        }
        private readonly Property<bool> _privateShowAltaLorButtonProperty = new Property<bool>();

        /// <summary>
        /// Copied from GUIConfig.ShowAltaLorButton at start and on each GUI config change.
        /// </summary>
        public bool ShowAltaLorButton
        {
            get { return ShowAltaLorButtonProperty.GetValue(); }
            set { ShowAltaLorButtonProperty.SetValue(value); }
        }

        public void Back()
        {
            model.Back();
        }

        public void ShowStats()
        {
            model.ShowStats();
        }

        public void ShowLeaderboards()
        {
            model.ShowLeaderboards();
        }

        public void ShowAltaLor()
        {
            model.ShowAltaLor();
        }
    }

    /// <summary>
    /// One achievement row, built by AchievementsModel.PopulateAchievements from a
    /// PlayerAchievement and its definition.
    /// </summary>
    public class AchievementContext : EZData.Context
    {
        /// <summary>
        /// A plain field, not bindable; RedeemReward passes it to AchievementManager to name the
        /// achievement.
        /// </summary>
        public string Id;

        public Property<string> NameProperty
        {
            get { return _privateNameProperty; }
        }
        private readonly Property<string> _privateNameProperty = new Property<string>();

        /// <summary>
        /// Lower-cased by AchievementsModel before it is set.
        /// </summary>
        public string Name
        {
            get { return NameProperty.GetValue(); }
            set { NameProperty.SetValue(value); }
        }

        public Property<string> DescriptionProperty
        {
            get { return _privateDescriptionProperty; }
        }
        private readonly Property<string> _privateDescriptionProperty = new Property<string>();

        public string Description
        {
            get { return DescriptionProperty.GetValue(); }
            set { DescriptionProperty.SetValue(value); }
        }

        public Property<bool> DescriptionIsNormalProperty
        {
            get { return _privateDescriptionIsNormalProperty; }
        }
        private readonly Property<bool> _privateDescriptionIsNormalProperty = new Property<bool>();

        /// <summary>
        /// True when Description matches the model's plain-character pattern, including an empty
        /// description.
        /// </summary>
        public bool DescriptionIsNormal
        {
            get { return DescriptionIsNormalProperty.GetValue(); }
            set { DescriptionIsNormalProperty.SetValue(value); }
        }

        public Property<GameObject> IconProperty
        {
            get { return _privateIconProperty; }
        }
        private readonly Property<GameObject> _privateIconProperty = new Property<GameObject>();

        public GameObject Icon
        {
            get { return IconProperty.GetValue(); }
            set { IconProperty.SetValue(value); }
        }

        public Property<int> GoalProperty
        {
            get { return _privateGoalProperty; }
        }
        private readonly Property<int> _privateGoalProperty = new Property<int>();

        /// <summary>
        /// Goal and Progress are raw counts from the achievement; the model combines them into text
        /// such as "3/10".
        /// </summary>
        public int Goal
        {
            get { return GoalProperty.GetValue(); }
            set { GoalProperty.SetValue(value); }
        }
        public Property<int> ProgressProperty
        {
            get { return _privateProgressProperty; }
        }
        private readonly Property<int> _privateProgressProperty = new Property<int>();

        public int Progress
        {
            get { return ProgressProperty.GetValue(); }
            set { ProgressProperty.SetValue(value); }
        }

        public Property<Vector3> ProgressPercentProperty
        {
            get { return _privateProgressPercentProperty; }
        }
        private readonly Property<Vector3> _privateProgressPercentProperty = new Property<Vector3>();

        /// <summary>
        /// The same fraction on x, y and z, and 1 on every axis once the achievement is complete.
        /// </summary>
        public Vector3 ProgressPercent
        {
            get { return ProgressPercentProperty.GetValue(); }
            set { ProgressPercentProperty.SetValue(value); }
        }

        public Property<string> ProgressDescriptionProperty
        {
            get { return _privateProgressDescriptionProperty; }
        }
        private readonly Property<string> _privateProgressDescriptionProperty = new Property<string>();

        /// <summary>
        /// Holds a "progress/goal" count, "tap for reward!" or "complete!"; RedeemReward switches
        /// the second to the third.
        /// </summary>
        public string ProgressDescription
        {
            get { return ProgressDescriptionProperty.GetValue(); }
            set { ProgressDescriptionProperty.SetValue(value); }
        }

        public Property<bool> ShowProgressProperty
        {
            get { return _privateShowProgressProperty; }
        }
        private readonly Property<bool> _privateShowProgressProperty = new Property<bool>();

        public bool ShowProgress
        {
            get { return ShowProgressProperty.GetValue(); }
            set { ShowProgressProperty.SetValue(value); }
        }
        public Property<bool> CompleteProperty
        {
            get { return _privateCompleteProperty; }
        }
        private readonly Property<bool> _privateCompleteProperty = new Property<bool>();

        public bool Complete
        {
            get { return CompleteProperty.GetValue(); }
            set { CompleteProperty.SetValue(value); }
        }

        public Property<bool> RedeemedProperty
        {
            get { return _privateRedeemedProperty; }
        }
        private readonly Property<bool> _privateRedeemedProperty = new Property<bool>();

        /// <summary>
        /// Also true for achievements that have no reward to redeem, which keeps RedeemReward from
        /// acting on them.
        /// </summary>
        public bool Redeemed
        {
            get { return RedeemedProperty.GetValue(); }
            set { RedeemedProperty.SetValue(value); }
        }
        public Property<int> CoinsProperty
        {
            get { return _privateCoinsProperty; }
        }
        private readonly Property<int> _privateCoinsProperty = new Property<int>();

        /// <summary>
        /// Reward amounts copied from the achievement definition for display.
        /// </summary>
        public int Coins
        {
            get { return CoinsProperty.GetValue(); }
            set { CoinsProperty.SetValue(value); }
        }
        public Property<int> LivesProperty
        {
            get { return _privateLivesProperty; }
        }
        private readonly Property<int> _privateLivesProperty = new Property<int>();

        public int Lives
        {
            get { return LivesProperty.GetValue(); }
            set { LivesProperty.SetValue(value); }
        }
        public Property<bool> VisibleProperty
        {
            get { return _privateVisibleProperty; }
        }
        private readonly Property<bool> _privateVisibleProperty = new Property<bool>();

        /// <summary>
        /// Set true when the row is built and again by OnAnimationProgress.
        /// </summary>
        public bool Visible
        {
            get { return VisibleProperty.GetValue(); }
            set { VisibleProperty.SetValue(value); }
        }
        public Property<bool> AnimateProgressProperty
        {
            get { return _privateAnimateProgressProperty; }
        }
        private readonly Property<bool> _privateAnimateProgressProperty = new Property<bool>();

        public bool AnimateProgress
        {
            get { return AnimateProgressProperty.GetValue(); }
            set { AnimateProgressProperty.SetValue(value); }
        }

        public Property<bool> AnimateCompleteProperty
        {
            get { return _privateAnimateCompleteProperty; }
        }
        private readonly Property<bool> _privateAnimateCompleteProperty = new Property<bool>();

        public bool AnimateComplete
        {
            get { return AnimateCompleteProperty.GetValue(); }
            set { AnimateCompleteProperty.SetValue(value); }
        }

        public Property<bool> AnimationCompleteProperty
        {
            get { return _privateAnimationCompleteProperty; }
        }
        private readonly Property<bool> _privateAnimationCompleteProperty = new Property<bool>();

        /// <summary>
        /// Set by OnAnimationComplete and never cleared by this class.
        /// </summary>
        public bool AnimationComplete
        {
            get { return AnimationCompleteProperty.GetValue(); }
            set { AnimationCompleteProperty.SetValue(value); }
        }

        public Property<bool> CenterOnProperty
        {
            get { return _privateCenterOnProperty; }
        }
        private readonly Property<bool> _privateCenterOnProperty = new Property<bool>();

        public bool CenterOn
        {
            get { return CenterOnProperty.GetValue(); }
            set { CenterOnProperty.SetValue(value); }
        }

        public Property<bool> GleamVisibleProperty
        {
            get { return _privateGleamVisibleProperty; }
        }
        private readonly Property<bool> _privateGleamVisibleProperty = new Property<bool>();

        /// <summary>
        /// Follows Complete when the row is built and again after OnAnimationComplete.
        /// </summary>
        public bool GleamVisible
        {
            get { return GleamVisibleProperty.GetValue(); }
            set { GleamVisibleProperty.SetValue(value); }
        }

        public Property<bool> AnimateRedeemProperty
        {
            get { return _privateAnimateRedeemProperty; }
        }
        private readonly Property<bool> _privateAnimateRedeemProperty = new Property<bool>();
        /// <summary>
        /// Set true by a RedeemReward that gets past its guard, and never cleared by this class.
        /// </summary>
        public bool AnimateRedeem
        {
            get { return AnimateRedeemProperty.GetValue(); }
            set { AnimateRedeemProperty.SetValue(value); }
        }

        /// <summary>
        /// Marks the row's animation as finished and shows the gleam only if the achievement is
        /// complete.
        /// </summary>
        public void OnAnimationComplete()
        {
            AnimationComplete = true;
            GleamVisible = Complete;
        }

        /// <summary>
        /// Forces the row visible again.
        /// </summary>
        public void OnAnimationProgress()
        {
            Visible = true;
        }

        /// <summary>
        /// Does nothing for an unfinished or already redeemed row, so repeated taps claim the
        /// reward only once. Otherwise it asks AchievementManager to grant the reward for Id, then
        /// marks the row redeemed, changes its text to "complete!" and sets AnimateRedeem.
        /// </summary>
        public void RedeemReward()
        {
            if (Redeemed || !Complete)
            {
                return;
            }

            Singleton<AchievementManager>.Instance.RedeemReward(Id);
            Redeemed = true;
            ProgressDescription = "complete!";
            AnimateRedeem = true;
        }
    }
}
