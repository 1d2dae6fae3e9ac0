/*
 * Shows a short countdown before play resumes. When the GUI enters the Countdown state, the model
 * resets the countdown, shows its start value and restarts tweens. Update then ticks it each
 * frame, and on completion resumes the game and switches to the Game state. Pressing the Android
 * back button switches to Paused instead.
 */
using UnityEngine;
using EZData;

public interface ICountdownModel : IGUIModel {
}

public class CountdownViewModel : GUIViewModel {
  public new Valtatro.Dalsarex.GUI.CountdownUI.Root Context { get { return (Valtatro.Dalsarex.GUI.CountdownUI.Root)context;} }
  public Valtatro.Dalsarex.GUI.CountdownUI.CountdownModel Model;
  void Awake() {
    state = GUIController.GUIState.Countdown;
    context = new Valtatro.Dalsarex.GUI.CountdownUI.Root(Model);
    View.SetContext(context);
    Model.ViewModel = this;
  }
}

namespace Valtatro.Dalsarex.GUI.CountdownUI {
  public class CountdownModel : GUIModel, ICountdownModel {
    public int CountdownStart = 3;
    public CountdownViewModel ViewModel { get; set; }
    Countdown countdown;
    UITweener[] tweens;

    void Start() {
      countdown = new Countdown(CountdownStart);
      tweens = ViewModel.View.GetComponentsInChildren<UITweener>();
      GUIController.Instance.OnStateChanged += OnGUIStateChanged;
      ViewModel.UpdateVisibility();
    }

    void Update() {
      // Once the countdown is complete, nothing runs until StartCountdown resets it.
      if (countdown.Complete) return;
      countdown.Update();
      ViewModel.Context.Count = countdown.Count;
      if (countdown.Complete) {
        CountdownComplete();
      }
      if (AndroidBackButton.Pressed) {
        GUIController.Instance.SetState(GUIController.GUIState.Paused);
      }
    }

    // HELPERS

    void OnGUIStateChanged(GUIController controller) {
      ViewModel.UpdateVisibility();
      // Only entering Countdown restarts the countdown; other state changes just refresh
      // visibility.
      if (controller.CurrentState == GUIController.GUIState.Countdown) {
        StartCountdown();
      }
    }

    void StartCountdown() {
      countdown.Reset();
      // Sets the start value directly so the view shows it before the first tick.
      ViewModel.Context.Count = CountdownStart;
      foreach (UITweener tween in tweens) {
        tween.Reset();
      }
    }

    void CountdownComplete() {
      GameManager.Instance.Game.Resume();
      GUIController.Instance.SetState(GUIController.GUIState.Game);
    }
  }
  /// <summary>
  /// Holds the count that the view binds to.
  /// </summary>
  public class Root : GUIRoot {
    readonly Property<int> _privateCountProperty = new Property<int>();
    public Property<int> CountProperty { get { return _privateCountProperty; } }
    public int Count { get { return CountProperty.GetValue(); } set { CountProperty.SetValue(value); } }
    public Root(ICountdownModel model) {
    }
  }
}
