/*
 * Runs the offer to continue a run. ContinueViewModel creates the Root and links it to
 * ContinueModel. Each GUI state change resets a countdown, rewrites the score-and-cost message,
 * and restarts tweens and particles. While the countdown runs, each frame updates the displayed
 * count, and the game ends when the countdown finishes or the Android back button is pressed.
 * Continuing spends lives from the account. If there are too few, the countdown pauses while a
 * dialog offers the in-game bank, and it resumes if the player declines.
 */
using UnityEngine;
using EZData;

public interface IContinueModel : IGUIModel {
  void ContinueGame();
  void EndGame();
}

public class ContinueViewModel : GUIViewModel {
  public new Valtatro.Dalsarex.GUI.ContinueUI.Root Context { get { return (Valtatro.Dalsarex.GUI.ContinueUI.Root)context;} }
  public Valtatro.Dalsarex.GUI.ContinueUI.ContinueModel Model;
  void Awake() {
    state = GUIController.GUIState.Continue;
    context = new Valtatro.Dalsarex.GUI.ContinueUI.Root(Model);
    View.SetContext(context);
    Model.ViewModel = this;
  }
}

namespace Valtatro.Dalsarex.GUI.ContinueUI {
  public class ContinueModel : GUIModel, IContinueModel {
    public int CountdownStart = 9;
    public GameObject PurchaseLivesPicture;
    public ContinueViewModel ViewModel { get; set; }
    /// <summary>
    /// Ticked in Update, reset on every GUI state change, and paused while the more-lives dialog is
    /// open.
    /// </summary>
    Countdown countdown;
    UITweener[] tweens;
    ParticleSystem[] particles;

    /// <summary>
    /// Tweens and particle systems are gathered once here from the view's children, so any added
    /// later are not reset.
    /// </summary>
    void Start() {
      countdown = new Countdown(CountdownStart);
      tweens = ViewModel.View.GetComponentsInChildren<UITweener>();
      particles = ViewModel.View.GetComponentsInChildren<ParticleSystem>();
      GUIController.Instance.OnStateChanged += OnGUIStateChanged;
      ViewModel.UpdateVisibility();
    }

    /// <summary>
    /// Once the countdown is complete, Update does nothing until the next state change resets it.
    /// </summary>
    void Update() {
      if (countdown.Complete) return;
      countdown.Update();
      ViewModel.Context.Count = countdown.Count;
      // EndGame fires on the frame the countdown completes.
      if (countdown.Complete) {
        EndGame();
      }
      // From a count of 1 downward, emission is off, so no new particles spawn during the final
      // count.
      if (countdown.Count <= 1) {
        foreach (ParticleSystem particle in particles) {
          particle.enableEmission = false;
        }
      }
      if (AndroidBackButton.Pressed) {
        EndGame();
      }
    }

    /// <summary>
    /// ContinueCost is measured in lives. With enough lives, they are removed, the game continues
    /// with that amount and the GUI returns to Game. Otherwise the dialog path leaves the account
    /// untouched.
    /// </summary>
    public void ContinueGame() {
      int lives = GameManager.Instance.Game.ContinueCost;
      Account account = AccountManager.Instance.Account;
      if (account.CanAffordLives(lives)) {
        account.RemoveLives(lives);
        GameManager.Instance.Game.Continue(lives);
        GUIController.Instance.SetState(GUIController.GUIState.Game);
      } else {
        ShowMoreLivesDialog(lives);
      }
    }

    public void EndGame() {
      GameManager.Instance.Game.End();
      GUIController.Instance.SetState(GUIController.GUIState.GameOver);
    }
      
    // HELPERS

    void OnGUIStateChanged(GUIController controller) {
      // Runs on every state change, whether entering or leaving. The message pluralises on the
      // cost; for example, score 1200 and cost 1 give "Your score so far is 1200.\nUse 1 life to
      // continue?". Particles emit only when the new state is Continue.
      countdown.Reset();
      int lives = GameManager.Instance.Game.ContinueCost;
      int score = GameManager.Instance.Player.Score;
      ViewModel.Context.Lives = lives;
      ViewModel.Context.Score = score;
      ViewModel.Context.Message = "Your score so far is " + score + ".\nUse " + lives + (lives > 1 ? " lives" : " life") + " to continue?";
      ViewModel.UpdateVisibility();
      foreach (UITweener tween in tweens) {
        tween.Reset();
      }
      ResetParticles(controller.CurrentState == GUIController.GUIState.Continue);
    }

