/*
 * Backs the credits screen. The view model wires a Root to CreditsModel, which refreshes
 * visibility on each GUI state change, returns through GUIController.Back, and forwards
 * ActivateCop to the assigned CreditsCop.
 */
using UnityEngine;
using EZData;

public interface ICreditsModel : IGUIModel {
}
    
public class CreditsViewModel : GUIViewModel {
  public new Valtatro.Dalsarex.GUI.CreditsUI.Root Context { get { return (Valtatro.Dalsarex.GUI.CreditsUI.Root)context;} }
  public Valtatro.Dalsarex.GUI.CreditsUI.CreditsModel Model;
  void Awake() {
    state = GUIController.GUIState.Credits;
    context = new Valtatro.Dalsarex.GUI.CreditsUI.Root(Model);
    View.SetContext(context);
    Model.ViewModel = this;
  }
}

namespace Valtatro.Dalsarex.GUI.CreditsUI {
  public class CreditsModel : GUIModel, ICreditsModel {
    public CreditsCop Cop;

    public CreditsViewModel ViewModel { get; set; }

    void Start() {
      GUIController.Instance.OnStateChanged += OnGUIStateChanged;
      ViewModel.UpdateVisibility();
    }

    public void Back() {
      GUIController.Instance.Back();
    }

    /// <summary>
    /// Cop must be assigned before this is called, because it is dereferenced without a check.
    /// </summary>
    public void ActivateCop() {
      Cop.Activate();
    }

    void OnGUIStateChanged(GUIController controller) {
      ViewModel.UpdateVisibility();
    }
  }
}
