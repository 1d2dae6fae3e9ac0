using Valtatro.Dalsarex.GUI;
using Valtatro.Dalsarex.GUI.AchievementsUI;
using Valtatro.Dalsarex.GUI.GameOverUI;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.GameOverUI
{
    /// <summary>
    /// Defines a strongly typed view model for the <see cref="global::Valtatro.Dalsarex.GUI.GameOverUI.Root"/> type.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "False positive")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Not needed with code gen consolidated")]
    public class Root
        : GUIRoot
    {
		#region Fields
        /// <summary>
        /// Stores the achievement whose animation is currently playing.
        /// </summary>
        private global::Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext AnimatingAchievement;

        /// <summary>
        /// Stores the model that handles the screen's actions.
        /// </summary>
        private global::Valtatro.Dalsarex.GUI.GameOverUI.IGameOverModel Model;

        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="ScoreProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Int32> _privateScoreProperty = new global::EZData.Property<global::System.Int32>();

        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="ScoreTweenedProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Int32> _privateScoreTweenedProperty = new global::EZData.Property<global::System.Int32>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="CoinsProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Int32> _privateCoinsProperty = new global::EZData.Property<global::System.Int32>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="CoinsTweenedProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Int32> _privateCoinsTweenedProperty = new global::EZData.Property<global::System.Int32>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="NewHighScoreProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Boolean> _privateNewHighScoreProperty = new global::EZData.Property<global::System.Boolean>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="HasAchievementsProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Boolean> _privateHasAchievementsProperty = new global::EZData.Property<global::System.Boolean>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="StartAchievementsProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.Boolean> _privateStartAchievementsProperty = new global::EZData.Property<global::System.Boolean>();
		
        /// <summary>
        /// Stores a private <see cref="EZData.Property{T}"/> named <see cref="TipProperty"/>.
        /// </summary>
        private readonly global::EZData.Property<global::System.String> _privateTipProperty = new global::EZData.Property<global::System.String>();

        /// <summary>
        /// Stores a property for the collection <see cref="Achievements"/> to prevent unnecessary garbage collection.
        /// </summary>
        private readonly global::EZData.Collection<global::Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext> _privateAchievements = new global::EZData.Collection<global::Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext>(includeViewModels: false);
		#endregion

		#region Public Constructor
		/// <summary>
		/// Constructs a new <see cref="global::Valtatro.Dalsarex.GUI.GameOverUI.Root"/>.
		/// </summary>
		public Root(global::Valtatro.Dalsarex.GUI.GameOverUI.IGameOverModel model)
		{
			this.Model = model;
		}
		#endregion

		#region Properties
        /// <summary>
        /// Gets the property <see cref="Score"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Int32> ScoreProperty
        {
            get
            {
                return _privateScoreProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="Score"/>.
        /// </summary>
        public global::System.Int32 Score
        {
            get
            {
                return ScoreProperty.GetValue();
            }
            set
            {
                ScoreProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Gets the property <see cref="ScoreTweened"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Int32> ScoreTweenedProperty
        {
            get
            {
                return _privateScoreTweenedProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="ScoreTweened"/>.
        /// </summary>
        public global::System.Int32 ScoreTweened
        {
            get
            {
                return ScoreTweenedProperty.GetValue();
            }
            set
            {
                ScoreTweenedProperty.SetValue(value);
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="Coins"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Int32> CoinsProperty
        {
            get
            {
                return _privateCoinsProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="Coins"/>.
        /// </summary>
        public global::System.Int32 Coins
        {
            get
            {
                return CoinsProperty.GetValue();
            }
            set
            {
                CoinsProperty.SetValue(value);
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="CoinsTweened"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Int32> CoinsTweenedProperty
        {
            get
            {
                return _privateCoinsTweenedProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="CoinsTweened"/>.
        /// </summary>
        public global::System.Int32 CoinsTweened
        {
            get
            {
                return CoinsTweenedProperty.GetValue();
            }
            set
            {
                CoinsTweenedProperty.SetValue(value);
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="NewHighScore"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Boolean> NewHighScoreProperty
        {
            get
            {
                return _privateNewHighScoreProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="NewHighScore"/>.
        /// </summary>
        public global::System.Boolean NewHighScore
        {
            get
            {
                return NewHighScoreProperty.GetValue();
            }
            set
            {
                NewHighScoreProperty.SetValue(value);
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="HasAchievements"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Boolean> HasAchievementsProperty
        {
            get
            {
                return _privateHasAchievementsProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="HasAchievements"/>.
        /// </summary>
        public global::System.Boolean HasAchievements
        {
            get
            {
                return HasAchievementsProperty.GetValue();
            }
            set
            {
                HasAchievementsProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Gets the property <see cref="Achievements"/> that is used by a data context.
        /// </summary>
        public global::EZData.Collection<global::Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext> Achievements
        {
            get
            {
                return _privateAchievements;
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="StartAchievements"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.Boolean> StartAchievementsProperty
        {
            get
            {
                return _privateStartAchievementsProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="StartAchievements"/>.
        /// </summary>
        public global::System.Boolean StartAchievements
        {
            get
            {
                return StartAchievementsProperty.GetValue();
            }
            set
            {
                StartAchievementsProperty.SetValue(value);
            }
        }
		
        /// <summary>
        /// Gets the property <see cref="Tip"/> that is used to create data bindings.
        /// </summary>
        public global::EZData.Property<global::System.String> TipProperty
        {
            get
            {
                return _privateTipProperty;
            }
        }

        /// <summary>
        /// Gets or sets the property value of <see cref="Tip"/>.
        /// </summary>
        public global::System.String Tip
        {
            get
            {
                return TipProperty.GetValue();
            }
            set
            {
                TipProperty.SetValue(value);
            }
        }
		#endregion

		#region Public Methods
        /// <summary>
        /// Starts another round through the model.
        /// </summary>
        public void PlayAgain()
        {
            Model.PlayAgain();
        }

        /// <summary>
        /// Returns to the title screen through the model.
        /// </summary>
        public void Home()
        {
            Model.Home();
        }

        /// <summary>
        /// Starts animating the achievements, one after another.
        /// </summary>
        public void AnimateAchievements()
        {
            StartAchievements = true;
            AnimatingAchievement = null;

            if (Achievements.Count == 0)
            {
                return;
            }

            AnimateNextAchievement();
        }
		#endregion

		#region Private Methods
        /// <summary>
        /// Moves on to the next achievement once the current animation has completed.
        /// </summary>
        private void OnAchievementAnimationCompleteChange()
        {
            if (!AnimatingAchievement.AnimationComplete)
            {
                return;
            }

            AnimatingAchievement.AnimationCompleteProperty.OnChange -= OnAchievementAnimationCompleteChange;
            AnimateNextAchievement();
        }

        /// <summary>
        /// Animates the achievement before the current one, starting from the last.
        /// </summary>
        private void AnimateNextAchievement()
        {
            int index = Achievements.Count - 1;

            if (AnimatingAchievement != null)
            {
                bool found = false;

                for (int i = 1; i < Achievements.Count; i++)
                {
                    if ((object)Achievements.GetItem(i) == (object)AnimatingAchievement)
                    {
                        index = i - 1;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return;
                }
            }

            global::Valtatro.Dalsarex.GUI.AchievementsUI.AchievementContext achievement = Achievements.GetItem(index);
            AnimatingAchievement = achievement;
            achievement.AnimationCompleteProperty.OnChange += OnAchievementAnimationCompleteChange;

            if (achievement.Complete)
            {
                achievement.AnimateComplete = true;
            }
            else
            {
                achievement.AnimateProgress = true;
            }

            achievement.CenterOn = true;
        }
		#endregion
    }
}
