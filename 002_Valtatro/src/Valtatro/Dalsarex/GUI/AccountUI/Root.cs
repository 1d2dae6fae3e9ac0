/*
 * Holds the account bar's bindable values Coins, Lives and HighScore, each kept in an EZData
 * Property<int> and written through SetValue, and passes the bar's bank and lives button presses
 * to the IAccountModel given at construction.
 */
using EZData;
using Valtatro.Dalsarex.GUI.BankUI;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.AccountUI
{
    public class Root : GUIRoot
    {
        private IAccountModel model;

        /// <summary>
        /// model must not be null: ToggleBank and ToggleLives call it without a check.
        /// </summary>
        public Root(IAccountModel model)
        {
            this.model = model;
            this.Visible = true;
        }

        public Property<int> CoinsProperty
        {
            get { return _privateCoinsProperty; }
        }
        private readonly Property<int> _privateCoinsProperty = new Property<int>();

        /// <summary>
        /// AccountModel writes these from the Account at start and on each Account change event.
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

        public Property<int> HighScoreProperty
        {
            get { return _privateHighScoreProperty; }
        }
        private readonly Property<int> _privateHighScoreProperty = new Property<int>();

        public int HighScore
        {
            get { return HighScoreProperty.GetValue(); }
            set { HighScoreProperty.SetValue(value); }
        }

        public void ToggleBank()
        {
            model.ToggleBank();
        }
        
        public void ToggleLives()
        {
            model.ToggleLives();
        }
    }
}
