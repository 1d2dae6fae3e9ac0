using EZData;

namespace Valtatro.Dalsarex.GUI.CreditsUI {
  /// <summary>
  /// Binding root of the credits screen: Back and ActivateCop forward to the model.
  /// </summary>
  public class Root : GUIRoot {
    CreditsModel model;
    public Root(ICreditsModel model) {
      this.model = (CreditsModel)model;
    }
    // Commands
    public void Back() {
      model.Back();
    }
    public void ActivateCop() {
      model.ActivateCop();
    }
  }
}
