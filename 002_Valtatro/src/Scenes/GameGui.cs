using UnityEngine;
using Valtatro.Dalsarex.GUI.AccountUI;
using Valtatro.Dalsarex.GUI.AchievementsUI;
using Valtatro.Dalsarex.GUI.AltaLorUI;
using Valtatro.Dalsarex.GUI.BankUI;
using Valtatro.Dalsarex.GUI.CharactersUI;
using Valtatro.Dalsarex.GUI.ContinueUI;
using Valtatro.Dalsarex.GUI.CountdownUI;
using Valtatro.Dalsarex.GUI.CreditsUI;
using Valtatro.Dalsarex.GUI.DevUI;
using Valtatro.Dalsarex.GUI.GameOverUI;
using Valtatro.Dalsarex.GUI.GameUI;
using Valtatro.Dalsarex.GUI.LeaderboardsUI;
using Valtatro.Dalsarex.GUI.PausedUI;
using Valtatro.Dalsarex.GUI.PowerUpsUI;
using Valtatro.Dalsarex.GUI.SettingsUI;
using Valtatro.Dalsarex.GUI.StatsUI;
using Valtatro.Dalsarex.GUI.TitleUI;

public static partial class Scenes
{
	/// <summary>
	/// The GUI state machine and every screen: each screen object holds its view model (added
	/// first) and model, with the view as a child; the models hide their screens in Start.
	/// </summary>
	static void BuildGui()
	{
		GameObject gui = Object("GUI");
		gui.AddComponent<GUIController>();
		gui.AddComponent<UIRoot>();
		Transform parent = gui.transform;

		TitleViewModel title = GuiScreen<TitleViewModel>("Title", parent);
		title.Model = title.gameObject.AddComponent<TitleModel>();

		// Update order: a back press moves one screen on, so the screen it opens comes before the
		// one that handles it (this frame's Update has passed it): GameOver, Continue, Countdown,
		// Paused, HUD.
		GameOverViewModel gameOver = GuiScreen<GameOverViewModel>("GameOver", parent);
		gameOver.Model = gameOver.gameObject.AddComponent<GameOverModel>();
		AchievementList(gameOver.View);
		gameOver.Model.CooldownDialog = DialogPrefab<AlertDialogViewModel, AlertDialogModel>("CooldownDialog",
			"Board Charging", "Your board is still charging.\nGet the Fusion Pack to play without waiting?", "Yes!", "No");
		gameOver.Model.Tips = new string[]
		{
			"Double tap to boost.",
			"Swipe down to duck under obstacles.",
			"Upgrade your power-ups in the shop."
		};

		ContinueViewModel continueScreen = GuiScreen<ContinueViewModel>("Continue", parent);
		Label("Count", continueScreen.View.transform).AddComponent<TweenAlpha>();
		Object("Particles", continueScreen.View.transform).AddComponent<ParticleSystem>();
		continueScreen.Model = continueScreen.gameObject.AddComponent<ContinueModel>();
		continueScreen.Model.CountdownStart = 9;
		continueScreen.Model.PurchaseLivesPicture = Picture("PurchaseLivesPicture");

		CountdownViewModel countdown = GuiScreen<CountdownViewModel>("Countdown", parent);
		Label("Count", countdown.View.transform).AddComponent<TweenAlpha>();
		countdown.Model = countdown.gameObject.AddComponent<CountdownModel>();
		countdown.Model.CountdownStart = 3;

		PausedViewModel paused = GuiScreen<PausedViewModel>("Paused", parent);
		paused.Model = paused.gameObject.AddComponent<PausedModel>();

		// The HUD's coin counters wake before GameModel, which collects and resets them in Awake.
		GameViewModel hud = GuiScreen<GameViewModel>("HUD", parent);
		Transform hudView = hud.View.transform;
		NotificationController notifications = Object("Notifications", hudView).AddComponent<NotificationController>();
		notifications.QueueSize = 4;
		notifications.ScoreTarget = Object("Score", hudView).transform;
		Transform coinsTarget = Object("Coins", hudView).transform;
		for (int i = 0; i < 2; i++)
		{
			GameObject counter = Object("CoinCounter", hudView);
			TweenAlpha fadeIn = Label("Label", counter.transform).AddComponent<TweenAlpha>();
			fadeIn.from = 0.0f;
			fadeIn.duration = 0.25f;
			Object("Particles", counter.transform).AddComponent<ParticleSystem>();
			for (int c = 0; c < 3; c++)
			{
				GameObject coin = Object("Coin", counter.transform);
				coin.AddComponent<UISprite>();
				coin.AddComponent<Coin>();
			}
			counter.AddComponent<CoinCounter>().CoinsTarget = coinsTarget;
		}
		hud.Model = hud.gameObject.AddComponent<GameModel>();

		// The arrow on the bottom edge that points at a chasing cop. Its clip (AttackAlpha and
		// scale in the original) plays while the cop is about to attack; the distances keep
		// their code defaults.
		GameObject copArrow = Object("CopIndicator", hudView);
		GameObject arrow = Object("Indicator", copArrow.transform);
		arrow.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		AnimationClip attack = new AnimationClip();
		attack.length = 0.5f;
		copArrow.AddComponent<Animation>().AddClip(attack, "CopIndicatorAttack");
		CopIndicator copIndicator = copArrow.AddComponent<CopIndicator>();
		copIndicator.Indicator = arrow;
		copIndicator.Margin = new Vector2(64.0f, 64.0f);
		copIndicator.Colors = new Gradient();
		copIndicator.Colors.SetKeys(
			new GradientColorKey[] { new GradientColorKey(new Color(1, 0, 0), 0), new GradientColorKey(new Color(0, 0, 1), 1) },
			new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		copIndicator.uiRoot = gui.GetComponent<UIRoot>();

		BankViewModel bank = GuiScreen<BankViewModel>("Bank", parent);
		bank.Model = bank.gameObject.AddComponent<BankModel>();

		GameObject purchaseCoinsPicture = Picture("PurchaseCoinsPicture");

		PowerUpsViewModel powerUps = GuiScreen<PowerUpsViewModel>("PowerUps", parent);
		powerUps.Model = powerUps.gameObject.AddComponent<PowerUpsModel>();
		powerUps.Model.PurchaseCoinsPicture = purchaseCoinsPicture;
		powerUps.Model.BoostSound = AudioClip.Create("UpgradeBoost", 0.5f);
		powerUps.Model.ShieldSound = AudioClip.Create("UpgradeShield", 0.5f);
		powerUps.Model.CoinMagnetSound = AudioClip.Create("UpgradeCoinMagnet", 0.5f);
		powerUps.Model.FluxResistorSound = AudioClip.Create("UpgradeFluxResistor", 0.5f);

		CharactersViewModel characters = GuiScreen<CharactersViewModel>("Characters", parent);
		characters.Model = characters.gameObject.AddComponent<CharactersModel>();
		characters.Model.PurchaseCoinsPicture = purchaseCoinsPicture;

		AchievementsViewModel achievements = GuiScreen<AchievementsViewModel>("Achievements", parent);
		achievements.Model = achievements.gameObject.AddComponent<AchievementsModel>();
		AchievementList(achievements.View);

		// One provider model for the view's one "Provider" context; it takes the platform's
		// provider id (GooglePlay, GameCenter or Mock) in its Awake.
		LeaderboardsViewModel leaderboards = GuiScreen<LeaderboardsViewModel>("Leaderboards", parent);
		leaderboards.Model = leaderboards.gameObject.AddComponent<LeaderboardsModel>();
		GameObject provider = Object("Provider", leaderboards.transform);
		provider.AddComponent<LeaderboardPlatformProviderModel>().ContextId = "Provider";
		foreach (string id in new string[] { "Friends", "Global" })
		{
			LeaderboardModel board = Object(id, provider.transform).AddComponent<LeaderboardModel>();
			board.Id = id;
			board.Name = id;
		}

		SettingsViewModel settings = GuiScreen<SettingsViewModel>("Settings", parent);
		settings.Model = settings.gameObject.AddComponent<SettingsModel>();
		settings.Model.QualityLevelDialog = DialogPrefab<QualityDialogViewModel, QualityDialogModel>("QualityLevelDialog",
			"Graphics Quality", "Choose the graphics quality.", "OK", "Cancel");

		CreditsViewModel credits = GuiScreen<CreditsViewModel>("Credits", parent);
		GameObject cop = Object("CreditsCop", credits.View.transform);
		cop.AddComponent<AudioSource>();
		GameObject lights = Object("Lights", cop.transform);
		lights.SetActive(false);
		CreditsCop creditsCop = cop.AddComponent<CreditsCop>();
		creditsCop.Lights = lights;
		creditsCop.SirenSounds = Sounds(cop, "Siren");
		creditsCop.CackleSounds = Sounds(cop, "Cackle");
		credits.Model = credits.gameObject.AddComponent<CreditsModel>();
		credits.Model.Cop = creditsCop;

		StatsViewModel stats = GuiScreen<StatsViewModel>("Stats", parent);
		stats.Model = stats.gameObject.AddComponent<StatsModel>();

		DevViewModel dev = GuiScreen<DevViewModel>("Dev", parent);
		dev.Model = dev.gameObject.AddComponent<DevModel>();

		AltaLorViewModel altaLor = GuiScreen<AltaLorViewModel>("AltaLor", parent);
		altaLor.Model = altaLor.gameObject.AddComponent<AltaLorModel>();

		AccountViewModel account = GuiScreen<AccountViewModel>("Account", parent);
		account.Model = account.gameObject.AddComponent<AccountModel>();
	}

	/// <summary>
	/// "XScreen" with the view model, and its view "XView".
	/// </summary>
	static T GuiScreen<T>(string name, Transform parent) where T : GUIViewModel
	{
		GameObject screen = Object(name + "Screen", parent);
		T viewModel = screen.AddComponent<T>();
		viewModel.View = View(name + "View", screen.transform);
		return viewModel;
	}

	/// <summary>
	/// The view's list of achievement rows. A row plays a blank clip while AnimateComplete or
	/// AnimateProgress is set; the clip shows the row as it starts and ends in AnimationComplete,
	/// which the event bindings hand to the row's commands.
	/// </summary>
	static void AchievementList(NguiRootContext view)
	{
		GameObject list = Object("Achievements", view.transform);
		GameObject row = Engine.MakePrefab("Achievement");
		foreach (string path in new string[] { "AnimateComplete", "AnimateProgress" })
		{
			GameObject animated = Object(path, row.transform);
			AnimationClip clip = World.Clip(1.0f, "AnimationComplete");
			clip.AddEvent(new AnimationEvent { functionName = "AnimationProgress", time = 0.0f });
			AnimationEnabledBinding binding = animated.AddComponent<AnimationEnabledBinding>();
			binding.Path = path;
			binding.animation = animated.AddComponent<Animation>();
			binding.animation.AddClip(clip, path);
			animated.AddComponent<AnimationProgressEventBinding>().Path = "OnAnimationProgress";
			animated.AddComponent<AnimationCompleteEventBinding>().Path = "OnAnimationComplete";
		}
		list.AddComponent<NguiListItemTemplate>().Template = row;
		list.AddComponent<NguiItemsSourceBinding>().Path = "Achievements";
	}

	static GameObject Label(string name, Transform parent)
	{
		GameObject label = Object(name, parent);
		label.AddComponent<UILabel>();
		return label;
	}

	static GameObject Picture(string name)
	{
		GameObject picture = Engine.MakePrefab(name);
		picture.AddComponent<UISprite>();
		return picture;
	}

	static RandomSound Sounds(GameObject owner, string name)
	{
		RandomSound sounds = owner.AddComponent<RandomSound>();
		sounds.Sounds = new AudioClip[] { AudioClip.Create(name, 1.0f) };
		return sounds;
	}

	/// <summary>
	/// A dialog prefab for DialogManager.ShowDialog: the view model and model on the root, the view
	/// on a child.
	/// </summary>
	static GameObject DialogPrefab<TViewModel, TModel>(string name, string title, string message, string yesLabel, string noLabel)
		where TViewModel : AlertDialogViewModel where TModel : AlertDialogModel
	{
		GameObject dialog = Engine.MakePrefab(name);
		GameObject view = new GameObject("View");
		view.transform.parent = dialog.transform;
		TViewModel viewModel = dialog.AddComponent<TViewModel>();
		TModel model = dialog.AddComponent<TModel>();
		model.Title = title;
		model.Message = message;
		model.YesLabel = yesLabel;
		model.NoLabel = noLabel;
		viewModel.Model = model;
		viewModel.View = view.AddComponent<NguiRootContext>();
		return dialog;
	}

	/// <summary>
	/// A notification prefab (Notification with its labels and tweens); callers set Text and Score.
	/// The tweens wait for Activate to play them; the text's fade, the longest, sends Complete,
	/// which returns the notification to the pool and lets the next one show.
	/// </summary>
	public static GameObject NotificationPrefab(string name)
	{
		GameObject prefab = Engine.MakePrefab(name);
		GameObject table = new GameObject("Table");
		table.transform.parent = prefab.transform;
		GameObject text = new GameObject("Text");
		text.transform.parent = table.transform;
		GameObject score = new GameObject("Score");
		score.transform.parent = table.transform;

		Notification notification = prefab.AddComponent<Notification>();
		notification.LayoutTable = table.AddComponent<UITablePositioned>();
		notification.TextLabel = text.AddComponent<UILabel>();
		notification.ScoreLabel = score.AddComponent<UILabel>();

		TweenAlpha fade = text.AddComponent<TweenAlpha>();
		fade.from = 1.0f;
		fade.to = 0.0f;
		fade.duration = 1.5f;
		fade.eventReceiver = prefab;
		fade.callWhenFinished = "Complete";
		fade.enabled = false;

		TweenPosition fly = score.AddComponent<TweenPosition>();
		fly.duration = 1.0f;
		fly.enabled = false;
		return prefab;
	}
}