    /// <summary>
    /// Clears existing particles, then plays or stops every system to match enabled.
    /// </summary>
    void ResetParticles(bool enabled) {
      foreach (ParticleSystem particle in particles) {
        particle.Clear();
        particle.enableEmission = enabled;
        if (enabled) {
          particle.Play();
        } else {
          particle.Stop();
        }
      }
    }

    /// <summary>
    /// Each handler detaches both shared events. "Yes!" opens the in-game bank and asks the bank
    /// model to scroll to lives after 0.1 seconds; on that path the countdown stays paused.
    /// </summary>
    void OnMoreLivesClicked(string text) {
      DialogManager.ButtonClicked -= OnMoreLivesClicked;
      DialogManager.Cancelled -= OnMoreLivesCancelled;
      ViewModel.Context.DialogVisible = false;
      if (text == "Yes!") {
        GUIController.Instance.SetState(GUIController.GUIState.BankInGame);
        Singleton<Valtatro.Dalsarex.GUI.BankUI.BankModel>.Instance.InvokeScrollToLives(0.1f);
      } else {
        countdown.Resume();
      }
    }

    /// <summary>
    /// Dismissing the dialog without a button resumes the countdown, the same as answering "No".
    /// </summary>
    void OnMoreLivesCancelled() {
      DialogManager.ButtonClicked -= OnMoreLivesClicked;
      DialogManager.Cancelled -= OnMoreLivesCancelled;
      ViewModel.Context.DialogVisible = false;
      countdown.Resume();
    }

    /// <summary>
    /// Pausing first keeps the run from ending while the dialog is up. The shortfall is the cost
    /// minus current lives; for example, a cost of 3 with 1 life gives "You need 2 lives".
    /// </summary>
    void ShowMoreLivesDialog(int cost) {
      countdown.Pause();
      int lives = cost - AccountManager.Instance.Account.Lives;
      string livesString = lives > 1 ? "lives" : "life";
      DialogManager.ButtonClicked += OnMoreLivesClicked;
      DialogManager.Cancelled += OnMoreLivesCancelled;
      DialogManager.ShowPictureAlert(PurchaseLivesPicture, "Get More Lives?", "You need " + lives + " " + livesString + " to continue this run!\nWould you like to purchase more?", "Yes!", "No");
      ViewModel.Context.DialogVisible = true;
    }
  }
  /// <summary>
  /// Bindable fields that the model sets. ContinueGame and EndGame forward to the model.
  /// </summary>
  public class Root : GUIRoot {
    IContinueModel model;
    readonly Property<int> _privateScoreProperty = new Property<int>();
    public Property<int> ScoreProperty { get { return _privateScoreProperty; } }
    public int Score { get { return ScoreProperty.GetValue(); } set { ScoreProperty.SetValue(value); } }
    readonly Property<int> _privateCountProperty = new Property<int>();
    public Property<int> CountProperty { get { return _privateCountProperty; } }
    public int Count { get { return CountProperty.GetValue(); } set { CountProperty.SetValue(value); } }
    readonly Property<int> _privateLivesProperty = new Property<int>();
    public Property<int> LivesProperty { get { return _privateLivesProperty; } }
    public int Lives { get { return LivesProperty.GetValue(); } set { LivesProperty.SetValue(value); } }
    readonly Property<string> _privateMessageProperty = new Property<string>();
    public Property<string> MessageProperty { get { return _privateMessageProperty; } }
    public string Message { get { return MessageProperty.GetValue(); } set { MessageProperty.SetValue(value); } }
    readonly Property<bool> _privateDialogVisibleProperty = new Property<bool>();
    public Property<bool> DialogVisibleProperty { get { return _privateDialogVisibleProperty; } }
    public bool DialogVisible { get { return DialogVisibleProperty.GetValue(); } set { DialogVisibleProperty.SetValue(value); } }
    public Root(IContinueModel model) {
      this.model = model;
    }
    // Commands
    public void ContinueGame() {
      model.ContinueGame();
    }
    public void EndGame() {
      model.EndGame();
    }
  }
}
