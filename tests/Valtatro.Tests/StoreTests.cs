/*
 * Drives the bank, the power-up shop, the play-limit dialog and the leaderboards through clicks,
 * and checks what the screens show and what the account, power-ups and logged analytics events end
 * up holding. The Store object decides each purchase: products paid with Store.Pay are granted and
 * marked bought, unpaid ones end as cancelled, and products removed from Store.Products are hidden
 * and fail. The helpers read the live view models found in the scene at the moment they are
 * called. Tests that call StartGame a second time check that purchases and leaderboard passes are
 * read back in the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EZData;
using Leaderboards;
using UnityEngine;
using Xunit;
using BankUI = Valtatro.Dalsarex.GUI.BankUI;
using LeaderboardsUI = Valtatro.Dalsarex.GUI.LeaderboardsUI;

namespace Valtatro.Tests
{
	/// <summary>
	/// The bank and the store (in-app purchases), and the leaderboards: their screen, the scores and
	/// passes, and the friends' signs on the track.
	/// </summary>
	public class StoreTests : Play
	{
		static Account Account { get { return AccountManager.Instance.Account; } }

		/// <summary>
		/// Returns an active object of type T, or null when there is none, which is how a test can
		/// assert that no sign is present.
		/// </summary>
		static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		/// <summary>
		/// This is looked up again on each read, so it follows whichever bank view model is in the
		/// scene at that moment.
		/// </summary>
		static BankUI.Root Bank { get { return Find<BankViewModel>().Context; } }

		static LeaderboardsUI.UILeaderboardProvider Provider { get { return Find<LeaderboardsViewModel>().Context.Provider; } }

		/// <summary>
		/// Keeps only logEvent calls with this event name; FindAll returns a new list, so events
		/// logged later do not appear in it.
		/// </summary>
		static List<FlurryAndroid.Entry> Logged(string name)
		{
			return FlurryAndroid.Events.FindAll(e => e.Method == "logEvent" && e.Name == name);
		}

		/// <summary>
		/// Reads the rows by index through Count and GetItem, in the collection's order.
		/// </summary>
		static string[] Names(Collection<BankUI.Product> rows)
		{
			return Enumerable.Range(0, rows.Count).Select(i => rows.GetItem(i).Name).ToArray();
		}

		static string[] Entries(LeaderboardsUI.UILeaderboard board)
		{
			// Each entry becomes "name score", for example "Dana 900", so whole boards compare as
			// string arrays.
			return Enumerable.Range(0, board.Entries.Count).Select(i => board.Entries.GetItem(i).Name + " " + board.Entries.GetItem(i).Score).ToArray();
		}

		/// <summary>
		/// Every value the property takes from now on, as its bound widget sees them.
		/// </summary>
		static List<bool> Follow(Property<bool> property)
		{
			List<bool> values = new List<bool>();
			// The handler reads the value after each change, so a spinner turned on and then off
			// records [true, false]. Earlier values are not recorded.
			property.OnChange += () => values.Add(property.GetValue());
			return values;
		}

		/// <summary>
		/// Ends the run: the rider crashes, and the continue screen's "end game" leads to the game over
		/// screen. Returns the run's score.
		/// </summary>
		static int EndRun()
		{
			GameManager.Instance.Player.Controller.Crash(PlayerController.CrashType.Splat);
			// The crash leads to the continue screen, and Until waits up to 5 for it before the
			// end-game click.
			Until(() => GUIController.Instance.CurrentState == GUIController.GUIState.Continue, 5);
			Do("click EndGame");
			Assert.Equal(GUIController.GUIState.GameOver, GUIController.Instance.CurrentState);
			// The score is read at game over, so it is the run's final score.
			return GameManager.Instance.Player.Score;
		}

		static void ShowLeaderboards()
		{
			// The leaderboards are reached through the achievements screen, which is why Back from
			// them returns to Achievements.
			Do("click ShowAchievements");
			Do("click ShowLeaderboards");
			Assert.Equal(GUIController.GUIState.Leaderboards, GUIController.Instance.CurrentState);
		}

		/// <summary>
		/// One of each product bought: a coins pack, a lives pack and both unlocks, shown as bought in
		/// the open bank.
		/// </summary>
		static void Owned()
		{
			// A new account starts with zero coins, so 5000 coins and 25 lives are what one coins
			// pack and one lives pack give; a grant applied twice would leave higher totals.
			Assert.Equal(5000, Account.Coins);
			Assert.Equal(25, Account.Lives);
			Assert.True(PowerUpManager.Instance.PlayerPowerUps.Coins2x);
			Assert.True(Account.UnlimitedPlays);
			Assert.True(Account.HasSpent);
			// Index 0 is double coins and index 1 is the fusion pack, in the order the bank lists
			// them.
			Assert.True(Bank.NonConsumableProducts.GetItem(0).Purchased && Bank.NonConsumableProducts.GetItem(1).Purchased);
		}

		// 2.8
		[Fact]
		public void BankListsThePacksAndAnUnpaidPurchaseEndsCancelledWithTheSpinnerCleared()
		{
			StartGame();
			Do("click ToggleBank");
			BankUI.Root bank = Bank;
			Assert.Equal(new[] { "pile of coins", "bag of coins", "chest of coins" }, Names(bank.CoinProducts));
			Assert.Equal(new[] { "handful of lives", "heap of lives" }, Names(bank.LifeProducts));
			Assert.Equal(new[] { "double coins", "fusion pack" }, Names(bank.NonConsumableProducts));
			Assert.Equal("$0.99", bank.CoinProducts.GetItem(0).Price);

			List<bool> spinner = Follow(bank.CoinProducts.GetItem(0).LoadingProperty);
			Assert.Equal("clicked Purchase" + Environment.NewLine, Do("click CoinProducts 0 Purchase"));
			// The row's spinner turns on for the request and off again when the store answers,
			// even when the answer is a cancel.
			Assert.Equal(new[] { true, false }, spinner);
			Assert.Equal("coins_pack_1", Logged("iap_cancelled").Single().Parameters["product"]);
			// A cancelled purchase grants nothing.
			Assert.Equal(0, Account.Coins);

			// Restore shows and clears its own spinner; with nothing bought it marks no unlock and
			// leaves HasSpent false.
			List<bool> restoring = Follow(bank.RestoreLoadingProperty);
			Do("click RestorePurchases");
			Assert.Equal(new[] { true, false }, restoring);
			Assert.False(bank.NonConsumableProducts.GetItem(0).Purchased || bank.NonConsumableProducts.GetItem(1).Purchased);
			Assert.False(Account.UnlimitedPlays);
			Assert.False(Account.HasSpent);
		}

		// 2.9
		[Fact]
		public void PowerUpShopUnlocksReachTheStoreAndEndCancelled()
		{
			StartGame();
			Do("click ShowPowerUps");
			Assert.Contains("DoubleCoinsPrice = $1.99", Do("screen"));
			Do("click BuyCoins2x");
			Do("click BuyFusionPack");
			// Both shop buttons reach the same store as the bank, and each ends in its own cancel
			// event, in the order of the clicks.
			Assert.Equal(new[] { "double_coins", "fusion_pack" }, Logged("iap_cancelled").Select(e => e.Parameters["product"]));
			Assert.False(PowerUpManager.Instance.PlayerPowerUps.Coins2x);
			Assert.False(Account.UnlimitedPlays);
			Assert.Contains("DoubleCoinsPurchased = False", Do("screen"));
		}

		// 2.7: the play limit is one counted run, so the run just ended starts the cooldown.
		[Fact]
		public void CooldownDialogYesBuysTheFusionPackAndNoBuysNothing()
		{
			StartGame();
			// Both limits are set before StartRun, so the single run below already reaches the
			// play limit.
			GameManager.Instance.SessionPlayLimit = 1;
			GameManager.Instance.SessionDistanceThreshold = 0;
			StartRun();
			EndRun();

			Do("click PlayAgain");
			// PlayAgain during the cooldown opens this dialog instead of a run, and No closes it
			// without asking the store for anything.
			Assert.Contains("Title = Board Charging", Do("screen"));
			Do("click No");
			Assert.Null(DialogManager.Dialog);
			Assert.Empty(Logged("iap_cancelled"));

			Do("click PlayAgain");
			Do("click Yes");
			// One more frame passes before the dialog is checked as closed; the cancelled fusion
			// pack leaves the screen on game over.
			Engine.Frame();
			Assert.Null(DialogManager.Dialog);
			Assert.Equal("fusion_pack", Logged("iap_cancelled").Single().Parameters["product"]);
			Assert.False(Account.UnlimitedPlays);
			Assert.Equal(GUIController.GUIState.GameOver, GUIController.Instance.CurrentState);
		}

		// 4.5
		[Fact]
		public void PaidPurchasesGrantOnceAreMarkedAndSurviveARestart()
		{
			StartGame();
			// Paying all four products before clicking lets every click complete a purchase, and
			// the click order makes the coins pack the first spend.
			foreach (string id in new[] { "coins_pack_1", "lives_pack_1", "double_coins", "fusion_pack" })
				Store.Pay(id);
			Do("click ToggleBank");
			Do("click CoinProducts 0 Purchase");
			Do("click LifeProducts 0 Purchase");
			Do("click NonConsumableProducts 0 Purchase");
			Do("click NonConsumableProducts 1 Purchase");

			// first_spend is logged once, for the coins pack, and not again for the three
			// purchases after it.
			Assert.Equal("coins_pack_1", Logged("first_spend").Single().Parameters["product"]);
			Assert.Empty(Logged("iap_cancelled"));
			Owned();
			// The second StartGame reads the saved account, so Owned passing again shows the
			// grants were kept and not applied a second time.
			StartGame();
			Do("click ToggleBank");
			Owned();
		}

		// 4.5: a restore gives back the one-time unlocks the store knows as bought, never a pack.
		[Fact]
		public void RestoreGivesBackUnlocksButNotPacks()
		{
			StartGame();
			Store.Pay("coins_pack_1");
			Store.Pay("double_coins");
			Do("click ToggleBank");
			Do("click CoinProducts 0 Purchase");
			Do("click NonConsumableProducts 0 Purchase");
			// Resetting the power-ups clears the local unlock, so the restore has something to
			// give back.
			PowerUpManager.Instance.PlayerPowerUps.Reset();
			Assert.False(Bank.NonConsumableProducts.GetItem(0).Purchased);

			Do("click RestorePurchases");
			Assert.True(PowerUpManager.Instance.PlayerPowerUps.Coins2x);
			Assert.True(Bank.NonConsumableProducts.GetItem(0).Purchased);
			Assert.False(Account.UnlimitedPlays);
			// Coins stay at the 5000 from the one pack because a restore grants no pack again, and
			// UnlimitedPlays stays false because the fusion pack was never paid.
			Assert.Equal(5000, Account.Coins);
		}

		// 4.5: a product the store does not list is left out of the bank, and buying it fails.
		[Fact]
		public void AProductTheStoreDoesNotListIsHiddenAndItsPurchaseFails()
		{
			// The price is put back in finally, so the product list is whole again even when an
			// assertion fails.
			string price = Store.Products["fusion_pack"];
			Store.Products.Remove("fusion_pack");
			try
			{
				StartGame();
				Do("click ToggleBank");
				Assert.Equal(new[] { "double coins" }, Names(Bank.NonConsumableProducts));
				Do("click Back");
				Do("click ShowPowerUps");
				Do("click BuyFusionPack");
				// The shop button still asks the store, which answers with an error event naming
				// the product instead of a cancel.
				Assert.Equal("Item unavailable: fusion_pack", Logged("iap_error").Single().Parameters["error"]);
				Assert.False(Account.UnlimitedPlays);
			}
			finally
			{
				Store.Products["fusion_pack"] = price;
			}
		}

		// 2.12: off the device the screen shows the Mock provider.
		[Fact]
		public void LeaderboardsScreenConnectsListsAndSwitchesBoards()
		{
			RuntimePlatform platform = Application.platform;
			// The platform is set before StartGame and restored in finally, so later tests keep
			// the platform they began with.
			Application.platform = RuntimePlatform.WindowsEditor;
			try
			{
				StartGame();
				ShowLeaderboards();
				LeaderboardsUI.UILeaderboardProvider provider = Provider;
				Assert.Equal("Mock", provider.Name);
				Assert.False(provider.Connected);
				// The provider starts disconnected, and Connected is already true when Connect
				// returns.
				provider.Connect();
				Assert.True(provider.Connected);

				// Global is the board shown first, and selecting Friends hides it, so only one
				// board is visible at a time.
				Assert.True(provider.Global.Visible && !provider.Friends.Visible);
				Assert.Equal(new[] { "Ace 25000", "Dana 900" }, Entries(provider.Global));
				provider.Friends.Select();
				Assert.True(provider.Friends.Visible && !provider.Global.Visible);
				Assert.Equal(new[] { "Dana 900", "Kit 400", "Sam 150" }, Entries(provider.Friends));
				// After waiting 3.5, none of the three friend rows is still loading.
				Engine.Wait(3.5f);
				Assert.DoesNotContain(Enumerable.Range(0, 3), i => provider.Friends.Entries.GetItem(i).Loading);

				Do("click Back");
				Assert.Equal(GUIController.GUIState.Achievements, GUIController.Instance.CurrentState);
			}
			finally
			{
				Application.platform = platform;
			}
		}

		// 4.4: on the device the screen shows Google Play.
		[Fact]
		public void RunScoreIsSubmittedAndListedAndPassesAreReadBackAfterARestart()
		{
			StartGame();
			ShowLeaderboards();
			Assert.Equal("Google Play", Provider.Name);
			Provider.Connect();
			Assert.True(Provider.Connected);
			// A fresh connection shows an empty global board, so the single entry found later is
			// this run's score.
			Assert.Equal(0, Provider.Global.Entries.Count);
			Do("click Back");
			Do("click Back");

			StartRun();
			// The run goes on until a friend is passed, and that pass is what the restart later
			// reads back.
			Until(() => Logged("pass_friend").Count > 0, 10);
			int score = EndRun();
			Do("click Home");
			ShowLeaderboards();
			// The board lists the run's score under the name Player.
			Assert.Equal(new[] { "Player " + score }, Entries(Provider.Global));

			StartGame();
			// Entries reappear within 2 after the restart; Sam (150) was passed in the earlier run
			// and Kit (400) was not.
			Until(() => LeaderboardManager.Instance.Entries.Count > 0, 2);
			Assert.True(LeaderboardManager.Instance.Entries.Single(e => e.Friend && e.Name == "Sam").Passed);
			Assert.False(LeaderboardManager.Instance.Entries.Single(e => e.Friend && e.Name == "Kit").Passed);
			StartRun();
			Engine.Wait(1);
			Assert.Null(Find<LeaderboardSign>());
		}

		// 3.18
		[Fact]
		public void FriendsSignStandsAtTheirScoreAndPassingItCompletesPassFriend()
		{
			StartGame();
			// Dana 900, Kit 400 and Sam 150 are ahead: the two nearest get signs.
			Find<LeaderboardSigns>().MaxSigns = 2;
			StartRun();
			Until(() => Find<LeaderboardSign>() != null, 1);
			LeaderboardSign sign = Find<LeaderboardSign>();
			PlayerState player = GameManager.Instance.Player;
			Assert.Equal("Sam", sign.Entry.Name);
			// The sign stands where the rider's score will reach 150: at z 40 with score 10 it is
			// at 40 + 150 - 10 = 180, allowing 1.5 either way.
			Assert.Equal(player.Controller.TrackPosition.z + 150 - player.Score, sign.TrackPosition.z, 1.5);

			Until(() => Logged("pass_friend").Count > 0, 10);
			// The pass is logged as the score crosses 150, with three points of slack.
			Assert.InRange(player.Score, 150, 153);
			Assert.True(GameManager.Instance.Game.Achievements["passFriendSam150"].Complete);
			// The friend's score of 150 is reported as its band, here 0-499.
			Assert.Equal("0-499", Logged("pass_friend").Single().Parameters["friend_high_score"]);
		}
	}
}
